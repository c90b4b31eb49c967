/*
 * Stand-in for Android.Hardware.Usb and Android.App.PendingIntent. The one USB device is the label
 * printer at ANDROID_STUB_USB (host:port); its bulk endpoints carry bytes over a TCP connection.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using Android.App;

namespace Android.App
{
    public class PendingIntent
    {
    }
}

namespace Android.Hardware.Usb
{
    public enum UsbAddressing
    {
        Out = 0,
        DirMask = 128
    }

    public class UsbManager
    {
        private readonly HashSet<string> granted = new HashSet<string>();

        /// <summary>The attached devices by name: the printer, when ANDROID_STUB_USB is set.</summary>
        public IDictionary<string, UsbDevice> DeviceList
        {
            get
            {
                var list = new Dictionary<string, UsbDevice>();
                string endpoint = Settings.Get("ANDROID_STUB_USB");
                if (!string.IsNullOrEmpty(endpoint))
                {
                    var device = new UsbDevice("/dev/bus/usb/001/002", endpoint);
                    list.Add(device.DeviceName, device);
                }
                return list;
            }
        }

        /// <summary>Asks the user for access; the user always grants it.</summary>
        public void RequestPermission(UsbDevice device, PendingIntent pi)
        {
            granted.Add(device.DeviceName);
        }

        public bool HasPermission(UsbDevice device)
        {
            return granted.Contains(device.DeviceName);
        }

        /// <summary>Opens the device, or returns null when the printer can't be reached.</summary>
        public UsbDeviceConnection OpenDevice(UsbDevice device)
        {
            try
            {
                return new UsbDeviceConnection(Settings.Connect(device.Endpoint));
            }
            catch (SocketException)
            {
                return null;
            }
        }
    }

    public class UsbDevice
    {
        internal readonly string Endpoint;
        private readonly UsbInterface intf = new UsbInterface();

        internal UsbDevice(string name, string endpoint)
        {
            DeviceName = name;
            Endpoint = endpoint;
        }

        public string DeviceName { get; }

        public UsbInterface GetInterface(int index)
        {
            return intf;
        }
    }

    public class UsbInterface
    {
        private readonly UsbEndpoint[] endpoints = { new UsbEndpoint(UsbAddressing.Out), new UsbEndpoint(UsbAddressing.DirMask) };

        public int EndpointCount => endpoints.Length;

        public UsbEndpoint GetEndpoint(int index)
        {
            return endpoints[index];
        }
    }

    public class UsbEndpoint
    {
        internal UsbEndpoint(UsbAddressing direction)
        {
            Direction = direction;
        }

        public UsbAddressing Direction { get; }
    }

    public class UsbDeviceConnection
    {
        private readonly Socket socket;

        internal UsbDeviceConnection(Socket socket)
        {
            this.socket = socket;
        }

        public bool ClaimInterface(UsbInterface intf, bool force)
        {
            return true;
        }

        public bool ReleaseInterface(UsbInterface intf)
        {
            return true;
        }

        /// <summary>
        /// OUT writes length bytes and returns the count. IN returns the bytes the printer sent,
        /// or -1 when none came within timeout ms, leaving buffer untouched.
        /// </summary>
        public int BulkTransfer(UsbEndpoint endpoint, byte[] buffer, int length, int timeout)
        {
            try
            {
                if (endpoint.Direction == UsbAddressing.Out)
                {
                    return socket.Send(buffer, 0, length, SocketFlags.None);
                }
                if (!socket.Poll(timeout * 1000, SelectMode.SelectRead))
                {
                    return -1;
                }
                int count = socket.Receive(buffer, 0, length, SocketFlags.None);
                return count > 0 ? count : -1;
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                return -1;
            }
        }

        public void Close()
        {
            socket.Close();
        }
    }
}
