/*
 * Test helper: one printer stand-in per test, in-process on a free loopback port, with the
 * Android stand-in's settings pointing its USB device and paired Bluetooth device at it.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using Android.Hardware.Usb;
using PrinterStub;
using Xunit;

// The library's classes keep static connection state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LabelPrinter.Tests
{
    public class TestPrinter : IDisposable
    {
        public const string Name = "TEST-PRINTER";
        public const string Serial = "SN-4711";
        public const string Address = "00:11:22:33:44:55";

        private readonly StringWriter text = new StringWriter();
        private readonly TextWriter output;
        public readonly Printer Printer;
        public readonly int Port;

        public TestPrinter()
        {
            // An Android app gets Big5 and GB2312 from its runtime; .NET needs the provider.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            // The test host holds pool threads blocked; the connect completions that openport
            // waits for run on the pool, as on an app whose pool is free.
            ThreadPool.SetMinThreads(16, 16);
            output = TextWriter.Synchronized(text);
            Printer = new Printer(Name, Serial, PrinterState.Ready, output);
            Port = Printer.Start(0);
            System.Environment.SetEnvironmentVariable("ANDROID_STUB_USB", "127.0.0.1:" + Port);
            System.Environment.SetEnvironmentVariable("ANDROID_STUB_BT_PAIRED", Address + "=127.0.0.1:" + Port);
            System.Environment.SetEnvironmentVariable("ANDROID_STUB_BT_ENABLED", null);
        }

        /// <summary>The USB printer's manager and device, with permission granted as an app asks for it.</summary>
        public static (UsbManager, UsbDevice) Usb(bool permission = true)
        {
            var manager = new UsbManager();
            UsbDevice device = null;
            foreach (UsbDevice found in manager.DeviceList.Values)
            {
                device = found;
            }
            if (permission)
            {
                manager.RequestPermission(device, null);
            }
            return (manager, device);
        }

        /// <summary>What the printer has printed so far.</summary>
        public string Printed
        {
            get
            {
                lock (output)
                {
                    return text.ToString();
                }
            }
        }

        /// <summary>Waits up to five seconds for the printer's output to show each of the texts.</summary>
        public string WaitFor(params string[] expected)
        {
            for (int i = 0; i < 50 && !Array.TrueForAll(expected, Printed.Contains); i++)
            {
                Thread.Sleep(100);
            }
            foreach (string line in expected)
            {
                Assert.Contains(line, Printed);
            }
            return Printed;
        }

        public void Dispose()
        {
            Printer.Stop();
        }
    }
}
