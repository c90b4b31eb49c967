/*
 * Part of the Android platform stand-in. Reads the settings that tell the stand-in where the
 * label printer listens on this machine: ANDROID_STUB_USB (host:port of the USB printer),
 * ANDROID_STUB_BT_PAIRED (ADDRESS=host:port pairs, separated by ';'), ANDROID_STUB_BT_ENABLED
 * (0 or false turns the adapter off) and ANDROID_STUB_STORAGE (the folder of public storage).
 */
using System;
using System.Net.Sockets;

namespace Android
{
    internal static class Settings
    {
        internal static string Get(string name)
        {
            return System.Environment.GetEnvironmentVariable(name);
        }

        /// <summary>Connects to a host:port endpoint; throws SocketException when nothing listens.</summary>
        internal static Socket Connect(string endpoint)
        {
            int colon = endpoint.LastIndexOf(':');
            var client = new TcpClient();
            client.Connect(endpoint.Substring(0, colon), int.Parse(endpoint.Substring(colon + 1)));
            client.NoDelay = true;
            return client.Client;
        }
    }
}
