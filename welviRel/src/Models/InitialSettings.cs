namespace welviRel.Models
{
    /// <summary>
    /// Settings the platform gives before App is created.
    /// </summary>
    public static class InitialSettings
    {
        public static bool enableCertificatePinning { get; set; }

        /// <summary>
        /// Always false: this app is not the master app, so bundled images and the disk cache are
        /// used.
        /// </summary>
        public static bool isMasterApp { get; }
    }
}
