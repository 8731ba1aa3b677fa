// Stand-in for Syncfusion.Licensing (not served by the registry here): RegisterLicense, which App
// calls once at start-up. It makes no check and holds no key.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        public static void RegisterLicense(string licenseKey)
        {
        }
    }
}
