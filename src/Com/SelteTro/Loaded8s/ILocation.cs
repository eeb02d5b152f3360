namespace Com.SelteTro.Loaded8s
{
    /// <summary>
    /// The location the player is in, as registered in Toolbox.location.
    /// </summary>
    public interface ILocation
    {
    }
}
