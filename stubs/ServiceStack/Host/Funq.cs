// Stand-in for Funq's Container (ServiceStack's IoC): Register/Resolve/TryResolve and public-property autowiring.
using System;
using System.Collections.Concurrent;
using System.Linq;
using ServiceStack.Configuration;

namespace Funq
{
    public class Container : IResolver
    {
        readonly ConcurrentDictionary<Type, Func<Container, object>> factories = new ConcurrentDictionary<Type, Func<Container, object>>();

        public void Register<T>(T instance) => factories[typeof(T)] = c => instance;
        /// <summary>
        /// Each Resolve runs the factory again in this stub; Funq by default keeps the first result
        /// for the container's lifetime.
        /// </summary>
        public void Register<T>(Func<Container, T> factory) => factories[typeof(T)] = c => factory(c);
        public void Register(Type serviceType, Func<Container, object> factory) => factories[serviceType] = factory;

        public T Resolve<T>() => (T)Resolve(typeof(T));
        /// <summary>
        /// This stub throws InvalidOperationException; Funq throws its own ResolutionException.
        /// </summary>
        public object Resolve(Type type) => TryResolve(type) ?? throw new InvalidOperationException("Required dependency of type " + type.Name + " could not be resolved.");
        public T TryResolve<T>() => (T)TryResolve(typeof(T));
        public object TryResolve(Type type) => factories.TryGetValue(type, out var f) ? f(this) : null;

        /// <summary>Fills the public settable properties that are still null with what the container holds for their type.</summary>
        public T AutoWire<T>(T instance)
        {
            foreach (var p in instance.GetType().GetProperties().Where(p => p.GetSetMethod() != null && p.GetIndexParameters().Length == 0))
            {
                if (p.GetValue(instance) != null) continue;
                var value = TryResolve(p.PropertyType);
                if (value != null) p.SetValue(instance, value);
            }
            return instance;
        }
    }
}
