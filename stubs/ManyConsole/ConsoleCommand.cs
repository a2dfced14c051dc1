// Stand-in for ManyConsole's ConsoleCommand: a named command whose options Mono.Options parses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mono.Options;

namespace ManyConsole
{
    public abstract class ConsoleCommand
    {
        private readonly OptionSet _options = new OptionSet();
        private readonly List<string> _requiredOptions = new List<string>();
        private readonly HashSet<string> _givenOptions = new HashSet<string>();

        public string Command { get; private set; }
        public string OneLineDescription { get; private set; }

        public void IsCommand(string command, string oneLineDescription)
        {
            Command = command;
            OneLineDescription = oneLineDescription;
        }

        public void HasOption(string prototype, string description, Action<string> action)
        {
            _options.Add(prototype, description, action);
        }

        public void HasRequiredOption(string prototype, string description, Action<string> action)
        {
            var name = prototype.TrimEnd('=', ':');
            _requiredOptions.Add(name);
            _options.Add(prototype, description, s =>
            {
                _givenOptions.Add(name);
                action(s);
            });
        }

        public abstract int Run(string[] remainingArguments);

        internal int Dispatch(IEnumerable<string> arguments, TextWriter consoleOut)
        {
            List<string> remainingArguments;
            try
            {
                remainingArguments = _options.Parse(arguments);
                var missing = _requiredOptions.FirstOrDefault(o => !_givenOptions.Contains(o));
                if (missing != null)
                    throw new OptionException("Missing option: " + missing, missing);
            }
            catch (OptionException e)
            {
                consoleOut.WriteLine(e.Message);
                consoleOut.WriteLine("Options of " + Command + ":");
                _options.WriteOptionDescriptions(consoleOut);
                return -1;
            }

            // Runs the command at once; ManyConsole's own dispatch first prints a summary of the
            // command and its option values unless the command calls
            // SkipsCommandSummaryBeforeRunning.
            return Run(remainingArguments.ToArray());
        }
    }
}
