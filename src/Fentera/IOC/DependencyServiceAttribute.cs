using System;
using UnityEngine;

namespace Fentera.IOC
{
    /// <summary>
    /// Marks a class as the implementation of the service a_serviceType on the platforms named,
    /// or on every platform when none is named.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DependencyServiceAttribute : Attribute
    {
        private readonly Type m_serviceType;
        private readonly RuntimePlatform[] m_platforms;

        public DependencyServiceAttribute(Type a_serviceType, params RuntimePlatform[] a_platforms)
        {
            m_serviceType = a_serviceType;
            m_platforms = a_platforms;
        }

        public Type ServiceType
        {
            get { return m_serviceType; }
        }

        public RuntimePlatform[] Platforms
        {
            get { return m_platforms; }
        }
    }
}
