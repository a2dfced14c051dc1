/*
 * Supplies Windows version constants, the driver store path, and the running OS version read
 * through WMI. DriverStoreInfo ranges are compared against these values.
 */
using System;
using System.IO;
using System.Linq;
using System.Management;
// ReSharper disable InconsistentNaming

namespace QUALARA.Common.Util
{
    public class OsInfo
    {
        public static Version WindowsVista = new Version(6, 0);
        public static Version Windows7 = new Version(6, 1);
        public static Version Windows8 = new Version(6, 2);
        public static Version Windows8X = new Version(6, 3);
        public static Version Windows10 = new Version(10, 0);

        /// <summary>
        /// This resolves under the System folder, which a 32-bit process only reaches with WOW64
        /// redirection turned off.
        /// </summary>
        public static string WindowsDriverStore => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), @"DriverStore\FileRepository");

        /// <summary>
        /// Takes the Version property of the first Win32_OperatingSystem result, such as
        /// "10.0.19045", which becomes Version(10, 0, 19045). With no result the string stays
        /// empty, and new Version("") throws ArgumentException.
        /// </summary>
        public static Version GetVersion()
        {
            var versionString = string.Empty;
            using var query = new ManagementObjectSearcher("SELECT Version FROM Win32_OperatingSystem");
            using var results = query.Get();
            foreach (var result in results.Cast<ManagementObject>())
            {
                versionString = result["Version"].ToString();
                // Only the first object is read and disposed, and the loop breaks after it.
                result.Dispose();
                break;
            }

            return new Version(versionString);
        }
    }
}
