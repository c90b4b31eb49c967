/*
 * Starts the label printer stand-in (a device) on 127.0.0.1:
 *   dotnet run --project stubs/printer -- [--port 9100] [--name NAME] [--serial SERIAL] [--state ready|head-open,paper-empty,...]
 * The states are head-open, paper-jam, paper-empty, ribbon-empty, pause and printing. Printed
 * labels go to standard output.
 */
using System;
using System.Threading;

namespace PrinterStub
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = 9100;
            string name = "TSPL Label Printer";
            string serial = "SN000001";
            PrinterState state = PrinterState.Ready;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port":
                        port = int.Parse(args[i + 1]);
                        break;
                    case "--name":
                        name = args[i + 1];
                        break;
                    case "--serial":
                        serial = args[i + 1];
                        break;
                    case "--state":
                        state = Enum.Parse<PrinterState>(args[i + 1].Replace("-", ""), true);
                        break;
                    default:
                        Console.Error.WriteLine("unknown option " + args[i]);
                        return;
                }
            }
            var printer = new Printer(name, serial, state, Console.Out);
            Console.WriteLine("printer stand-in " + name + " listening on 127.0.0.1:" + printer.Start(port) + ", state " + state);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
