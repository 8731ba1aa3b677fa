using FreshMvvm;

namespace welviRel.Services
{
    /// <summary>
    /// Loads the tenant's settings from its metadata.
    /// </summary>
    public static class MetadataService
    {
        /// <summary>
        /// The one settings object, shared through the FreshIOC container, so it can only be read
        /// once App has registered it.
        /// </summary>
        public static IXApplicationSettings AppSettings => FreshIOC.Container.Resolve<IXApplicationSettings>();

        public static void Init()
        {
        }
    }
}
