// Stand-in for the phone: the Android.Runtime attributes and types (Xamarin.Android's binding
// layer) that SolsaTor.Droid and welviRel.Droid name. There is no JNI here, so they only carry what they are given.
using System;

namespace Android.Runtime
{
    // Ties a .NET member to the Java member it binds; kept as information only.
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name, string signature, string connector)
        {
            Name = name;
            Signature = signature;
            Connector = connector;
        }

        public string Name { get; }
        public string Signature { get; }
        public string Connector { get; }
    }

    // Marks an int-valued Java parameter bound as a .NET enum.
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2,
    }

    public static class ResourceIdManager
    {
        // On a phone this copies the app's resource ids into library Resource classes. The ids
        // here are the constants compiled into each Resource class, so there is nothing to copy.
        public static void UpdateIdValues()
        {
        }
    }
}
