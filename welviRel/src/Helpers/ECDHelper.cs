/*
 * Success check that treats a null status object as failure.
 */
using welviRel.Models;

namespace welviRel.Helpers
{
    public static class ECDHelper
    {
        public static bool Success(this BaseEcdStatusObject ecd)
        {
            return ecd != null && ecd.SuccessStatus;
        }
    }
}
