// Stand-in for the FreshMvvm package: a named-instance container, only the members this app calls, written from its callers.
using System;
using System.Collections.Generic;

namespace FreshMvvm
{
    public class FreshIOC
    {
        private readonly Dictionary<(Type, string), object> _instances = new Dictionary<(Type, string), object>();
        private readonly object _lock = new object();

        public static FreshIOC Container { get; } = new FreshIOC();

        public void Register<T>(T instance, string name) where T : class
        {
            lock (_lock)
            {
                _instances[(typeof(T), name)] = instance;
            }
        }
    }
}
