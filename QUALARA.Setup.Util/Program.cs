/*
 * Entry point that passes the command-line arguments to whichever command in this assembly matches
 * them, writes usage text to standard output and returns that command's exit code.
 */
using System;
using System.Collections.Generic;
using QUALARA.Common.Drivers;
using QUALARA.Common.Extensions;
using ManyConsole;
using NLog;

namespace QUALARA.Setup.Util {
    static class Program {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private static int Main(string[] args) {
            try {
                return ConsoleCommandDispatcher.DispatchCommand(GetCommands(), args, Console.Out);
            }
            catch (Exception e) {
                // Any exception escaping a command is logged and becomes exit code -1, the same
                // code InstallDriver returns on failure.
                Logger.Error(e.ToErrorMessage());
                return -1;
            }
        }

        private static IEnumerable<ConsoleCommand> GetCommands() {
            return ConsoleCommandDispatcher.FindCommandsInSameAssemblyAs(typeof(Program));
        }
    }
}
