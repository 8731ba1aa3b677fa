/*
 * Exposes embedded resources through IEmbeddedResourceCache by passing every call straight to the
 * static ResourceLoader, which holds the one shared cache.
 */
using System.Linq;
using welviRel.Services;

namespace zenlaVel
{
    public abstract class EmbeddedResourceCacheAbstract : IEmbeddedResourceCache
    {
        public bool DoesResourceExist(string resourceName)
        {
            // Linear search over ResourceLoader's cached key array.
            return ResourceLoader.ResourceList.Contains(resourceName);
        }

        public string GetResourceAsString(string resourceName)
        {
            return ResourceLoader.GetEmbeddedResourceString(resourceName);
        }

        public byte[] GetResourceAsBytearray(string resourceName)
        {
            return ResourceLoader.GetEmbeddedResourceBytes(resourceName);
        }
    }
}
