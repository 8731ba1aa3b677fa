namespace welviRel.Services
{
    /// <summary>
    /// Resources bundled with the app, looked up by file name.
    /// </summary>
    public interface IEmbeddedResourceCache
    {
        bool DoesResourceExist(string resourceName);

        string GetResourceAsString(string resourceName);

        byte[] GetResourceAsBytearray(string resourceName);
    }
}
