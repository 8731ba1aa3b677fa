// Stand-in for Plugin.Fingerprint's shared part: CrossFingerprint, through which the app asks
// whether a fingerprint is set up and asks the user for one. The phone's side (the prompt and
// the sensor) is in stubs/Android, which hands its implementation in at Forms.Init.
using System;
using System.Threading.Tasks;

namespace Plugin.Fingerprint.Abstractions
{
    public interface IFingerprint
    {
        Task<bool> IsAvailableAsync();
        Task<FingerprintAuthenticationResult> AuthenticateAsync(string reason);
    }

    public class FingerprintAuthenticationResult
    {
        public bool Authenticated { get; set; }
    }
}

namespace Plugin.Fingerprint
{
    public static class CrossFingerprint
    {
        // The platform's implementation.
        public static Abstractions.IFingerprint Current { get; set; }

        // Where the platform finds the activity that shows its prompt.
        public static Func<object> CurrentActivityResolver { get; private set; }

        // The fragment type the platform shows its prompt with.
        public static Type DialogFragmentType { get; private set; }

        public static void SetCurrentActivityResolver(Func<object> resolver) => CurrentActivityResolver = resolver;

        public static void SetDialogFragmentType<TFragment>() => DialogFragmentType = typeof(TFragment);
    }
}
