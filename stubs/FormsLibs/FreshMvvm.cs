// Stand-in for FreshMvvm (not served by the registry here): FreshIOC.Container with only the
// Register<TInterface, TImplementation>() and Resolve<T>() calls that welviRel makes. A
// registration is a singleton, created on its first Resolve.
using System;
using System.Collections.Concurrent;

namespace FreshMvvm
{
    public static class FreshIOC
    {
        public static FreshIOCContainer Container { get; } = new FreshIOCContainer();
    }

    public class FreshIOCContainer
    {
        readonly ConcurrentDictionary<Type, Lazy<object>> _registrations = new ConcurrentDictionary<Type, Lazy<object>>();

        public void Register<TInterface, TImplementation>()
            where TInterface : class
            where TImplementation : class, TInterface, new()
        {
            _registrations[typeof(TInterface)] = new Lazy<object>(() => new TImplementation());
        }

        public T Resolve<T>() where T : class
        {
            if (_registrations.TryGetValue(typeof(T), out var instance))
            {
                return (T)instance.Value;
            }

            throw new InvalidOperationException($"FreshIOC: nothing is registered for {typeof(T).FullName}");
        }
    }
}
