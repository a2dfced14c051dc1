// Stand-in for ManyConsole's ConsoleCommandDispatcher: picks a command by its name and runs it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ManyConsole
{
    public static class ConsoleCommandDispatcher
    {
        public static int DispatchCommand(IEnumerable<ConsoleCommand> commands, string[] arguments, TextWriter consoleOut)
        {
            var commandList = commands.ToList();
            var command = arguments.Length == 0 ? null : commandList.FirstOrDefault(c => string.Equals(c.Command, arguments[0], StringComparison.OrdinalIgnoreCase));
            if (command == null)
            {
                consoleOut.WriteLine("Available commands are:");
                foreach (var c in commandList)
                    consoleOut.WriteLine("    " + c.Command + " - " + c.OneLineDescription);
                return -1;
            }

            return command.Dispatch(arguments.Skip(1), consoleOut);
        }

        public static IEnumerable<ConsoleCommand> FindCommandsInSameAssemblyAs(Type type)
        {
            return type.Assembly.GetTypes()
                .Where(t => typeof(ConsoleCommand).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                .Select(t => (ConsoleCommand)Activator.CreateInstance(t));
        }
    }
}
