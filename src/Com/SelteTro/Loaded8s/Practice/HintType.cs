namespace Com.SelteTro.Loaded8s.Practice
{
    /// <summary>
    /// Where a practice hint is shown: the top or the bottom hint panel. Read by name from the
    /// turn payload.
    /// </summary>
    public enum HintType
    {
        top,
        bot
    }
}
