/*
 * End-to-end tests that run the setup utility's InstallDriver command as a separate dotnet
 * process, each in a fresh temporary directory that Dispose deletes. WriteSetup writes versioned
 * driver files and an executable setup script, RunInstallDriver starts the utility on that script,
 * and the tests check its exit code and standard output.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using Xunit;

namespace QUALARA.Tests
{
    // Runs the built setup utility as a process in a temporary working directory, where the
    // relative folder DriverStore\FileRepository is the driver store on this host.
    public class InstallDriverTests : IDisposable
    {
        /// <summary>
        /// Each run appends a line to runs.txt, which counts setup runs; single quotes keep the
        /// backslash, so one folder named DriverStore\FileRepository receives the contents of
        /// drivers.
        /// </summary>
        private const string InstallDrivers = "echo run >> runs.txt\nmkdir -p 'DriverStore\\FileRepository'\ncp -r drivers/. 'DriverStore\\FileRepository'\n";

        private readonly string _workingDirectory = Directory.CreateTempSubdirectory("qualara").FullName;

        public void Dispose()
        {
            Directory.Delete(_workingDirectory, true);
        }

        [Fact]
        public void UnknownManufacturerFailsAndNamesTheAvailableOnes()
        {
            var (exitCode, output) = RunInstallDriver("ACME", "setup.sh");

            // On Unix only the low 8 bits of an exit status survive, so a return of -1 shows as
            // 255.
            Assert.Equal(255, exitCode);
            Assert.Contains("Available manufacturers are: BYK", output);
        }

        [Fact]
        public void MissingDriversAreInstalledOnceThenFoundInstalled()
        {
            // 2.70.10 must count as newer than the 2.70.5 named in the failure case, which holds
            // only when versions compare as numbers part by part; as text it sorts below.
            var setupFile = WriteSetup(InstallDrivers, new Version(2, 70, 10));

            var (exitCode, output) = RunInstallDriver("BYK", setupFile);
            Assert.Equal(0, exitCode);
            Assert.Contains("Installation succeeded", output);

            (exitCode, output) = RunInstallDriver("BYK", setupFile);
            Assert.Equal(0, exitCode);
            Assert.Contains("Required drivers are already installed", output);
            // One line means setup ran only on the first call; the second call found the copied
            // drivers and skipped it.
            Assert.Single(File.ReadAllLines(Path.Combine(_workingDirectory, "runs.txt")));
        }

        [Theory]
        [InlineData(null, "File not found")]
        [InlineData("exit 1\n", "Installation failed or was cancelled")]
        [InlineData(InstallDrivers, "BYK-Gardner USB driver: version 2.70.5 not found")]
        public void FailedInstallExitsWith255(string script, string expected)
        {
            var setupFile = script == null ? Path.Combine(_workingDirectory, "missing.sh") : WriteSetup(script, new Version(2, 70, 4));

            var (exitCode, output) = RunInstallDriver("BYK", setupFile);

            Assert.Equal(255, exitCode);
            Assert.Contains(expected, output);
        }

        private string WriteSetup(string script, Version usbDriverVersion)
        {
            WriteDriver(@"usbbulk.inf_amd64/USBBulkx64.sys", usbDriverVersion);
            // On Unix the backslash is part of the file name, so this writes a file named
            // amd64\ftdibus.sys inside ftdibus.inf_amd64.
            WriteDriver(@"ftdibus.inf_amd64/amd64\ftdibus.sys", new Version(2, 12, 28));
            WriteDriver(@"ftdiport.inf_amd64/amd64\ftser2k.sys", new Version(2, 12, 28));
            var setupFile = Path.Combine(_workingDirectory, "setup.sh");
            File.WriteAllText(setupFile, "#!/bin/sh\n" + script);
            // The shebang and the owner execute bit let the script run as a program;
            // File.SetUnixFileMode is unsupported on Windows, so these tests need a Unix host.
            File.SetUnixFileMode(setupFile, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            return setupFile;
        }

        // A driver file here is a tiny assembly: FileVersionInfo reads its version off Windows.
        private void WriteDriver(string path, Version version)
        {
            var filePath = Path.Combine(_workingDirectory, "drivers", path);
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            var builder = new PersistedAssemblyBuilder(new AssemblyName("Driver") { Version = version }, typeof(object).Assembly);
            builder.DefineDynamicModule("Driver");
            builder.Save(filePath);
        }

        private (int ExitCode, string Output) RunInstallDriver(string name, string setupFile)
        {
            var startInfo = new ProcessStartInfo("dotnet")
            {
                WorkingDirectory = _workingDirectory,
                RedirectStandardOutput = true
            };
            startInfo.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "QUALARA.Setup.Util.dll"));
            startInfo.ArgumentList.Add("InstallDriver");
            startInfo.ArgumentList.Add("-name=" + name);
            startInfo.ArgumentList.Add("-setupFile=" + setupFile);
            using (var process = Process.Start(startInfo))
            {
                // Reading all output before WaitForExit keeps the child from blocking on a full
                // output pipe.
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return (process.ExitCode, output);
            }
        }
    }
}
