namespace Com.SelteTro.Loaded8s.GameTable
{
    /// <summary>
    /// A seat at the table. Sent and read by name in the table messages; UnKnown is what the
    /// server sends when it cannot tell the client which seat it has.
    /// </summary>
    public enum Player
    {
        None,
        PlayerOne,
        PlayerTwo,
        UnKnown
    }

    /// <summary>
    /// The hand a pile scores as, rising with strength; Loaded8s is the strongest.
    /// </summary>
    public enum PokerHandType
    {
        HighCard = 0,
        Pair,
        TwoPair,
        ThreeOfaKind,
        Straight,
        Flush,
        FullHouse,
        FourOfaKind,
        StraightFlush,
        RoyalFlush,
        Loaded8s
    }

    /// <summary>
    /// What the end game screen offers: nothing, a new game at the same table, or a rematch.
    /// </summary>
    public enum RematchState
    {
        None,
        NewGame,
        Rematch
    }
}
