namespace welviRel.Dependencies
{
    /// <summary>
    /// The screen's safe area, in layout units.
    /// </summary>
    public interface IDeviceInfo
    {
        bool HasSafeArea { get; }

        double SafeAreaTopMargin { get; }

        double SafeAreaBottomMargin { get; }
    }
}
