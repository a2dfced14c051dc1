// Stand-in for System.Management's WMI searcher, for hosts without Windows: it answers only
// Win32_OperatingSystem, with the running system's version.
using System;
using System.Collections;
using System.Collections.Generic;

namespace System.Management
{
    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string _queryString;

        public ManagementObjectSearcher(string queryString)
        {
            _queryString = queryString;
        }

        public ManagementObjectCollection Get()
        {
            if (!_queryString.EndsWith("FROM Win32_OperatingSystem", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("Query not supported here: " + _queryString);

            return new ManagementObjectCollection(new ManagementObject(new Dictionary<string, object> { { "Version", Environment.OSVersion.Version.ToString() } }));
        }

        public void Dispose()
        {
        }
    }

    // Holds nothing that needs releasing here; disposable as on Windows.
    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly ManagementObject[] _objects;

        internal ManagementObjectCollection(params ManagementObject[] objects)
        {
            _objects = objects;
        }

        public IEnumerator GetEnumerator() => _objects.GetEnumerator();

        public void Dispose()
        {
        }
    }

    public class ManagementObject : IDisposable
    {
        private readonly IDictionary<string, object> _properties;

        internal ManagementObject(IDictionary<string, object> properties)
        {
            _properties = properties;
        }

        /// <summary>
        /// Only Version exists in this stub, so any other property name throws
        /// KeyNotFoundException, where System.Management throws ManagementException.
        /// </summary>
        public object this[string propertyName] => _properties[propertyName];

        public void Dispose()
        {
        }
    }
}
