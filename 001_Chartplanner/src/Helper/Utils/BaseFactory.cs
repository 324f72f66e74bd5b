/*
 * Keeps one process-wide map from interface type to a preferred instance, shared by every
 * subclass, so startup or test code can replace what factories hand out. RegisterInstance fills
 * the map, ServeInstance reads it before falling back to a creation delegate, and ResetState
 * empties it.
 */
using System;
using System.Collections.Generic;

namespace Chartplanner.Helper.Utils
{
    public abstract class BaseFactory
    {
        protected static IDictionary<Type, object> _prefferedInstances = new Dictionary<Type, object>();
        /// <summary>
        /// The key is typeof(T) at the call site, so T must be the interface type itself, or the
        /// call throws. Passing null with overrideExisting true only removes the existing entry.
        /// </summary>
        public static void RegisterInstance<T>(T instance, bool overrideExisting = false)
        {
            var interfaceType = typeof(T);
            if (!interfaceType.IsInterface)
            {
                throw new InvalidOperationException(interfaceType.Name + " must be an interface which is implemented in the instance");
            }

            if (_prefferedInstances.ContainsKey(interfaceType))
            {
                if (overrideExisting)
                {
                    _prefferedInstances.Remove(interfaceType);
                }
                else
                {
                    throw new InvalidOperationException("An instance is already registered for this interface");
                }
            }

            if (instance != null)
            {
                _prefferedInstances.Add(interfaceType, instance);
            }
        }
        public static void ResetState()
        {
            _prefferedInstances.Clear();
        }

        public static T ServeInstance<T>(Func<T> instantiate)
        {
            object instance;
            // A registered instance takes precedence over instantiate; if there is neither, the
            // call throws.
            if (_prefferedInstances.TryGetValue(typeof(T), out instance) && instance is T)
            {
                return (T)instance;
            }

            if (instantiate != null)
            {
                return instantiate.Invoke();
            }
            throw new InvalidOperationException($"Cannot instantiate {typeof(T)}");
        }
    }
}
