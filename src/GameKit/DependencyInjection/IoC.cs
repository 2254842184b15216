using System;
using System.Collections.Generic;

namespace GameKit.DependencyInjection
{
    /// <summary>
    /// Maps a service type to its one instance; an unregistered type resolves to null.
    /// </summary>
    public static class IoC
    {
        private static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        public static void Register<T>(T instance) where T : class
        {
            instances[typeof(T)] = instance;
        }

        public static T Resolve<T>() where T : class
        {
            object instance;
            return instances.TryGetValue(typeof(T), out instance) ? (T)instance : null;
        }
    }
}
