// Stand-in for System.Management's WMI searcher, for hosts without Windows: it answers only
// Win32_OperatingSystem, with the running system's version.
using System;
using System.Collections.Generic;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        private readonly string _queryString;

        public ManagementObjectSearcher(string queryString)
        {
            _queryString = queryString;
        }

        public ManagementObject[] Get()
        {
            if (!_queryString.EndsWith("FROM Win32_OperatingSystem", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("Query not supported here: " + _queryString);

            return new[] { new ManagementObject(new Dictionary<string, object> { { "Version", Environment.OSVersion.Version.ToString() } }) };
        }
    }

    public class ManagementObject
    {
        private readonly IDictionary<string, object> _properties;

        internal ManagementObject(IDictionary<string, object> properties)
        {
            _properties = properties;
        }

        public object this[string propertyName] => _properties[propertyName];
    }
}
