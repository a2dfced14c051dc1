/*
 * Installs a named driver by running a given setup file, and returns 0 on success or -1 on
 * failure. The constructor registers the command name and its options, whose callbacks fill the
 * fields before Run is called. With logDetails, detailed output goes to the class logger and the
 * console waits for a key. Otherwise details go to a null logger and the command pauses two
 * seconds before returning.
 */
using System;
using System.Threading;
using QUALARA.Common.Drivers;
using ManyConsole;
using NLog;

namespace QUALARA.Setup.Util {
    public class InstallDriverCmd : ConsoleCommand {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private string _name;
        private string _setupFile;
        private bool _logDetails;

        public InstallDriverCmd() {
            IsCommand("InstallDriver", "Install a driver");
            HasRequiredOption("name=", "Driver name", s => { _name = s; });
            HasRequiredOption("setupFile=", "Path name of the setup to run if the drivers are not installed", s => { _setupFile = s; });
            // This flag takes no value; its presence alone turns on detailed logging.
            HasOption("logDetails", "Indicates if details are to be logged", s => { _logDetails = true; });
        }

        public override int Run(string[] remainingArguments) {
            var detailedLogger = _logDetails ? Logger : LogManager.CreateNullLogger();
            var rc = new DriverInstaller(DriverStoreInfoFactory.Create(_name), Logger, detailedLogger).Install(_setupFile) ? 0 : -1;
            if (_logDetails) {
                Console.WriteLine("Press any key to continue...");
                Console.ReadKey();
                return rc;
            }
            Thread.Sleep(2000);
            return rc;
        }
    }
}
