/*
 * Example: does a calling app's part on one link. It opens the port, prints one label with a text
 * and a barcode, shows the printer's name and status, and closes the port.
 *   dotnet run --project example -- wifi HOST PORT | usb | bt AA:BB:CC:DD:EE:FF
 */
using System;
using System.Linq;
using System.Text;
using Android.Hardware.Usb;

public static class Program
{
    public static void Main(string[] args)
    {
        // An Android app gets Big5 and GB2312 from its runtime; .NET needs the provider.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        switch (args.FirstOrDefault())
        {
            case "wifi":
                var wifi = new WifiPrinter();
                Console.WriteLine("openport: " + wifi.openport(args[1], int.Parse(args[2])));
                wifi.setup(70, 40, 4, 8, 0, 2, 0);
                wifi.clearbuffer();
                wifi.printerfont(20, 20, "3", 0, 1, 1, "Hello from WiFi");
                wifi.barcode(20, 80, "128", 60, 1, 0, 2, 2, "WIFI-0001");
                wifi.printlabel(1, 1);
                Console.WriteLine("name: " + wifi.printername().Trim());
                Console.WriteLine("status: " + wifi.printerstatus());
                Console.WriteLine("closeport: " + wifi.closeport(500));
                break;
            case "usb":
                var manager = new UsbManager();
                UsbDevice device = manager.DeviceList.Values.First();
                manager.RequestPermission(device, null);
                var usb = new obrovio.SolvofenPrinter();
                Console.WriteLine("openport: " + usb.openport(manager, device));
                usb.setup(70, 40, 4, 8, 0, 2, 0);
                usb.clearbuffer();
                usb.printerfont(20, 20, "3", 0, 1, 1, "Hello from USB");
                usb.barcode(20, 80, "128", 60, 1, 0, 2, 2, "USB-0001");
                usb.printlabel(1, 1);
                Console.WriteLine("name: " + usb.printername().Trim());
                Console.WriteLine("status: " + usb.printerstatus() + " " + usb.status());
                Console.WriteLine("closeport: " + usb.closeport(500));
                break;
            case "bt":
                var bt = new obrovio.bluetooth();
                Console.WriteLine("openport: " + bt.openport(args[1]));
                bt.setup(70, 40, 4, 8, 0, 2, 0);
                bt.clearbuffer();
                bt.printerfont(20, 20, "3", 0, 1, 1, "Hello from Bluetooth");
                bt.barcode(20, 80, "128", 60, 1, 0, 2, 2, "BT-0001");
                bt.printlabel(1, 1);
                Console.WriteLine("name: " + bt.printername().Trim());
                Console.WriteLine("status: " + bt.printerstatus() + " " + bt.status());
                Console.WriteLine("closeport: " + bt.closeport());
                break;
            default:
                Console.WriteLine("usage: wifi HOST PORT | usb | bt AA:BB:CC:DD:EE:FF");
                break;
        }
    }
}
