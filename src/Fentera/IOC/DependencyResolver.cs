using System;
using UnityEngine;

namespace Fentera.IOC
{
    /// <summary>
    /// Finds the implementation of a service by its DependencyService attributes: the class named
    /// for the platform the game runs on, else the one that names no platform.
    /// </summary>
    public static class DependencyResolver
    {
        /// <summary>
        /// A new instance of the implementation of T, or null when none fits.
        /// </summary>
        public static T Resolve<T>() where T : class
        {
            Type fallback = null;
            foreach (Type type in typeof(DependencyResolver).Assembly.GetTypes())
            {
                foreach (DependencyServiceAttribute attribute in type.GetCustomAttributes(typeof(DependencyServiceAttribute), false))
                {
                    if (attribute.ServiceType != typeof(T))
                    {
                        continue;
                    }

                    if (Array.IndexOf(attribute.Platforms, Application.platform) >= 0)
                    {
                        return (T)Activator.CreateInstance(type);
                    }

                    if (attribute.Platforms.Length == 0)
                    {
                        fallback = type;
                    }
                }
            }

            return fallback != null ? (T)Activator.CreateInstance(fallback) : null;
        }
    }
}
