/*
 * Stand-in for the device: a TSPL label printer listening on TCP on this machine. Each connection
 * is served on its own thread over one shared printer state. It parses the TSPL lines, the ~!
 * queries, the ESC ! immediate commands and DOWNLOAD F uploads it receives, writes every label it
 * prints to its output, and computes every answer from its state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace PrinterStub
{
    /// <summary>The status byte's bits, as ESC ! ? answers them; Ready is none.</summary>
    [Flags]
    public enum PrinterState
    {
        Ready = 0,
        HeadOpen = 0x01,
        PaperJam = 0x02,
        PaperEmpty = 0x04,
        RibbonEmpty = 0x08,
        Pause = 0x10,
        Printing = 0x20
    }

    public class Printer
    {
        /// <summary>Bytes of storage; ~!A answers this less the bytes of the stored files.</summary>
        public const int Capacity = 8 * 1024 * 1024;

        /// <summary>
        /// This changes only when code assigns it: printing, feeding or restarting here never sets
        /// or clears a bit, whereas a real printer's status follows its head, media and jobs.
        /// </summary>
        public PrinterState State;

        private readonly string name;
        private readonly string serial;
        private readonly TextWriter output;
        private readonly object gate = new object();
        private TcpListener listener;

        private string size = "", speed = "", density = "", sensor = "", codepage = "UTF-8";
        private double height;
        private bool tear = true;
        private double mileage;
        private readonly List<string> image = new List<string>();
        private readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();

        static Printer()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public Printer(string name, string serial, PrinterState state, TextWriter output)
        {
            this.name = name;
            this.serial = serial;
            State = state;
            this.output = output;
        }

        /// <summary>Listens on 127.0.0.1:port (0 picks a free port) and returns the port.</summary>
        public int Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        public void Stop()
        {
            listener.Stop();
        }

        private void Accept()
        {
            while (true)
            {
                Socket client;
                try
                {
                    client = listener.AcceptSocket();
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private void Serve(Socket client)
        {
            var pending = new List<byte>();
            var buffer = new byte[4096];
            using (client)
            {
                try
                {
                    int count;
                    while ((count = client.Receive(buffer)) > 0)
                    {
                        pending.AddRange(buffer.Take(count));
                        byte[] reply;
                        lock (gate)
                        {
                            reply = Consume(pending);
                        }
                        if (reply.Length > 0)
                        {
                            client.Send(reply);
                        }
                    }
                }
                catch (SocketException)
                {
                }
            }
        }

        /// <summary>Acts on every whole command at the start of pending, removes them and returns the replies.</summary>
        private byte[] Consume(List<byte> pending)
        {
            byte[] data = pending.ToArray();
            var replies = new MemoryStream();
            int position = 0;
            int used;
            while (position < data.Length && (used = Step(data, position, replies)) > 0)
            {
                position += used;
            }
            pending.RemoveRange(0, position);
            output.Flush();
            return replies.ToArray();
        }

        /// <summary>Acts on the command at position; returns its length, or 0 while it is not whole yet.</summary>
        private int Step(byte[] data, int position, MemoryStream replies)
        {
            int left = data.Length - position;
            if (data[position] == 0x1B)
            {
                if (left < 3)
                {
                    return 0;
                }
                if (data[position + 1] == (byte)'!')
                {
                    Immediate(data[position + 2], replies);
                    return 3;
                }
                return 1;
            }
            if (data[position] == (byte)'~' && left >= 2 && data[position + 1] == (byte)'!')
            {
                if (left < 3)
                {
                    return 0;
                }
                Query(data[position + 2], replies);
                return 3;
            }
            string head = Encoding.Latin1.GetString(data, position, Math.Min(left, 512));
            Match download = Regex.Match(head, "^DOWNLOAD F,\"([^\"]*)\",(\\d+),");
            if (download.Success)
            {
                int length = int.Parse(download.Groups[2].Value);
                if (left < download.Length + length)
                {
                    return 0;
                }
                string file = Encoding.UTF8.GetString(data, position + download.Groups[1].Index, download.Groups[1].Length);
                files[file] = data.Skip(position + download.Length).Take(length).ToArray();
                output.WriteLine("stored " + file + " (" + length + " bytes)");
                return download.Length + length;
            }
            int end = Array.IndexOf(data, (byte)'\n', position);
            if (end < 0)
            {
                return 0;
            }
            Line(CurrentEncoding().GetString(data, position, end - position).TrimEnd('\r'), replies);
            return end - position + 1;
        }

        private Encoding CurrentEncoding()
        {
            try
            {
                return int.TryParse(codepage, out int number) ? Encoding.GetEncoding(number) : Encoding.GetEncoding(codepage);
            }
            catch (ArgumentException)
            {
                return Encoding.UTF8;
            }
        }

        /// <summary>
        /// Label commands are kept as text descriptions, and PRINT writes those descriptions to the
        /// output, where a real printer renders them into a bitmap and prints it on the media.
        /// </summary>
        private void Line(string line, MemoryStream replies)
        {
            int space = line.IndexOf(' ');
            string keyword = (space < 0 ? line : line.Substring(0, space)).ToUpperInvariant();
            string args = space < 0 ? "" : line.Substring(space + 1).Trim();
            string[] fields = Fields(args);
            switch (keyword)
            {
                case "":
                    break;
                case "SIZE":
                    size = args;
                    MatchCollection numbers = Regex.Matches(args, "[0-9.]+");
                    height = numbers.Count > 1 ? double.Parse(numbers[1].Value, CultureInfo.InvariantCulture) : 0;
                    break;
                case "SPEED":
                    speed = args;
                    break;
                case "DENSITY":
                    density = args;
                    break;
                case "GAP":
                case "BLINE":
                    sensor = keyword + " " + args;
                    break;
                case "CODEPAGE":
                    codepage = args;
                    break;
                case "CLS":
                    image.Clear();
                    break;
                case "TEXT" when fields.Length == 7:
                    image.Add("TEXT x=" + fields[0] + " y=" + fields[1] + " font=" + fields[2] + " rotation=" + fields[3] +
                              " scale=" + fields[4] + "x" + fields[5] + " \"" + fields[6] + "\"");
                    break;
                case "BARCODE" when fields.Length == 9:
                    image.Add("BARCODE x=" + fields[0] + " y=" + fields[1] + " type=" + fields[2] + " height=" + fields[3] +
                              " readable=" + fields[4] + " rotation=" + fields[5] + " narrow=" + fields[6] + " wide=" + fields[7] +
                              " \"" + fields[8] + "\"");
                    break;
                case "PRINT":
                    int sets = int.Parse(fields[0]);
                    int copies = fields.Length > 1 ? int.Parse(fields[1]) : 1;
                    for (int label = 1; label <= sets * copies; label++)
                    {
                        output.WriteLine("=== label " + label + " of " + sets * copies + " (SIZE " + size + "; SPEED " + speed +
                                         "; DENSITY " + density + "; " + sensor + "; CODEPAGE " + codepage + "; TEAR " + (tear ? "ON" : "OFF") + ") ===");
                        image.ForEach(output.WriteLine);
                        mileage += height;
                    }
                    break;
                case "FORMFEED":
                    output.WriteLine("=== form feed ===");
                    mileage += height;
                    break;
                case "SET" when Regex.IsMatch(args, "^TEAR (ON|OFF)$", RegexOptions.IgnoreCase):
                    tear = args.EndsWith("ON", StringComparison.OrdinalIgnoreCase);
                    break;
                case "OUT" when args == "_SERIAL$":
                    Answer(replies, serial);
                    break;
                default:
                    output.WriteLine("ignored: " + line);
                    break;
            }
        }

        /// <summary>Splits comma-separated parameters, trimming each and dropping the quotes around strings.</summary>
        private static string[] Fields(string args)
        {
            var fields = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            foreach (char c in args + ",")
            {
                if (c == '"')
                {
                    quoted = !quoted;
                }
                else if (c == ',' && !quoted)
                {
                    fields.Add(field.ToString().Trim());
                    field.Clear();
                }
                else
                {
                    field.Append(c);
                }
            }
            return fields.ToArray();
        }

        private void Query(byte command, MemoryStream replies)
        {
            switch ((char)command)
            {
                case 'T':
                    Answer(replies, name);
                    break;
                case 'A':
                    // Free memory here is the fixed 8 MiB Capacity less the bytes of the stored
                    // files, not the free memory a real device reports.
                    Answer(replies, (Capacity - files.Values.Sum(file => file.Length)).ToString());
                    break;
                case 'I':
                    Answer(replies, codepage);
                    break;
                case '@':
                    Answer(replies, mileage.ToString(CultureInfo.InvariantCulture));
                    break;
                case 'F':
                    Answer(replies, string.Join("\r\n", files.Keys));
                    break;
            }
        }

        private void Immediate(byte command, MemoryStream replies)
        {
            switch ((char)command)
            {
                case '?':
                    replies.WriteByte((byte)State);
                    break;
                case 'S':
                    replies.Write(Frame(), 0, 6);
                    break;
                case 'R':
                    image.Clear();
                    // Restart here only clears the label image and writes a marker, keeping the
                    // connection, settings, stored files and mileage, while a real TSPL printer
                    // resets itself.
                    output.WriteLine("=== restart ===");
                    break;
            }
        }

        /// <summary>
        /// The ESC ! S frame 02 xx 40 40 yy 03: yy carries the error bits (head open 0x20, ribbon
        /// empty 0x04, paper jam 0x02, paper empty 0x01) and xx is 0x45 with any error, else 0x60
        /// paused, 0x50 printing, 0x40 ready.
        /// </summary>
        private byte[] Frame()
        {
            int errors = (State.HasFlag(PrinterState.HeadOpen) ? 0x20 : 0) | (State.HasFlag(PrinterState.RibbonEmpty) ? 0x04 : 0) |
                         (State.HasFlag(PrinterState.PaperJam) ? 0x02 : 0) | (State.HasFlag(PrinterState.PaperEmpty) ? 0x01 : 0);
            int mode = errors != 0 ? 0x45 : State.HasFlag(PrinterState.Pause) ? 0x60 : State.HasFlag(PrinterState.Printing) ? 0x50 : 0x40;
            return new byte[] { 0x02, (byte)mode, 0x40, 0x40, (byte)(0x40 | errors), 0x03 };
        }

        private static void Answer(MemoryStream replies, string value)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(value + "\r\n");
            replies.Write(bytes, 0, bytes.Length);
        }
    }
}
