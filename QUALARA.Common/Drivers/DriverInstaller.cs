/*
 * Checks whether the drivers a device needs are in the Windows driver store and, if they are not,
 * runs a setup program and checks again. Installed() reads the OS version, keeps only the
 * DriverStoreInfo entries whose OS range covers it, and requires every kept entry to have a driver
 * file at or above its required version. Install() runs that check first, then runs setup, and
 * reports success only if setup exits with 0 and a second check passes. _logger receives
 * user-facing messages and _detailLogger receives diagnostics; either may be null, which silences
 * it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using QUALARA.Common.Extensions;
using QUALARA.Common.Util;
using NLog;

namespace QUALARA.Common.Drivers
{
    public class DriverInstaller
    {
        /// <summary>
        /// Every query filters this sequence again, so each call to Installed() re-enumerates it.
        /// </summary>
        private readonly IEnumerable<DriverStoreInfo> _driverInfo;
        private readonly ILogger _logger;
        private readonly ILogger _detailLogger;
        
        public DriverInstaller(IEnumerable<DriverStoreInfo> driverInfo, ILogger logger = null, ILogger detailLogger = null)
        {
            _driverInfo = driverInfo;
            _logger = logger;
            _detailLogger = detailLogger;
        }
        
        public bool Installed()
        {
            // The check runs with redirection off, so a 32-bit process that enumerates the driver
            // store under System32 sees the real 64-bit folder and not SysWOW64.
            using (new Wow64FsRedirectionDisabler(_detailLogger))
            {
                var osVersion = OsInfo.GetVersion();
                _detailLogger?.Debug($"OS Version: {osVersion} ({(Environment.Is64BitOperatingSystem ? 64 : 32)} bit)");
                // All() on an empty sequence is true, so an OS version that no entry covers counts
                // as installed. On Windows 10 the first BYK entry is skipped because its range
                // ends at 10.0, and the second one is checked.
                return _driverInfo.Where(i => i.ShouldProcess(osVersion)).All(Installed);
            }
        }

        public bool Install(string setupFile)
        {
            if (Installed())
            {
                _logger?.Info("\nRequired drivers are already installed");
                return true;
            }

            try
            {
                // A missing file throws into the catch below, so the caller gets false and a
                // logged error instead of an exception.
                var file = new FileInfo(setupFile);
                if (!file.Exists)
                    throw new FileNotFoundException("File not found: " + setupFile);

                _logger?.Info("\nInstalling drivers...\n");
                // The && runs the second check only when setup exited with 0. A 0 exit code alone
                // is not enough, because the drivers must also show up in the store.
                if (RunSetup(file.FullName) && Installed())
                {
                    _logger?.Info("\nInstallation succeeded");
                    return true;
                }

                _logger?.Info("\nInstallation failed or was cancelled");
                return false;
            }
            catch (Exception e)
            {
                _logger?.Error("Error installing drivers: " + e.Message);
                return false;
            }
        }
        
        /// <summary>
        /// Looks for driver store folders whose names start with the inf file name, such as
        /// "usbbulk.inf*". The entry counts as installed if any listed file in any of those folders
        /// is new enough.
        /// </summary>
        private bool Installed(DriverStoreInfo info)
        {
            try
            {
                _detailLogger?.Debug("Checking folder: " + OsInfo.WindowsDriverStore + " for " + info.IniFile);
                // ToList() makes a missing or unreadable store throw here, and the catch below
                // turns that into false.
                var driverFolders = Directory.EnumerateDirectories(OsInfo.WindowsDriverStore, info.IniFile + "*").ToList();
                foreach (var driverFolder in driverFolders)
                {
                    // The driver file names are alternatives, such as a 64-bit and a 32-bit file,
                    // and any one of them is enough.
                    var found = info.DriverFiles.Any(file => CurrentDriverSameOrNewer(Path.Combine(driverFolder, file), info));

                    if (found)
                        return true;
                }

                // This is reached only when no folder held a new enough file, including when no
                // folder matched at all.
                _logger?.Info($"{info.Description}: version {info.RequiredVersion} not found");
            }
            catch (Exception e)
            {
                // A failure goes only to the detail logger, so the user logger shows nothing for
                // this entry.
                _detailLogger?.Error(e.ToErrorMessage());
            }

            return false;
        }

        private bool CurrentDriverSameOrNewer(string filePath, DriverStoreInfo info)
        {
            _detailLogger?.Debug($"Checking file {filePath}. Exists={File.Exists(filePath)}");
            if (!File.Exists(filePath))
                return false;

            var driverVersion = GetDriverVersion(filePath);
            // A found version is logged only when it meets the requirement; an older one is
            // rejected without a message.
            if (driverVersion >= info.RequiredVersion)
                _logger?.Info($"{info.Description}: version {driverVersion} found");

            return driverVersion >= info.RequiredVersion;
        }

        private static Version GetDriverVersion(string filePath)
        {
            var info = FileVersionInfo.GetVersionInfo(filePath);
            return new Version(info.ProductMajorPart, info.ProductMinorPart, info.ProductBuildPart);
        }
        
        private bool RunSetup(string setupFile)
        {
            var fi = new FileInfo(setupFile);
            _detailLogger?.Debug("Setup working directory: " + fi.DirectoryName);
            _detailLogger?.Debug("Setup file name: " + fi.Name);
            // The process starts without the shell and without a window, in the setup file's own
            // folder, so any relative paths inside the setup resolve there.
            using var proc = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    WorkingDirectory = fi.DirectoryName ?? string.Empty,
                    FileName = setupFile,
                    UseShellExecute = false,
                    CreateNoWindow = true
                }
            };
            proc.Start();
            // The wait has no timeout, so Install blocks until setup ends. Any failure to start
            // throws and is caught in Install.
            proc.WaitForExit();
            _detailLogger?.Debug($"Driver installation exit code: {proc.ExitCode}");
            return proc.ExitCode == 0;
        }
    }
}
