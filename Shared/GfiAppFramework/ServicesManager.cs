/*
 * Two keyed registries: Framework holds shared objects by name, and ServicesManager holds services
 * by type. Setting a key again replaces its value, and reading a missing key returns null rather
 * than throwing.
 */
using System;
using System.Collections.Generic;

namespace GfiAppFramework
{
    /// <summary>
    /// The program's framework: objects the parts share, such as the login user's rights.
    /// </summary>
    public interface IFramework
    {
        object GetSharedObject(string name);
    }

    public class Framework : IFramework
    {
        private readonly Dictionary<string, object> sharedObjects = new Dictionary<string, object>();

        public void SetSharedObject(string name, object value)
        {
            sharedObjects[name] = value;
        }

        public object GetSharedObject(string name)
        {
            object value;
            return sharedObjects.TryGetValue(name, out value) ? value : null;
        }
    }

    /// <summary>
    /// The services the program registers, by type.
    /// </summary>
    public class ServicesManager
    {
        /// <summary>
        /// A static instance that callers share.
        /// </summary>
        public static readonly ServicesManager Instance = new ServicesManager();
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public void AddService(Type type, object service)
        {
            services[type] = service;
        }

        /// <summary>
        /// Returns null for a type never registered; the caller must cast the stored object.
        /// </summary>
        public object GetService(Type type)
        {
            object service;
            return services.TryGetValue(type, out service) ? service : null;
        }
    }
}
