// Stand-in for the iikoFront terminal, which is not rebuilt: it does only the terminal's part for
// this plug-in. It prints the terminal log to standard output, hands in the terminal and restaurant
// given on its command line, creates the plug-in, and disposes it when a line is read or input ends.
// Usage: Terminal.exe TERMINAL-ID TERMINAL-NAME [RESTAURANT-NAME DEPARTMENT-CODE]
using System;
using Resto.Front.Api;

namespace Terminal
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            PluginContext.Log = new ConsoleLog();
            PluginContext.Operations = new HostOperations(args);

            using (IFrontPlugin plugin = new Plugin.EntryPoint())
            {
                Console.ReadLine();
            }
        }
    }

    internal sealed class ConsoleLog : ILog
    {
        public void Error(string message, Exception exception)
        {
            Console.WriteLine($"ERROR {message} ({exception.GetType().FullName}: {exception.Message})");
        }

        public void Error(string message) => Console.WriteLine("ERROR " + message);
        public void Info(string message) => Console.WriteLine("INFO " + message);
        public void Warn(string message) => Console.WriteLine("WARN " + message);
    }

    internal sealed class HostOperations : IOperationService, ITerminal, IRestaurant
    {
        private readonly string[] _args;

        public HostOperations(string[] args)
        {
            _args = args;
        }

        public Guid Id => Guid.Parse(_args[0]);
        public string Name => _args[1];
        string IRestaurant.Name => _args[2];
        public string DepartmentCode => _args[3];

        public ITerminal GetHostTerminal() => this;

        public IRestaurant GetHostRestaurant()
        {
            if (_args.Length < 4)
            {
                throw new InvalidOperationException("The restaurant cannot be read.");
            }
            return this;
        }
    }
}
