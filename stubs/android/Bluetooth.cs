/*
 * Stand-in for Android.Bluetooth. The adapter is on unless ANDROID_STUB_BT_ENABLED is 0 or false;
 * a paired device is the label printer whose host:port ANDROID_STUB_BT_PAIRED gives for its
 * address, and its RFCOMM socket is a TCP connection there.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace Android.Bluetooth
{
    public class BluetoothAdapter
    {
        public static BluetoothAdapter DefaultAdapter { get; } = new BluetoothAdapter();

        public bool IsEnabled
        {
            get
            {
                string enabled = Settings.Get("ANDROID_STUB_BT_ENABLED");
                return enabled != "0" && !"false".Equals(enabled, StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>Throws ArgumentException for an address not in AA:BB:CC:DD:EE:FF form.</summary>
        public BluetoothDevice GetRemoteDevice(string address)
        {
            if (address == null || !Regex.IsMatch(address, "^([0-9A-F]{2}:){5}[0-9A-F]{2}$"))
            {
                throw new ArgumentException(address + " is not a valid Bluetooth address");
            }
            return new BluetoothDevice(address);
        }

        public bool CancelDiscovery()
        {
            return true;
        }
    }

    public class BluetoothDevice
    {
        internal BluetoothDevice(string address)
        {
            Address = address;
        }

        internal string Address { get; }

        /// <summary>
        /// The uuid is ignored here, so every socket reaches the one endpoint paired with the
        /// address, unlike Android, which uses the UUID to find the service on the remote device.
        /// </summary>
        public BluetoothSocket CreateRfcommSocketToServiceRecord(Java.Util.UUID uuid)
        {
            return new BluetoothSocket(this);
        }

        public BluetoothSocket CreateInsecureRfcommSocketToServiceRecord(Java.Util.UUID uuid)
        {
            return new BluetoothSocket(this);
        }

        /// <summary>The host:port paired with this address in ANDROID_STUB_BT_PAIRED, or null.</summary>
        internal string PairedEndpoint()
        {
            foreach (string pair in (Settings.Get("ANDROID_STUB_BT_PAIRED") ?? "").Split(';'))
            {
                int equals = pair.IndexOf('=');
                if (equals > 0 && pair.Substring(0, equals).Trim().Equals(Address, StringComparison.OrdinalIgnoreCase))
                {
                    return pair.Substring(equals + 1).Trim();
                }
            }
            return null;
        }
    }

    public class BluetoothSocket
    {
        private readonly BluetoothDevice device;
        private Socket socket;

        internal BluetoothSocket(BluetoothDevice device)
        {
            this.device = device;
        }

        public bool IsConnected => socket != null && socket.Connected;

        public Stream OutputStream { get; private set; }
        public Stream InputStream { get; private set; }

        /// <summary>Throws IOException when the device is not paired or does not answer.</summary>
        public void Connect()
        {
            string endpoint = device.PairedEndpoint();
            if (endpoint == null)
            {
                throw new IOException("read failed, socket might closed or timeout: " + device.Address + " is not paired");
            }
            try
            {
                socket = Settings.Connect(endpoint);
            }
            catch (SocketException e)
            {
                throw new IOException("read failed, socket might closed or timeout", e);
            }
            var stream = new NetworkStream(socket, true);
            OutputStream = stream;
            InputStream = stream;
        }

        public void Close()
        {
            socket?.Close();
        }
    }
}
