/*
 * Declares an internal marker attribute with no behaviour of its own, usable on nearly any kind of
 * member and carrying two public flags; the Xamarin linker looks for attributes of this name to
 * keep marked code.
 */
using System;
using System.Diagnostics.CodeAnalysis;

// Disable warning about not including the comments in the source.
#pragma warning disable 1591

namespace welviRel.library.Droid.RefitInternalGenerated
{
    [AttributeUsage (AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate)]
    [ExcludeFromCodeCoverage]
    internal sealed class PreserveAttribute : System.Attribute
    {
        // Fields
        public bool AllMembers;

        public bool Conditional;
    }
}
