/*
 * Maps manufacturer names to fixed lists of driver requirements. The BYK list splits one USB
 * driver at Windows 10: older systems need 2.70.5 and Windows 10 or later need 2.70.10. These
 * ranges are complementary, so exactly one of them applies on any OS. The FTDI entries have no
 * range and apply everywhere.
 */
using System.Collections.Generic;
using System.Linq;
using QUALARA.Common.Util;

// ReSharper disable InconsistentNaming

namespace QUALARA.Common.Drivers
{
    public class DriverStoreInfoFactory
    {
        /// <summary>
        /// These instances are built once, during type initialization, and every caller of Create
        /// for BYK gets the same objects.
        /// </summary>
        public static readonly List<DriverStoreInfo> BykDriverInfos = new List<DriverStoreInfo>
        {
            new DriverStoreInfo("BYK-Gardner USB driver", new System.Version(2, 70, 5), "usbbulk.inf", "USBBulkx64.sys", "USBBulk.sys").WithToVersion(OsInfo.Windows10),
            new DriverStoreInfo("BYK-Gardner USB driver", new System.Version(2, 70, 10), "usbbulk.inf", "USBBulkx64.sys", "USBBulk.sys").WithFromVersion(OsInfo.Windows10),
            new DriverStoreInfo("FTDI - Bus/D2XX Driver", new System.Version(2, 12, 28), "ftdibus.inf", @"amd64\ftdibus.sys", @"i386\ftdibus.sys"),
            new DriverStoreInfo("FTDI - VCP Driver", new System.Version(2, 12, 28), "ftdiport.inf", @"amd64\ftser2k.sys", @"i386\ftser2k.sys")
        };

        /// <summary>
        /// The lookup uses the default string comparer, so names must match "BYK" exactly,
        /// including case.
        /// </summary>
        private static readonly Dictionary<string, IReadOnlyList<DriverStoreInfo>> Factory = new Dictionary<string, IReadOnlyList<DriverStoreInfo>>
        {
            {DriverNames.Byk, BykDriverInfos},
        };

        /// <summary>
        /// Names are sorted so that the error message lists them in a stable order.
        /// </summary>
        public static IEnumerable<string> AvailableDriverNames => Factory.Keys.OrderBy(x => x);

        public static IReadOnlyList<DriverStoreInfo> Create(string name)
        {
            // An unknown name throws with the list of valid names. A null name makes ContainsKey
            // throw ArgumentNullException before that.
            if (!Factory.ContainsKey(name))
                throw new System.Exception("Could not find driver info for manufacturer " + name + ". Available manufacturers are: " + string.Join(",", AvailableDriverNames));

            return Factory[name];
        }
    }
}
