/*
 * Concrete, instantiable cache whose behavior comes entirely from its base class.
 */
using zenlaVel;

namespace EmbeddedResources
{
    public class EmbeddedResourceCache : EmbeddedResourceCacheAbstract
    {
        /// <summary>
        /// Empty body; the base parameterless constructor still runs first.
        /// </summary>
        public EmbeddedResourceCache()
        {

        }
    }
}
