using System.Collections.Generic;

namespace Com.SelteTro.Loaded8s.GameTable
{
    public delegate void PileEvent(Pile pile);

    /// <summary>
    /// Receives the index of the pile in its list and the card placed on it.
    /// </summary>
    public delegate void TableCardEvent(int pile, Card card);

    /// <summary>
    /// Receives the new hand of a pile, the pile's index and the cards that make the hand.
    /// </summary>
    public delegate void PileHandChanged(PokerHandType type, int pile, List<Card> involvedCards);
}
