/*
 * Wraps one TCP connection to a label printer and turns method calls into printer commands sent
 * over it. openport must run first, because it fills the static socket and endpoint that the
 * command, query and upload methods read. Those fields are static, so every instance shares one
 * connection and the most recent openport call decides which one is used. Command methods build a
 * CRLF-terminated line, or encode caller text, check Connected, send, and return "1" or "-1".
 * Query methods send a short request, wait, and then read until the socket stays quiet for 5 ms.
 */
using System;
using System.Text;
using System.IO;
using System.Threading;
using Android.Content.Res;
using Android.Graphics;
using Android.Content;
using Android.OS;
using Android.Graphics.Pdf;
using Android.Print;
using System.Net;
using System.Net.Sockets;

    /// <summary>
    /// Every method reports through a string result ("1" for sent, "-1" for not connected or
    /// failed), except printerstatus_byte, which returns a raw byte with 0xff meaning not
    /// connected. Socket errors raised by Send are not caught by the command methods, so they reach
    /// the caller.
    /// </summary>
    public   class  WifiPrinter 
    {

        /// <summary>
        /// Shared by all instances and null until openport runs. Any method called before that hits
        /// a null reference: closeport turns it into "-1", and the other methods let the exception
        /// propagate.
        /// </summary>
        static Socket tempSocket = null;
        /// <summary>
        /// Set by openport and also passed by ref to ReceiveFrom in the status methods, which may
        /// overwrite it with the endpoint the reply came from.
        /// </summary>
        static EndPoint ipe = null;

        static string CRLF = "\r\n";
        static byte[] CRLF_byte = { 0x0D, 0x0A };

        /// <summary>
        /// IPAddress.Parse throws FormatException for text that is not a literal IP address, so
        /// host names are not accepted here. The connect runs asynchronously, but WaitOne blocks
        /// this thread for at most 2000 ms. If the printer has not accepted by then, the method
        /// returns "-1" while the connect attempt continues in the background on the socket now
        /// stored in tempSocket.
        /// </summary>
        public  string openport(string ipaddress, int port)
        {

            ipe   = new IPEndPoint(IPAddress.Parse(ipaddress), port);
            // The socket of an earlier openport, connected or not, is closed before it is replaced.
            tempSocket?.Close();
            tempSocket = new Socket(ipe.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            tempSocket.BeginConnect(ipe, null, null).AsyncWaitHandle.WaitOne(2000, false);

            // The timeouts apply to every later blocking call on this socket. A Send that stalls
            // for 2 s, or a Receive that gets nothing for 5 s, throws SocketException. The query
            // methods rely on the 5 s receive limit to end a wait when the printer never answers.
            tempSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendTimeout, 2000);
            tempSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 5000);


            // Connected reflects the outcome of the connect at this moment. A connect that
            // completes after the 2000 ms wait still reports "-1" here, but it can leave the
            // shared socket usable for later calls.
            if (tempSocket.Connected)
            {
                return "1";
            }
            else
            {
                return "-1";
            }


        }

        /// <summary>
        /// Works like the two-argument overload, but it does not wait on the connect handle. It
        /// sleeps a fixed delay instead and then checks once. With delay 500, it returns "1" only
        /// if the handshake finished within those 500 ms. It waits the full delay even when the
        /// connect finishes sooner.
        /// </summary>
        public string openport(string ipaddress, int port,int delay)
        {

            ipe = new IPEndPoint(IPAddress.Parse(ipaddress), port);
            tempSocket?.Close();
            tempSocket = new Socket(ipe.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            tempSocket.BeginConnect(ipe, null, null);

            tempSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendTimeout, 2000);
            tempSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 5000);

            Thread.Sleep(delay);

            if (tempSocket.Connected)
            {
                return "1";
            }
            else
            {
                return "-1";
            }


        }

        /// <summary>
        /// Any exception from Close is swallowed and reported as "-1", including the null reference
        /// raised when openport was never called. The static fields are left pointing at the closed
        /// socket, so later calls see Connected false and return "-1".
        /// </summary>
        public string closeport()
        {
            try
            {
                tempSocket.Close();
                return ("1");
            }
            catch 
            {
                return ("-1");
            }
            
        }

        /// <summary>
        /// The sleep comes before Close so that data queued by earlier sends has time to reach the
        /// printer before the connection is torn down. For example, closeport(1000) lets a
        /// just-sent print job drain for one second.
        /// </summary>
        public string closeport(int delay)
        {
            try
            {
                Thread.Sleep(delay);
                tempSocket.Close();
                return ("1");
            }
            catch 
            {
                return ("-1");

            }


        }

        /// <summary>
        /// ASCII encoding replaces any character above 127 with '?', so this overload only suits
        /// plain command text. Localized text goes through the Big5, GB2312 or UTF-8 variants
        /// instead, and prebuilt binary data goes through the byte[] overload.
        /// </summary>
        public  string sendcommand(string command)
        {

            // Connected describes the state as of the last socket operation, not a live probe. A
            // link that dropped silently can still pass this check, and the failure then surfaces
            // as an exception from Send.
            if (tempSocket.Connected)
            {
                byte[] msg = System.Text.Encoding.ASCII.GetBytes(command);

                tempSocket.Send(msg, msg.Length, SocketFlags.None);
                return ("1");
            }
            else
            {
                return ("-1");
            }



        }

        /// <summary>
        /// Sends the bytes exactly as given, with no line ending added. Callers must include any
        /// CRLF the printer needs to end the command.
        /// </summary>
        public string sendcommand(byte [] command)
        {

            if (tempSocket.Connected)
            {

                tempSocket.Send(command, command.Length, SocketFlags.None);
                return ("1");
            }
            else
            {
                return ("-1");
            }



        }

        /// <summary>
        /// Encodes with Windows code page 950, Big5, so traditional Chinese text reaches the
        /// printer byte for byte. The platform must provide that code page, or GetEncoding throws
        /// before anything is sent. The caller supplies the full command including its CRLF.
        /// </summary>
        public string sendcommandBig5(string command)
        {

            if (tempSocket.Connected)
            {
                byte[] sByte = System.Text.Encoding.GetEncoding(950).GetBytes(command);
                tempSocket.Send(sByte, sByte.Length, SocketFlags.None);
                return ("1");
            }

            else
            {
                return ("-1");
            }

        }

        /// <summary>
        /// Same as the Big5 variant but with code page 936, GB2312, for simplified Chinese text.
        /// GetEncoding throws if the runtime lacks that code page.
        /// </summary>
        public string sendcommandGB2312(string command)
        {

            if (tempSocket.Connected)
            {
                byte[] sByte = System.Text.Encoding.GetEncoding(936).GetBytes(command);
                tempSocket.Send(sByte, sByte.Length, SocketFlags.None);
                return ("1");
            }
            else
            {
                return ("-1");
            }

        }

        /// <summary>
        /// UTF-8 needs no code page support, but characters outside ASCII become multi-byte
        /// sequences. The printer has to be set to a matching code page to render them.
        /// </summary>
        public string sendcommandUTF8(string command)
        {

            if (tempSocket.Connected)
            {
                byte[] sByte = System.Text.Encoding.UTF8.GetBytes(command);
                tempSocket.Send(sByte, sByte.Length, SocketFlags.None);

                return ("1");
            }
            else
            {
                return ("-1");
            }

        }

        /// <summary>
        /// Emits four lines in a fixed order: size, speed, density, then the sensor line. For
        /// example, setup(100, 50, 4, 8, 0, 2, 0) sends "SIZE 100 mm,50 mm", "SPEED 4", "DENSITY 8"
        /// and "GAP 2 mm, 0 mm", each ending in CRLF. vertical and offset only affect the sensor
        /// line.
        /// </summary>
        public string setup(int width, int height, int speed, int density, int sensor, int vertical, int offset)
        {

            if (tempSocket.Connected)
            {

string a = "SIZE " + width + " mm," + height + " mm" + "\r\n";
string b = "SPEED " + speed + "\r\n";
string f = "DENSITY " + density + "\r\n";
                string g = "";
             
                // Only sensor values 0 and 1 are recognised. Any other value leaves g empty, so
                // the fourth Send transmits zero bytes and the printer keeps its previous sensor
                // setting.
                if (sensor == 0)
                    g = "GAP " + vertical + " mm" + ", " + offset + " mm" + "\r\n";
                else if (sensor == 1)
                    g = "BLINE " + vertical + " mm" + ", " + offset + " mm" + "\r\n";

                byte[] msga = System.Text.Encoding.ASCII.GetBytes(a);
                byte[] msgb = System.Text.Encoding.ASCII.GetBytes(b);
                byte[] msgf = System.Text.Encoding.ASCII.GetBytes(f);

                byte[] msgg = System.Text.Encoding.ASCII.GetBytes(g);

                // Each line goes out in its own Send. The printer parses lines by their CRLF, not
                // by packet, so the split does not matter. A failure part-way through leaves the
                // earlier lines already applied.
                tempSocket.Send(msga, msga.Length, SocketFlags.None);
                tempSocket.Send(msgb, msgb.Length, SocketFlags.None);
                tempSocket.Send(msgf, msgf.Length, SocketFlags.None);

                tempSocket.Send(msgg, msgg.Length, SocketFlags.None);

                return ("1");
            }
            else
            {
                return ("-1");
            }



        }

        /// <summary>
        /// Sends CLS to empty the printer's image buffer. Call it after setup and before drawing,
        /// or elements from the previous label stay in place.
        /// </summary>
        public  string clearbuffer()
        {
            if (tempSocket.Connected)
            {

                string a = "CLS" + "\r\n";
                byte[] msga = System.Text.Encoding.ASCII.GetBytes(a);
                tempSocket.Send(msga, msga.Length, SocketFlags.None);

                return ("1");

            }
            else
            {
                return ("-1");
            }

        }

        /// <summary>
        /// The fields are written in the order the BARCODE command expects: position, type, height,
        /// readable, rotation, narrow and wide, then content. For example, barcode(100, 100, "128",
        /// 80, 1, 0, 2, 2, "ABC") sends BARCODE 100,100,"128",80,1,0,2,2,"ABC" followed by CRLF.
        /// type and code are wrapped in double quotes as given, so they must not contain a double
        /// quote themselves.
        /// </summary>
        public string barcode(int x,int y,string type, int height,int readable,int rotation, int narrow,int wide,string code)
        {

            if (tempSocket.Connected)
            {
                string a = "BARCODE " + x + "," + y + ",\"" + type + "\"," + height + "," + readable + "," + rotation + "," + narrow + "," + wide + ",\"" + code + "\"" + "\r\n";
                byte[] msga = System.Text.Encoding.ASCII.GetBytes(a);
                tempSocket.Send(msga, msga.Length, SocketFlags.None);

         
                return ("1");
            }
            else
            {
                return ("-1");
            }
        }

        /// <summary>
        /// Builds a TEXT line in the same quoted-field style as barcode. For example,
        /// printerfont(10, 20, "3", 0, 1, 1, "Hi") sends TEXT 10,20,"3",0,1,1,"Hi" followed by
        /// CRLF. The whole line is ASCII-encoded, so non-ASCII text prints as '?'. Such text needs
        /// a hand-built TEXT line sent through one of the code-page send methods.
        /// </summary>
        public string printerfont(int x, int y, string fonttype,  int rotation,int xmul,int ymul, string text)
        {

            if (tempSocket.Connected)
            {

                string a = "TEXT " + x + "," + y + ",\"" + fonttype + "\"," + rotation + "," + xmul + "," + ymul + ",\"" + text + "\"" + "\r\n";
                byte[] msga = System.Text.Encoding.ASCII.GetBytes(a);
                tempSocket.Send(msga, msga.Length, SocketFlags.None);

                return ("1");
            }
            else
            {
                return ("-1");
            }

        }

        /// <summary>
        /// Writes a and b into the PRINT line in that order, separated by ", ". For example,
        /// printlabel(1, 2) sends "PRINT 1, 2" followed by CRLF. Only this command makes the
        /// printer output what the earlier drawing commands placed in its buffer.
        /// </summary>
        public string printlabel(int a, int b)
        {

            
            if (tempSocket.Connected)
            {

                string r = "PRINT " + a  + ", " + b  + "\r\n";
                byte[] msgr = System.Text.Encoding.ASCII.GetBytes(r);

                tempSocket.Send(msgr, msgr.Length, SocketFlags.None);
 
                return ("1");
            }
            else
            {
                return ("-1");
            }



         
        }

        /// <summary>
        /// Sends FORMFEED on its own line. It does not depend on the label buffer, so it can be
        /// sent at any time while connected.
        /// </summary>
        public string formfeed()
        {

            if (tempSocket.Connected)
            {

                string a = "FORMFEED" + "\r\n";
                byte[] msga = System.Text.Encoding.ASCII.GetBytes(a);
                tempSocket.Send(msga, msga.Length, SocketFlags.None);

                return ("1");

            }
            else
            {
                return ("-1");


            }

        }

        /// <summary>
        /// Sends the SET TEAR OFF setting line. Like the other setup commands, it only changes
        /// printer state and prints nothing.
        /// </summary>
        public string nobackfeed()
        {

            if (tempSocket.Connected)
            {

                string a = "SET TEAR OFF" + "\r\n";
                byte[] msga = System.Text.Encoding.ASCII.GetBytes(a);
                tempSocket.Send(msga, msga.Length, SocketFlags.None);

                return ("1");

            }
            else
            {
                return ("-1");

            }

        }

        /// <summary>
        /// These three bytes are sent raw, with no CRLF. The printer acts on this sequence as soon
        /// as it arrives, rather than parsing it as a text line.
        /// </summary>
        public string printerrestart()
        {

            if (tempSocket.Connected)
            {

                byte[] a = { 0x1B, 0x21, 0x52};

                tempSocket.Send(a, a.Length, SocketFlags.None);

                return ("1");

            }
            else
            {
                return ("-1");


            }

        }

        /// <summary>
        /// Sends a three-byte status query and returns the first reply byte as a decimal string, so
        /// a reply byte of 0x20 comes back as "32". If no byte arrives within the 5 s receive
        /// timeout, ReceiveFrom throws, and this method does not catch it.
        /// </summary>
        public string printerstatus()
        {

           
            byte[] byteBuffer = new byte[256];

            byte[] sByte = { 0x1b, 0x21, 0x3f };

            if (tempSocket.Connected)
            {

                tempSocket.Send(sByte, sByte.Length, SocketFlags.None);

               // The loop drains everything the printer sent. After each non-empty read, Poll
               // waits 5000 microseconds (5 ms). If nothing more is readable by then, the reply
               // counts as complete. Each read writes from the start of the same buffer, so
               // byteBuffer[0] ends up as the first byte of the last chunk read.
               while (true)
                {

                    if (tempSocket.ReceiveFrom(byteBuffer, ref ipe) > 0)
                    {
                        if (!tempSocket.Poll(5000, System.Net.Sockets.SelectMode.SelectRead))
                        {
                            break;
                        }
                    }
                    else
                    {
                        // A zero-byte read means the printer closed the connection. The loop ends,
                        // and the buffer's initial zero is returned as "0".
                        break;
                    }


                }



            }
            else
            {
                return ("-1");
            }

            // Only the first byte is reported. Any further bytes in the reply are read off the
            // socket but discarded.
            return (Convert.ToString(byteBuffer[0]));


        }

        /// <summary>
        /// The timeout argument is a sleep in milliseconds between the query and the first read. It
        /// gives the printer time to answer, so the reply is already buffered. The read loop and
        /// its 5 ms quiet check are unchanged from the parameterless overload.
        /// </summary>
        public string printerstatus(int timeout)
        {

          

            byte[] byteBuffer = new byte[256];

            byte[] sByte = { 0x1b, 0x21, 0x3f };

            if (tempSocket.Connected)
            {

                tempSocket.Send(sByte, sByte.Length, SocketFlags.None);

                System.Threading.Thread.Sleep(timeout);

                while (true)
                {

                    if (tempSocket.ReceiveFrom(byteBuffer, ref ipe) > 0)
                    {
                        if (!tempSocket.Poll(5000, System.Net.Sockets.SelectMode.SelectRead))
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }


                }



            }
            else
            {
                return ("-1");
            }

            return (Convert.ToString(byteBuffer[0]));


        }

        /// <summary>
        /// Same query and read loop as printerstatus, but it returns the byte itself. A
        /// disconnected socket is signalled with 0xff instead of "-1", so callers must not treat
        /// 0xff from the printer as a status value without checking the connection first.
        /// </summary>
        public byte printerstatus_byte()
        {


          

            byte[] byteBuffer = new byte[256];

            byte[] sByte = { 0x1b, 0x21, 0x3f };

            if (tempSocket.Connected)
            {

                tempSocket.Send(sByte, sByte.Length, SocketFlags.None);

                while (true)
                {

                    if (tempSocket.ReceiveFrom(byteBuffer, ref ipe) > 0)
                    {
                        if (!tempSocket.Poll(5000, System.Net.Sockets.SelectMode.SelectRead))
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }


                }



            }
            else
            {
                return (0xff);
            }

            return (byteBuffer[0]);



        }

        /// <summary>
        /// Combines the pre-read sleep of printerstatus(int) with the raw-byte result of
        /// printerstatus_byte. 0xff again stands for not connected.
        /// </summary>
        public byte printerstatus_byte(int timeout)
        {


           
            byte[] byteBuffer = new byte[256];

            byte[] sByte = { 0x1b, 0x21, 0x3f };

            if (tempSocket.Connected)
            {

                tempSocket.Send(sByte, sByte.Length, SocketFlags.None);

                System.Threading.Thread.Sleep(timeout);

                while (true)
                {

                    if (tempSocket.ReceiveFrom(byteBuffer, ref ipe) > 0)
                    {
                        if (!tempSocket.Poll(5000, System.Net.Sockets.SelectMode.SelectRead))
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }


                }



            }
            else
            {
                return (0xff);
            }

            return (byteBuffer[0]);



        }

        /// <summary>
        /// Sends the three-character query with no line ending, waits a fixed 1000 ms, then
        /// collects the reply as ASCII text. Unlike the status methods, it appends every chunk, so
        /// replies longer than the 256-byte buffer are kept whole. For example, a 600-byte answer
        /// arrives as reads of 256, 256 and 88 bytes, as long as each chunk follows within the 5 ms
        /// poll.
        /// </summary>
        public string printercodepage()
        {

            byte[] byteBuffer = new byte[256];
            int datasize;

            string responses = "";

            string printercommand = "~!I";


            byte[] sByte = System.Text.Encoding.ASCII.GetBytes(printercommand);

            if (tempSocket.Connected)
            {

                tempSocket.Send(sByte, sByte.Length, SocketFlags.None);

                System.Threading.Thread.Sleep(1000);


                // Any socket error inside the loop becomes "-1". That includes the receive timeout
                // thrown when the printer sends nothing within 5 s after the sleep, so a silent
                // printer reads as a failure rather than an empty string.
                try
                {
             
                    while (true)
                    {

                        datasize = tempSocket.Receive(byteBuffer, byteBuffer.Length, SocketFlags.None);
                        if (datasize > 0)
                        {
                            responses += System.Text.Encoding.ASCII.GetString(byteBuffer, 0, datasize);
                            // The 5 ms Poll is the only thing that ends a successful read. A reply
                            // that pauses longer than 5 ms between chunks is cut off at that
                            // point, and its remainder is left on the socket for the next read.
                            if (!tempSocket.Poll(5000, System.Net.Sockets.SelectMode.SelectRead))
                            {
                                break;
                            }

                        }
                        else
                        {
                            // A zero-byte read means the printer closed the connection: what came before
                            // it is the reply, and no reply at all is a failure.
                            return (responses == "" ? "-1" : responses);
                        }

                    }


                }
                catch 
                {
                    return ("-1");
                }

                return (responses);

            }
            else
            {

                return ("-1");
            }




        }

        /// <summary>
        /// Identical to printercodepage, except that the caller chooses the wait before reading
        /// instead of the fixed 1000 ms. A short delay on a slow printer still works, because the
        /// first Receive blocks for up to 5 s.
        /// </summary>
        public string printercodepage(int delay)
        {

            byte[] byteBuffer = new byte[256];
            int datasize;

            string responses = "";

            string printercommand = "~!I";


            byte[] sByte = System.Text.Encoding.ASCII.GetBytes(printercommand);

            if (tempSocket.Connected)
            {

                tempSocket.Send(sByte, sByte.Length, SocketFlags.None);

                System.Threading.Thread.Sleep(delay);


                try
                {

                    while (true)
                    {

                        datasize = tempSocket.Receive(byteBuffer, byteBuffer.Length, SocketFlags.None);
                        if (datasize > 0)
                        {
                            responses += System.Text.Encoding.ASCII.GetString(byteBuffer, 0, datasize);
                            if (!tempSocket.Poll(5000, System.Net.Sockets.SelectMode.SelectRead))
                            {
                                break;
                            }

                        }
                        else
                        {
                            return (responses == "" ? "-1" : responses);
                        }

                    }


                }
                catch 
                {
                    return ("-1");
                }

                return (responses);

            }
            else
            {

                return ("-1");
            }




        }
        /// <summary>
        /// Uses the same send, one-second wait and accumulating read loop as printercodepage, with
        /// the "~!@" query. The reply comes back as the raw ASCII text, unparsed.
        /// </summary>
        public string printermileage()
        {

            byte[] byteBuffer = new byte[256];
            int datasize;

            string responses = "";

            string printercommand = "~!@";


            byte[] sByte = System.Text.Encoding.ASCII.GetBytes(printercommand);

            if (tempSocket.Connected)
            {

                tempSocket.Send(sByte, sByte.Length, SocketFlags.None);

                System.Threading.Thread.Sleep(1000);

                try
                {

                    while (true)
                    {

                        datasize = tempSocket.Receive(byteBuffer, byteBuffer.Length, SocketFlags.None);
                        if (datasize > 0)
                        {
                            responses += System.Text.Encoding.ASCII.GetString(byteBuffer, 0, datasize);
                            if (!tempSocket.Poll(5000, System.Net.Sockets.SelectMode.SelectRead))
                            {
                                break;
                            }

                        }
                        else
                        {
                            return (responses == "" ? "-1" : responses);
                        }

                    }


                }
                catch 
                {
                    return ("-1");
                }

                return (responses);

            }
            else
            {

                  return ("-1");
            }




        }


        /// <summary>
        /// The mileage query with a caller-chosen delay before the read loop starts.
        /// </summary>
        public string printermileage(int delay)
        {

            byte[] byteBuffer = new byte[256];
            int datasize;

            string responses = "";

            string printercommand = "~!@";


            byte[] sByte = System.Text.Encoding.ASCII.GetBytes(printercommand);

            if (tempSocket.Connected)
            {

                tempSocket.Send(sByte, sByte.Length, SocketFlags.None);

                System.Threading.Thread.Sleep(delay);

                try
                {

                    while (true)
                    {

                        datasize = tempSocket.Receive(byteBuffer, byteBuffer.Length, SocketFlags.None);
                        if (datasize > 0)
                        {
                            responses += System.Text.Encoding.ASCII.GetString(byteBuffer, 0, datasize);
                            if (!tempSocket.Poll(5000, System.Net.Sockets.SelectMode.SelectRead))
                            {
                                break;
                            }

                        }
                        else
                        {
                            return (responses == "" ? "-1" : responses);
                        }

                    }


                }
                catch 
                {
                    return ("-1");
                }

                return (responses);

            }
            else
            {

                return ("-1");
            }




        }

        /// <summary>
        /// Sends the "~!T" query and returns the printer's ASCII reply text, using the same
        /// one-second wait and 5 ms quiet check as the other text queries.
        /// </summary>
        public string printername()
        {

            byte[] byteBuffer = new byte[256];
            int datasize;

            string responses = "";

            string printercommand = "~!T";


            byte[] sByte = System.Text.Encoding.ASCII.GetBytes(printercommand);

            if (tempSocket.Connected)
            {

                tempSocket.Send(sByte, sByte.Length, SocketFlags.None);

                System.Threading.Thread.Sleep(1000);

                try
                {

                    while (true)
                    {

                        datasize = tempSocket.Receive(byteBuffer, byteBuffer.Length, SocketFlags.None);
                        if (datasize > 0)
                        {
                            responses += System.Text.Encoding.ASCII.GetString(byteBuffer, 0, datasize);
                            if (!tempSocket.Poll(5000, System.Net.Sockets.SelectMode.SelectRead))
                            {
                                break;
                            }

                        }
                        else
                        {
                            return (responses == "" ? "-1" : responses);
                        }

                    }


                }
                catch 
                {
                    return ("-1");
                }

                return (responses);

            }
            else
            {

                return ("-1");
            }




        }

        /// <summary>
        /// The "~!T" query with a caller-chosen delay before reading.
        /// </summary>
        public string printername(int delay)
        {

            byte[] byteBuffer = new byte[256];
            int datasize;

            string responses = "";

            string printercommand = "~!T";


            byte[] sByte = System.Text.Encoding.ASCII.GetBytes(printercommand);

            if (tempSocket.Connected)
            {

                tempSocket.Send(sByte, sByte.Length, SocketFlags.None);

                System.Threading.Thread.Sleep(delay);

                try
                {

                    while (true)
                    {

                        datasize = tempSocket.Receive(byteBuffer, byteBuffer.Length, SocketFlags.None);
                        if (datasize > 0)
                        {
                            responses += System.Text.Encoding.ASCII.GetString(byteBuffer, 0, datasize);
                            if (!tempSocket.Poll(5000, System.Net.Sockets.SelectMode.SelectRead))
                            {
                                break;
                            }

                        }
                        else
                        {
                            return (responses == "" ? "-1" : responses);
                        }

                    }


                }
                catch 
                {
                    return ("-1");
                }

                return (responses);

            }
            else
            {

                return ("-1");
            }
     
        }

        /// <summary>
        /// Sends the "~!F" query and returns whatever text the printer lists in reply, gathered
        /// across as many 256-byte reads as needed.
        /// </summary>
        public string printerfile()
        {

            byte[] byteBuffer = new byte[256];
            int datasize;

            string responses = "";

            string printercommand = "~!F";


            byte[] sByte = System.Text.Encoding.ASCII.GetBytes(printercommand);

            if (tempSocket.Connected)
            {

                tempSocket.Send(sByte, sByte.Length, SocketFlags.None);

                System.Threading.Thread.Sleep(1000);

                try
                {

                    while (true)
                    {

                        datasize = tempSocket.Receive(byteBuffer, byteBuffer.Length, SocketFlags.None);
                        if (datasize > 0)
                        {
                            responses += System.Text.Encoding.ASCII.GetString(byteBuffer, 0, datasize);
                            if (!tempSocket.Poll(5000, System.Net.Sockets.SelectMode.SelectRead))
                            {
                                break;
                            }

                        }
                        else
                        {
                            return (responses == "" ? "-1" : responses);
                        }

                    }


                }
                catch 
                {
                    return ("-1");
                }

                return (responses);

            }
            else
            {

                return ("-1");
            }





        }

        /// <summary>
        /// The "~!F" query with a caller-chosen delay before reading.
        /// </summary>
        public string printerfile(int delay)
        {

            byte[] byteBuffer = new byte[256];
            int datasize;

            string responses = "";

            string printercommand = "~!F";


            byte[] sByte = System.Text.Encoding.ASCII.GetBytes(printercommand);

            if (tempSocket.Connected)
            {

                tempSocket.Send(sByte, sByte.Length, SocketFlags.None);

                System.Threading.Thread.Sleep(delay);

                try
                {

                    while (true)
                    {

                        datasize = tempSocket.Receive(byteBuffer, byteBuffer.Length, SocketFlags.None);
                        if (datasize > 0)
                        {
                            responses += System.Text.Encoding.ASCII.GetString(byteBuffer, 0, datasize);
                            if (!tempSocket.Poll(5000, System.Net.Sockets.SelectMode.SelectRead))
                            {
                                break;
                            }

                        }
                        else
                        {
                            return (responses == "" ? "-1" : responses);
                        }

                    }


                }
                catch 
                {
                    return ("-1");
                }

                return (responses);

            }
            else
            {

                return ("-1");
            }





        }

        /// <summary>
        /// Follows the same request, wait and accumulate pattern as the other text queries, with
        /// the query string set on the next line.
        /// </summary>
        public string printermemory()
        {

            byte[] byteBuffer = new byte[256];
            int datasize;

            string responses = "";

            string printercommand = "~!A";


            byte[] sByte = System.Text.Encoding.ASCII.GetBytes(printercommand);

            if (tempSocket.Connected)
            {

                tempSocket.Send(sByte, sByte.Length, SocketFlags.None);

                System.Threading.Thread.Sleep(1000);

                try
                {

                    while (true)
                    {

                        datasize = tempSocket.Receive(byteBuffer, byteBuffer.Length, SocketFlags.None);
                        if (datasize > 0)
                        {
                            responses += System.Text.Encoding.ASCII.GetString(byteBuffer, 0, datasize);
                            if (!tempSocket.Poll(5000, System.Net.Sockets.SelectMode.SelectRead))
                            {
                                break;
                            }

                        }
                        else
                        {
                            return (responses == "" ? "-1" : responses);
                        }

                    }


                }
                catch 
                {
                    return ("-1");
                }

                return (responses);

            }
            else
            {

                return ("-1");
            }




        }

        /// <summary>
        /// Caller-chosen-delay form of printermemory; only the wait before reading differs.
        /// </summary>
        public string printermemory(int delay)
        {

            byte[] byteBuffer = new byte[256];
            int datasize;

            string responses = "";

            string printercommand = "~!A";


            byte[] sByte = System.Text.Encoding.ASCII.GetBytes(printercommand);

            if (tempSocket.Connected)
            {

                tempSocket.Send(sByte, sByte.Length, SocketFlags.None);

                System.Threading.Thread.Sleep(delay);

                try
                {

                    while (true)
                    {

                        datasize = tempSocket.Receive(byteBuffer, byteBuffer.Length, SocketFlags.None);
                        if (datasize > 0)
                        {
                            responses += System.Text.Encoding.ASCII.GetString(byteBuffer, 0, datasize);
                            if (!tempSocket.Poll(5000, System.Net.Sockets.SelectMode.SelectRead))
                            {
                                break;
                            }

                        }
                        else
                        {
                            return (responses == "" ? "-1" : responses);
                        }

                    }


                }
                catch 
                {
                    return ("-1");
                }

                return (responses);

            }
            else
            {

                return ("-1");
            }




        }

        /// <summary>
        /// Unlike the "~!" queries, this request is a full command line ending in CRLF. The printer
        /// executes OUT and writes the value back over the same connection, where the usual read
        /// loop collects it.
        /// </summary>
        public string printerserial()
        {

            byte[] byteBuffer = new byte[256];
            int datasize;

            string responses = "";

            string printercommand = "OUT _SERIAL$"+"\r\n";


            byte[] sByte = System.Text.Encoding.ASCII.GetBytes(printercommand);

            if (tempSocket.Connected)
            {

                tempSocket.Send(sByte, sByte.Length, SocketFlags.None);

                System.Threading.Thread.Sleep(1000);

                try
                {

                    while (true)
                    {

                        datasize = tempSocket.Receive(byteBuffer, byteBuffer.Length, SocketFlags.None);
                        if (datasize > 0)
                        {
                            responses += System.Text.Encoding.ASCII.GetString(byteBuffer, 0, datasize);
                            if (!tempSocket.Poll(5000, System.Net.Sockets.SelectMode.SelectRead))
                            {
                                break;
                            }

                        }
                        else
                        {
                            return (responses == "" ? "-1" : responses);
                        }

                    }


                }
                catch 
                {
                    return ("-1");
                }

                return (responses);

            }
            else
            {

                return ("-1");
            }




        }

        /// <summary>
        /// The serial query with a caller-chosen delay before reading.
        /// </summary>
        public string printerserial(int delay)
        {

            byte[] byteBuffer = new byte[256];
            int datasize;

            string responses = "";

            string printercommand = "OUT _SERIAL$" + "\r\n";


            byte[] sByte = System.Text.Encoding.ASCII.GetBytes(printercommand);

            if (tempSocket.Connected)
            {

                tempSocket.Send(sByte, sByte.Length, SocketFlags.None);

                System.Threading.Thread.Sleep(delay);

                try
                {

                    while (true)
                    {

                        datasize = tempSocket.Receive(byteBuffer, byteBuffer.Length, SocketFlags.None);
                        if (datasize > 0)
                        {
                            responses += System.Text.Encoding.ASCII.GetString(byteBuffer, 0, datasize);
                            if (!tempSocket.Poll(5000, System.Net.Sockets.SelectMode.SelectRead))
                            {
                                break;
                            }

                        }
                        else
                        {
                            return (responses == "" ? "-1" : responses);
                        }

                    }


                }
                catch 
                {
                    return ("-1");
                }

                return (responses);

            }
            else
            {

                return ("-1");
            }




        }


        /// <summary>
        /// Completion handler shaped for BeginReceive with the socket passed as the state object,
        /// since it casts AsyncState to Socket. The byte count returned by EndReceive is discarded,
        /// and the received data is left in whatever buffer was given to BeginReceive.
        /// </summary>
        static void ReceiveCallback(IAsyncResult result)
        {

            Socket connection = (Socket)result.AsyncState;

            connection.EndReceive(result);

            result.AsyncWaitHandle.Close();

        }


        /// <summary>
        /// Reads a file from the public Downloads folder and sends its bytes raw, with no header.
        /// This suits files that already contain printer commands. The file is opened for reading
        /// only, so a missing name throws FileNotFoundException. The file is read before the
        /// connection check, so it is opened even when disconnected.
        /// </summary>
        private string sendfile(string filename)
        {
            string downloadsPath = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath;

            var PATH = System.IO.Path.Combine(downloadsPath, filename);

            FileStream fs = File.Open(PATH, FileMode.Open, FileAccess.Read);
            BinaryReader br = new BinaryReader(fs);
            // Convert.ToInt32 throws OverflowException for a file over int.MaxValue bytes. Such a
            // file never reaches the socket.
            int dLen = Convert.ToInt32(fs.Length);
            byte[] msg = br.ReadBytes(dLen);
            br.Close();
            fs.Close();


            if (tempSocket.Connected)
            {

                tempSocket.Send(msg, msg.Length, SocketFlags.None);



            }
            else
            {
                return ("-1");
            }

            return ("1");
        }

        /// <summary>
        /// Uploads a file so the printer stores it under the same name. A header line carries the
        /// name and byte count, and the raw file bytes follow immediately. For example, a 1234-byte
        /// LOGO.PCX is sent as DOWNLOAD F,"LOGO.PCX",1234, followed directly by the 1234 bytes. The
        /// header has no CRLF, and the count tells the printer where the data ends.
        /// </summary>
        private string downloadfile(string filename)
        {

            string downloadsPath = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath;

            var PATH = System.IO.Path.Combine(downloadsPath, filename);


            FileStream fs = File.Open(PATH, FileMode.Open, FileAccess.Read);
            BinaryReader br = new BinaryReader(fs);
            int dLen = Convert.ToInt32(fs.Length);
            byte[] msg = br.ReadBytes(dLen);


            // msg.Length is used rather than fs.Length, so the announced size always matches the
            // number of bytes actually sent after it.
            string header = "DOWNLOAD F,\"" + filename + "\"," + msg.Length + ",";
            // Unlike the other commands, this header is encoded with Encoding.Default rather than
            // ASCII. A non-ASCII filename therefore reaches the printer in the platform's default
            // encoding.
            byte[] header_byte = System.Text.Encoding.Default.GetBytes(header);

            br.Close();
            fs.Close();

            if (tempSocket.Connected)
            {
                // The header and the data must go out in this order and back to back. Any other
                // command sent between them would be counted as file content.
                tempSocket.Send(header_byte, header_byte.Length, SocketFlags.None);

                tempSocket.Send(msg, msg.Length, SocketFlags.None);

            }
            else
            {
                return ("-1");
            }




            return ("1");


        }

        /// <summary>
        /// Byte-for-byte the same upload as downloadfile, with the DOWNLOAD header followed by the
        /// raw data. The name only signals the expected file type; the content is not checked.
        /// </summary>
        private string downloadpcx(string filename)
        {

            string downloadsPath = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath;

            var PATH = System.IO.Path.Combine(downloadsPath, filename);


            FileStream fs = File.Open(PATH, FileMode.Open, FileAccess.Read);
            BinaryReader br = new BinaryReader(fs);
            int dLen = Convert.ToInt32(fs.Length);
            byte[] msg = br.ReadBytes(dLen);


            string header = "DOWNLOAD F,\"" + filename + "\"," + msg.Length + ",";
            byte[] header_byte = System.Text.Encoding.Default.GetBytes(header);

            br.Close();
            fs.Close();

            if (tempSocket.Connected)
            {
                tempSocket.Send(header_byte, header_byte.Length, SocketFlags.None);

                tempSocket.Send(msg, msg.Length, SocketFlags.None);

            }
            else
            {
                return ("-1");
            }




            return ("1");


        }

        /// <summary>
        /// Same header-plus-data upload as downloadfile. Nothing here checks that the file really
        /// is a bitmap.
        /// </summary>
        private string downloadbmp(string filename)
        {

            string downloadsPath = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath;

            var PATH = System.IO.Path.Combine(downloadsPath, filename);


            FileStream fs = File.Open(PATH, FileMode.Open, FileAccess.Read);
            BinaryReader br = new BinaryReader(fs);
            int dLen = Convert.ToInt32(fs.Length);
            byte[] msg = br.ReadBytes(dLen);


            string header = "DOWNLOAD F,\"" + filename + "\"," + msg.Length + ",";
            byte[] header_byte = System.Text.Encoding.Default.GetBytes(header);

            br.Close();
            fs.Close();

            if (tempSocket.Connected)
            {
                tempSocket.Send(header_byte, header_byte.Length, SocketFlags.None);

                tempSocket.Send(msg, msg.Length, SocketFlags.None);

            }
            else
            {
                return ("-1");
            }




            return ("1");


        }

        /// <summary>
        /// Same header-plus-data upload as downloadfile, intended for font files. Font files tend
        /// to be large, so a slow link can hit the 2-second send timeout, which throws out of Send
        /// uncaught.
        /// </summary>
        private string downloadttf(string filename)
        {

            string downloadsPath = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath;

            var PATH = System.IO.Path.Combine(downloadsPath, filename);


            FileStream fs = File.Open(PATH, FileMode.Open, FileAccess.Read);
            BinaryReader br = new BinaryReader(fs);
            int dLen = Convert.ToInt32(fs.Length);
            byte[] msg = br.ReadBytes(dLen);

            string header = "DOWNLOAD F,\"" + filename + "\"," + msg.Length + ",";
            byte[] header_byte = System.Text.Encoding.Default.GetBytes(header);

            br.Close();
            fs.Close();

            if (tempSocket.Connected)
            {
                tempSocket.Send(header_byte, header_byte.Length, SocketFlags.None);

                tempSocket.Send(msg, msg.Length, SocketFlags.None);

            }
            else
            {
                return ("-1");
            }




            return ("1");


        }




    }
