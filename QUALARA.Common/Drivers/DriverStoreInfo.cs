/*
 * Describes one driver requirement: a label, a minimum version, the inf name prefix of its folders
 * in the driver store, and candidate file names. An optional OS version range limits when it
 * applies. The With... methods change this instance and return it, so calls can be chained after
 * the constructor.
 */
using System;

// ReSharper disable InconsistentNaming

namespace QUALARA.Common.Drivers
{
    public class DriverStoreInfo
    {
        /// <summary>
        /// This is the inclusive lower OS bound; null means there is no lower bound.
        /// </summary>
        private Version _fromVersion;
        /// <summary>
        /// This is the exclusive upper OS bound; null means there is no upper bound.
        /// </summary>
        private Version _toVersion;

        public string Description { get; }
        public Version RequiredVersion { get; }
        public string IniFile { get; }
        public string[] DriverFiles { get; }

        public DriverStoreInfo(string description, Version requiredVersion, string iniFile, params string[] driverFiles)
        {
            Description = description;
            RequiredVersion = requiredVersion;
            IniFile = iniFile;
            DriverFiles = driverFiles;
        }

        public DriverStoreInfo WithToVersion(Version toVersion)
        {
            _toVersion = toVersion;
            return this;
        }

        public DriverStoreInfo WithFromVersion(Version fromVersion)
        {
            _fromVersion = fromVersion;
            return this;
        }

        /// <summary>
        /// Sets both bounds at once; passing null clears a bound.
        /// </summary>
        public DriverStoreInfo WithVersion(Version fromVersion, Version toVersion)
        {
            _fromVersion = fromVersion;
            _toVersion = toVersion;
            return this;
        }

        /// <summary>
        /// Example: with only the upper bound 10.0, OS 6.1 gives true and OS 10.0.19045 gives
        /// false. A build number makes a version greater than the same version without one, so
        /// 10.0.19045 &gt;= 10.0 holds.
        /// </summary>
        public bool ShouldProcess(Version osVersion)
        {
            var afterFrom = _fromVersion == null || osVersion >= _fromVersion;
            var beforeTo = _toVersion == null || osVersion < _toVersion;

            return afterFrom && beforeTo;
        }
    }
}
