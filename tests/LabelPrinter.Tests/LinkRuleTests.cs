/*
 * The rules and error paths the jobs rest on, on each link: the mistakes the code checks for
 * answer "-1" (or 0xff), and setup's sensor choice.
 */
using System.Net;
using System.Net.Sockets;
using obrovio;
using Xunit;

namespace LabelPrinter.Tests
{
    /// <summary>
    /// Derives from TestPrinter, so xUnit builds a fresh printer on its own Port for each test. The
    /// next test's constructor also clears the Bluetooth switch that is turned off below.
    /// </summary>
    public class LinkRuleTests : TestPrinter
    {
        [Fact]
        public void WifiAnswersMinusOneWithoutAConnection()
        {
            // Binding to port 0 lets the system pick a free port. Stopping the listener at once
            // leaves nobody accepting on it, so the first openport is refused and answers "-1",
            // while the second, to the live printer, answers "1".
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int silent = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var wifi = new WifiPrinter();
            Assert.Equal("-1", wifi.openport("127.0.0.1", silent));
            Assert.Equal("1", wifi.openport("127.0.0.1", Port));
            wifi.closeport();
            // After closeport the link is gone again, so writes and queries answer "-1" and the
            // status byte reads 0xff.
            Assert.Equal("-1", wifi.sendcommand("PRINT 1\r\n"));
            Assert.Equal("-1", wifi.printername(0));
            Assert.Equal(0xff, wifi.printerstatus_byte());
        }

        [Fact]
        public void UsbAnswersMinusOneWithoutAConnection()
        {
            var usb = new SolvofenPrinter();
            Assert.Equal("-1", usb.clearbuffer());
            Assert.Equal("-1", usb.printerserial());
            Assert.Equal(0xFF, usb.printerstatus_byte());
            // With permission false, Usb skips RequestPermission, so openport is refused even
            // though the device is listed.
            var (manager, device) = Usb(permission: false);
            Assert.Equal("-1", usb.openport(manager, device));
            Assert.Equal("-1", usb.status());
        }

        [Fact]
        public void BluetoothAnswersMinusOneWithoutAConnection()
        {
            var bt = new bluetooth();
            Assert.Equal("-1", bt.printlabel(1, 1));
            Assert.Equal("-1", bt.printermileage(0));
            // This address is not in the paired list, which maps only Address to the printer.
            Assert.Equal("-1", bt.openport("66:77:88:99:AA:BB"));
            // Once Bluetooth is switched off, even the paired Address fails on both the secure and
            // the insecure open, and IsConnected stays false.
            System.Environment.SetEnvironmentVariable("ANDROID_STUB_BT_ENABLED", "0");
            Assert.Equal("-1", bt.openport(Address));
            Assert.False(bt.IsConnected);
            Assert.Equal("-1", bt.openport_without_security(Address));
            Assert.Equal("-1", bt.status());
        }

        [Fact]
        public void SetupSendsBlineForTheBlackMarkSensor()
        {
            var wifi = new WifiPrinter();
            wifi.openport("127.0.0.1", Port);
            // Sensor argument 1 picks the black mark, so the 3 and 1 after it print as BLINE 3 mm,
            // 1 mm rather than GAP. Each link uses its own width (60, 62, 64) because all three
            // print into the same output, and the width keeps a WaitFor from matching an earlier
            // label. The wifi header writes "60 mm,30 mm" with no space, while the USB and
            // Bluetooth headers write "mm, 30".
            wifi.setup(60, 30, 3, 6, 1, 3, 1);
            wifi.printlabel(1, 1);
            WaitFor("(SIZE 60 mm,30 mm; SPEED 3; DENSITY 6; BLINE 3 mm, 1 mm;");
            wifi.closeport();

            var (manager, device) = Usb();
            var usb = new SolvofenPrinter();
            usb.openport(manager, device);
            usb.setup(62, 30, 3, 6, 1, 4, 1);
            usb.printlabel(1, 1);
            WaitFor("(SIZE 62 mm, 30 mm; SPEED 3; DENSITY 6; BLINE 4 mm, 1 mm;");
            usb.closeport();

            var bt = new bluetooth();
            bt.openport(Address);
            bt.setup(64, 30, 3, 6, 1, 5, 1);
            bt.printlabel(1, 1);
            WaitFor("(SIZE 64 mm, 30 mm; SPEED 3; DENSITY 6; BLINE 5 mm, 1 mm;");
            bt.closeport(0);
        }
    }
}
