/*
 * Wraps one Bluetooth RFCOMM connection to a label printer and turns method calls into printer
 * command text or fixed byte sequences. openport or openport_without_security must succeed first,
 * because they connect the socket and store its output and input streams for every later send and
 * query. Most command methods build a line ending in CRLF, encode it and write it. They return "1"
 * on success and "-1" when the streams are missing or the write throws an IOException. Query
 * methods write a request, sleep for a fixed or caller-given number of milliseconds, do one Read
 * into the shared static readBuf, and turn what arrived into a string or a byte. closeport ends
 * the session by closing the socket.
 */
using Android.Bluetooth;
using Android.Graphics;
using System;
using System.Text;

using System.IO;
using Android.OS;

namespace obrovio
{
    /// <summary>
    /// Each instance holds its own socket and streams, but readBuf is static and so shared by all
    /// instances. Every method is synchronous. The queries sleep on the calling thread before
    /// reading, so a call from a UI thread blocks it for at least that pause.
    /// </summary>
    public class bluetooth
    {

        /// <summary>
        /// The open methods set this and closeport closes it. It stays null until an open call gets
        /// as far as creating the socket, so calling closeport before that throws a
        /// NullReferenceException when it reads IsConnected.
        /// </summary>
        private BluetoothSocket btSocket = null;
        private BluetoothAdapter mBluetoothAdapter;
        private Stream OutStream = null;
        private Stream InStream = null;
        /// <summary>
        /// Input side of the connected socket, assigned only after Connect succeeds; the query
        /// methods read replies from it. Most methods check it together with mmOutStream and return
        /// -1 when either is null. closeport does not clear either stream.
        /// </summary>
        private Stream mmInStream;
        /// <summary>
        /// Output side of the connected socket; every command and query writes through it.
        /// sendcommand(String) and the private file senders use it without a null check, so calling
        /// them before a successful open throws a NullReferenceException instead of returning -1.
        /// </summary>
        private Stream mmOutStream;



        /// <summary>
        /// Only its Length, 1024, is used, as the byte count passed to each Read. That count must
        /// not exceed the length of readBuf, also 1024, or Read would throw for a range past the
        /// end of the array.
        /// </summary>
        private byte[] buffer = new byte[1024];  // buffer store for the stream 
        private String status_string = "";

        BitmapFactory.Options options = new BitmapFactory.Options();

        /// <summary>
        /// The standard Serial Port Profile UUID, so both open methods connect to the printer's
        /// serial-port RFCOMM service.
        /// </summary>
        static Java.Util.UUID MY_UUID = Java.Util.UUID.FromString("00001101-0000-1000-8000-00805F9B34FB");

        /// <summary>
        /// Public flag that the open methods set and closeport clears. It records only whether the
        /// adapter was enabled at open time. It becomes true before the socket is created and
        /// connected, and stays true if either step then fails.
        /// </summary>
        public bool IsConnected;

        /// <summary>
        /// Opens an authenticated RFCOMM connection to the device with the given Bluetooth address
        /// and returns "1" or "-1". The order is fixed: check that the adapter is enabled, create
        /// the socket, cancel discovery, then call Connect, which blocks until the link is up or
        /// fails. Only a successful Connect assigns mmOutStream and mmInStream.
        /// </summary>
        public String openport(String address)
        {
            BluetoothAdapter adapter = BluetoothAdapter.DefaultAdapter;

            // A disabled adapter fails at once with -1 and leaves any earlier socket and streams
            // as they were.
            if (adapter.IsEnabled == true)
            {
                IsConnected = true;
            }
            else
            {
                IsConnected = false;
                return "-1";
            }

            // GetRemoteDevice throws for an address that is not in valid Bluetooth address form.
            // Only IOException is caught below, so that exception reaches the caller.
            BluetoothDevice device = adapter.GetRemoteDevice(address);
            // Get the BluetoothDevice object 
            try
            {
                // The socket of an earlier open, connected or not, is closed before it is replaced.
                btSocket?.Close();
                btSocket = device.CreateRfcommSocketToServiceRecord(MY_UUID);
            }
            catch (IOException c)
            {
                return "-1";
            }

            // Discovery is cancelled before Connect because an ongoing discovery scan slows a
            // connection attempt.
            adapter.CancelDiscovery();
            try
            {
                // On failure the unconnected socket is closed, and mmOutStream and mmInStream keep
                // whatever values an earlier open gave them.
                btSocket.Connect();

                this.mmOutStream = btSocket.OutputStream;
                this.mmInStream = btSocket.InputStream;

                return "1";
            }
            catch (IOException e)
            {
                btSocket.Close();
                return "-1";
            }
        }

        /// <summary>
        /// Follows the same sequence as openport, but creates the socket with
        /// CreateInsecureRfcommSocketToServiceRecord, so the RFCOMM link is made without
        /// authentication. Return values and IsConnected handling match openport.
        /// </summary>
        public String openport_without_security(String address)
        {
            BluetoothAdapter adapter = BluetoothAdapter.DefaultAdapter;
            if (adapter.IsEnabled == true)
            {
                IsConnected = true;
            }
            else
            {
                IsConnected = false;
                return "-1";
            }

            BluetoothDevice device = adapter.GetRemoteDevice(address);
            // Get the BluetoothDevice object 
            try
            {
                btSocket?.Close();
                btSocket = device.CreateInsecureRfcommSocketToServiceRecord(MY_UUID);
            }
            catch (IOException c)
            {
                return "-1";
            }

            adapter.CancelDiscovery();
            try
            {
                btSocket.Connect();

                this.mmOutStream = btSocket.OutputStream;
                this.mmInStream = btSocket.InputStream;

                return "1";
            }
            catch (IOException e)
            {
                btSocket.Close();
                return "-1";
            }
        }

        /// <summary>
        /// Closes the socket after a fixed 1500 ms pause and returns "1". It returns "-1" when the
        /// socket was not connected or Close threw. The pause blocks the caller, so commands
        /// written just before this call get 1.5 s before the link drops.
        /// </summary>
        public String closeport()
        {
            System.Threading.Thread.Sleep(1500);
            // btSocket must be non-null here, which needs an earlier open attempt that reached
            // socket creation.
            if (btSocket.IsConnected == true)
            {
                try
                {
                    // IsConnected is cleared before Close, so it stays false even when Close
                    // throws and -1 is returned.
                    IsConnected = false;
                    btSocket.Close();
                }
                catch (IOException e)
                {
                    return "-1";
                }
                // A further 100 ms pause after a successful close, before "1" is returned.
                System.Threading.Thread.Sleep(100);
            }
            else
            {
                return "-1";
            }

            return "1";
        }
        /// <summary>
        /// Same as closeport() but pauses for the caller's number of milliseconds instead of 1500.
        /// Thread.Sleep treats -1 as an endless wait and throws for any other negative value.
        /// </summary>
        public String closeport(int delay)
        {
            System.Threading.Thread.Sleep(delay);
            if (btSocket.IsConnected == true)
            {
                try
                {
                    IsConnected = false;
                    btSocket.Close();
                }
                catch (IOException e)
                {
                    return "-1";
                }
                System.Threading.Thread.Sleep(100);
            }
            else
            {
                return "-1";
            }

            return "1";
        }
        /// <summary>
        /// Encodes the text with the platform default encoding and writes it unchanged, adding no
        /// line ending, so the caller supplies any CRLF. Unlike the other senders it does not check
        /// the streams first, so it needs a successful open.
        /// </summary>
        public String sendcommand(String message)
        {
            byte[] writeBuf = System.Text.Encoding.Default.GetBytes(message);
            try
            {
                mmOutStream.Write(writeBuf, 0, writeBuf.Length);
            }
            catch (IOException e)
            {
                return "-1";
            }
            return "1";
        }

        /// <summary>
        /// Encodes with code page 950, Big5, for Traditional Chinese text. Characters outside that
        /// code page are replaced by the encoder's fallback. GetEncoding(950) throws if the runtime
        /// has no such code page, and that exception is not caught here.
        /// </summary>
        public String sendcommandBig5(String message)
        {
            if ((mmOutStream == null) || (mmInStream == null))
            {
                return "-1";
            }
            byte[] writeBuf = System.Text.Encoding.GetEncoding(950).GetBytes(message);
            try
            {
                mmOutStream.Write(writeBuf, 0, writeBuf.Length);
            }
            catch (IOException e)
            {
                return "-1";
            }
            return "1";
        }

        /// <summary>
        /// Same flow as sendcommandBig5 but with code page 936, the GB2312 page for Simplified
        /// Chinese.
        /// </summary>
        public String sendcommandGB2312(String message)
        {
            if ((mmOutStream == null) || (mmInStream == null))
            {
                return "-1";
            }
            byte[] writeBuf = System.Text.Encoding.GetEncoding(936).GetBytes(message);
            try
            {
                mmOutStream.Write(writeBuf, 0, writeBuf.Length);
            }
            catch (IOException e)
            {
                return "-1";
            }
            return "1";
        }
        /// <summary>
        /// UTF-8 variant. Each non-ASCII character becomes two to four bytes; for example, "é" is
        /// sent as 0xC3 0xA9.
        /// </summary>
        public String sendcommandUTF8(String message)
        {
            if ((mmOutStream == null) || (mmInStream == null))
            {
                return "-1";
            }
            byte[] writeBuf = System.Text.Encoding.UTF8.GetBytes(message);
            try
            {
                mmOutStream.Write(writeBuf, 0, writeBuf.Length);
            }
            catch (IOException e)
            {
                return "-1";
            }
            return "1";
        }

        /// <summary>
        /// Writes bytes the caller has already built, for binary commands or text encoded
        /// elsewhere. A null array passes the stream check and then makes message.Length throw a
        /// NullReferenceException.
        /// </summary>
        public String sendcommand(byte[] message)
        {
            if ((mmOutStream == null) || (mmInStream == null))
            {
                return "-1";
            }
            try
            {
                mmOutStream.Write(message, 0, message.Length);
            }
            catch (IOException e)
            {
                return "-1";
            }
            return "1";
        }
        /// <summary>
        /// Builds four setup lines, each ending in CRLF, and sends them in one write. sensor
        /// chooses the media sensor line: 0 gives GAP and 1 gives BLINE. Any other value leaves
        /// that line empty but still sends its CRLF. For example, setup(70, 40, 4, 8, 0, 2, 0)
        /// sends "SIZE 70 mm, 40 mm", "SPEED 4", "DENSITY 8" and "GAP 2 mm, 0 mm".
        /// </summary>
        public String setup(int width, int height, int speed, int density, int sensor, int sensor_distance,int sensor_offset)
        {
            string tmpBuf_size = "SIZE " + width + " mm, " + height + " mm";
            string tmpBuf_speed = "SPEED " + speed;
            string tmpBuf_density = "DENSITY " + density;
            string tmpBuf_sensor = "";
            if (sensor == 0)
            {
                tmpBuf_sensor = "GAP " + sensor_distance + " mm, " + sensor_offset + " mm";
            }
            else if (sensor == 1)
            {
                tmpBuf_sensor = "BLINE " + sensor_distance + " mm, " + sensor_offset + " mm";
            }
            // The lines go in the order size, speed, density, sensor. Each value is the int's
            // ToString output with no range check, so the printer receives whatever numbers are
            // passed.
            string tmpBuf = tmpBuf_size + "\r\n" + tmpBuf_speed + "\r\n" + tmpBuf_density + "\r\n" + tmpBuf_sensor + "\r\n";
            byte[] writeBuf = System.Text.Encoding.UTF8.GetBytes(tmpBuf);
            // The text is encoded before the stream check, so a missing connection still returns
            // -1 without writing anything.
            if ((mmOutStream == null) || (mmInStream == null))
            {
                return "-1";
            }
            try
            {
                mmOutStream.Write(writeBuf, 0, writeBuf.Length);


            }
            catch (IOException e)
            {
                return "-1";
            }
            return "1";
        }

        /// <summary>
        /// Sends the fixed line CLS followed by CRLF. Like the other single-line commands, it
        /// returns as soon as the bytes are written and reads nothing back.
        /// </summary>
        public String clearbuffer()
        {
            string tmpBuf = "CLS\r\n";
            byte[] writeBuf = System.Text.Encoding.UTF8.GetBytes(tmpBuf);
            if ((mmOutStream == null) || (mmInStream == null))
            {
                return "-1";
            }
            try
            {
                mmOutStream.Write(writeBuf, 0, writeBuf.Length);
            }
            catch (IOException e)
            {
                return "-1";
            }
            return "1";
        }

        /// <summary>
        /// Builds one BARCODE line from all arguments in a fixed order, quoting only type and word.
        /// For example, barcode(100, 100, "128", 80, 1, 0, 2, 2, "12345") sends BARCODE 100,100
        /// ,"128" ,80 ,1 ,0 ,2 ,2 ,"12345" followed by CRLF.
        /// </summary>
        public String barcode(int x, int y, String type, int height, int human_readable,int rotation, int narrow, int wide, String word)
        {
            string tmpBuf_append = "BARCODE ";
            string tmpBuf_x_y = x.ToString() + "," + y.ToString();
            string tmpBuf_type = "\"" + type + "\"";
            string tmpBuf_height = height.ToString();
            string tmpBuf_human_readable = human_readable.ToString();
            string tmpBuf_rotation = rotation.ToString();
            string tmpBuf_narrow = narrow.ToString();
            string tmpBuf_wide = wide.ToString();
            string tmpBuf_word = "\"" + word + "\"";
            // After the x,y pair, which uses a bare comma, fields are joined with a space before
            // each comma. The word is inserted between the quotes exactly as given.
            string tmpBuf = tmpBuf_append + tmpBuf_x_y + " ," + tmpBuf_type + " ," + tmpBuf_height + " ," + tmpBuf_human_readable + " ," + tmpBuf_rotation +
                     " ," + tmpBuf_narrow + " ," + tmpBuf_wide + " ," + tmpBuf_word + "\r\n";
            byte[] writeBuf = System.Text.Encoding.UTF8.GetBytes(tmpBuf);

            if ((mmOutStream == null) || (mmInStream == null))
            {
                return "-1";
            }
            try
            {
                mmOutStream.Write(writeBuf, 0, writeBuf.Length);
            }
            catch (IOException e)
            {
                return "-1";
            }
            return "1";
        }

        /// <summary>
        /// Builds one TEXT line in the same way as barcode, quoting size and word. For example,
        /// printerfont(50, 60, "3", 0, 1, 1, "Hi") sends TEXT 50,60 ,"3" ,0 ,1 ,1 ,"Hi" followed by
        /// CRLF. The line is UTF-8 encoded, so a TEXT line that needs Big5 or GB2312 bytes has to
        /// be built by hand and sent through sendcommandBig5 or sendcommandGB2312.
        /// </summary>
        public String printerfont(int x, int y, String size, int rotation, int x_multiplication,int y_multiplication, String word)
        {
            string tmpBuf_append = "TEXT ";
            string tmpBuf_x_y = x.ToString() + "," + y.ToString();
            string tmpBuf_size = "\"" + size + "\"";
            string tmpBuf_rotation = rotation.ToString();
            string tmpBuf_x_multiplication = x_multiplication.ToString();
            string tmpBuf_y_multiplication = y_multiplication.ToString();
            string tmpBuf_word = "\"" + word + "\"";
            string tmpBuf = tmpBuf_append + tmpBuf_x_y  + " ," + tmpBuf_size + " ," + tmpBuf_rotation + 
                     " ," + tmpBuf_x_multiplication + " ," + tmpBuf_y_multiplication + " ," + tmpBuf_word + "\r\n";
            byte[] writeBuf = System.Text.Encoding.UTF8.GetBytes(tmpBuf);

            if ((mmOutStream == null) || (mmInStream == null))
            {
                return "-1";
            }
            try
            {
                mmOutStream.Write(writeBuf, 0, writeBuf.Length);
            }
            catch (IOException e)
            {
                return "-1";
            }
            return "1";
        }

        /// <summary>
        /// The two counts go into the line unchanged, quantity first; for example, printlabel(3, 2)
        /// sends "PRINT 3, 2" followed by CRLF.
        /// </summary>
        public String printlabel(int quantity, int copy)
        {
            string tmpBuf = "PRINT " + quantity + ", " + copy + "\r\n";
            byte[] writeBuf = System.Text.Encoding.UTF8.GetBytes(tmpBuf);

            if ((mmOutStream == null) || (mmInStream == null))
            {
                return "-1";
            }
            try
            {
                mmOutStream.Write(writeBuf, 0, writeBuf.Length);
            }
            catch (IOException e)
            {
                return "-1";
            }
            return "1";
        }
        /// <summary>
        /// Writes the fixed line FORMFEED with CRLF and returns after the write, without waiting
        /// for the printer.
        /// </summary>
        public String formfeed()
        {
            string tmpBuf = "FORMFEED\r\n";
            byte[] writeBuf = System.Text.Encoding.UTF8.GetBytes(tmpBuf);

            if ((mmOutStream == null) || (mmInStream == null))
            {
                return "-1";
            }
            try
            {
                mmOutStream.Write(writeBuf, 0, writeBuf.Length);
            }
            catch (IOException e)
            {
                return "-1";
            }
            return "1";
        }
        /// <summary>
        /// Writes the fixed line SET TEAR OFF with CRLF; nothing is read back and no state is kept
        /// here.
        /// </summary>
        public String nobackfeed()
        {
            string tmpBuf = "SET TEAR OFF\r\n";
            byte[] writeBuf = System.Text.Encoding.UTF8.GetBytes(tmpBuf);

            if ((mmOutStream == null) || (mmInStream == null))
            {
                return "-1";
            }
            try
            {
                mmOutStream.Write(writeBuf, 0, writeBuf.Length);
            }
            catch (IOException e)
            {
                return "-1";
            }
            return "1";
        }

        /// <summary>
        /// Static, so one buffer serves every instance and every query. Most queries replace it
        /// with a new zeroed 1024-byte array before reading, so any bytes that Read leaves unfilled
        /// stay zero. The printerstatus and printerstatus_byte methods read into it without
        /// replacing it.
        /// </summary>
        static byte[] readBuf = new byte[1024];
        /// <summary>
        /// Asks for the printer name by writing ~!T with no line ending, waits 1000 ms, does one
        /// Read of up to 1024 bytes and returns what arrived as text. The count returned by Read is
        /// ignored: readBuf was just zeroed, so stripping NUL characters from all 1024 decoded
        /// bytes leaves only the received part. A reply that arrives after that single Read stays
        /// in the stream and is picked up by the next query's Read.
        /// </summary>
        public String printername()
        {
            string message = "~!T";
            byte[] writeBuf = System.Text.Encoding.UTF8.GetBytes(message);
            readBuf = new byte[1024];

            if ((mmOutStream == null) || (mmInStream == null))
            {
                return "-1";
            }
            try
            {
                mmOutStream.Write(writeBuf, 0, writeBuf.Length);
            }
            catch (IOException e)
            {
                return "-1";
            }

            // The pause gives the reply time to arrive before the single Read; the overload with a
            // delay parameter lets the caller change its length.
            System.Threading.Thread.Sleep(1000);
            try
            {
                mmInStream.Read(readBuf, 0, buffer.Length);
            }
            catch (IOException e)
            {
                return "-1";
            }

            // Decoded with the platform default encoding. status() treats an empty result from
            // this query as no answer.
            return System.Text.Encoding.Default.GetString(readBuf).Replace("\0", string.Empty);
        }
        /// <summary>
        /// Same as printername() but waits the caller's number of milliseconds; status() calls it
        /// with 250.
        /// </summary>
        public String printername(int delay)
        {
            string message = "~!T";
            byte[] writeBuf = System.Text.Encoding.UTF8.GetBytes(message);
            readBuf = new byte[1024];

            if ((mmOutStream == null) || (mmInStream == null))
            {
                return "-1";
            }
            try
            {
                mmOutStream.Write(writeBuf, 0, writeBuf.Length);
            }
            catch (IOException e)
            {
                return "-1";
            }
            System.Threading.Thread.Sleep(delay);
            try
            {
                mmInStream.Read(readBuf, 0, buffer.Length);
            }
            catch (IOException e)
            {
                return "-1";
            }

            return System.Text.Encoding.Default.GetString(readBuf).Replace("\0", string.Empty);
        }

        /// <summary>
        /// Memory query that follows the same write, pause, single Read and NUL stripping as
        /// printername, with request ~!A. The reply text is returned without parsing.
        /// </summary>
        public String printermemory()
        {
            string message = "~!A";
            byte[] writeBuf = System.Text.Encoding.UTF8.GetBytes(message);
            readBuf = new byte[1024];

            if ((mmOutStream == null) || (mmInStream == null))
            {
                return "-1";
            }
            try
            {
                mmOutStream.Write(writeBuf, 0, writeBuf.Length);
            }
            catch (IOException e)
            {
                return "-1";
            }

            System.Threading.Thread.Sleep(1000);
            try
            {
                mmInStream.Read(readBuf, 0, buffer.Length);
            }
            catch (IOException e)
            {
                return "-1";
            }

            return System.Text.Encoding.Default.GetString(readBuf).Replace("\0", string.Empty);
        }
        /// <summary>
        /// Version of printermemory that waits the caller's number of milliseconds before reading.
        /// </summary>
        public String printermemory(int delay)
        {
            string message = "~!A";
            byte[] writeBuf = System.Text.Encoding.UTF8.GetBytes(message);
            readBuf = new byte[1024];

            if ((mmOutStream == null) || (mmInStream == null))
            {
                return "-1";
            }
            try
            {
                mmOutStream.Write(writeBuf, 0, writeBuf.Length);
            }
            catch (IOException e)
            {
                return "-1";
            }
            System.Threading.Thread.Sleep(delay);
            try
            {
                mmInStream.Read(readBuf, 0, buffer.Length);
            }
            catch (IOException e)
            {
                return "-1";
            }

            return System.Text.Encoding.Default.GetString(readBuf).Replace("\0", string.Empty);
        }


        /// <summary>
        /// Mileage query with request ~!@, using the same write, pause, single Read and NUL
        /// stripping as printername.
        /// </summary>
        public String printermileage()
        {
            string message = "~!@";
            byte[] writeBuf = System.Text.Encoding.UTF8.GetBytes(message);
            readBuf = new byte[1024];

            if ((mmOutStream == null) || (mmInStream == null))
            {
                return "-1";
            }
            try
            {
                mmOutStream.Write(writeBuf, 0, writeBuf.Length);
            }
            catch (IOException e)
            {
                return "-1";
            }
            System.Threading.Thread.Sleep(1000);
            try
            {
                mmInStream.Read(readBuf, 0, buffer.Length);
            }
            catch (IOException e)
            {
                return "-1";
            }

            return System.Text.Encoding.Default.GetString(readBuf).Replace("\0", string.Empty);
        }
        /// <summary>
        /// Version of printermileage that waits the caller's number of milliseconds before reading.
        /// </summary>
        public String printermileage(int delay)
        {
            string message = "~!@";
            byte[] writeBuf = System.Text.Encoding.UTF8.GetBytes(message);
            readBuf = new byte[1024];

            if ((mmOutStream == null) || (mmInStream == null))
            {
                return "-1";
            }
            try
            {
                mmOutStream.Write(writeBuf, 0, writeBuf.Length);
            }
            catch (IOException e)
            {
                return "-1";
            }
            System.Threading.Thread.Sleep(delay);
            try
            {
                mmInStream.Read(readBuf, 0, buffer.Length);
            }
            catch (IOException e)
            {
                return "-1";
            }
            return System.Text.Encoding.Default.GetString(readBuf).Replace("\0", string.Empty);
        }

        /// <summary>
        /// Code page query with request ~!I, using the same flow as printername; the reply is
        /// returned as raw text.
        /// </summary>
        public String printercodepage()
        {
            string message = "~!I";
            byte[] writeBuf = System.Text.Encoding.UTF8.GetBytes(message);
            readBuf = new byte[1024];

            if ((mmOutStream == null) || (mmInStream == null))
            {
                return "-1";
            }
            try
            {
                mmOutStream.Write(writeBuf, 0, writeBuf.Length);
            }
            catch (IOException e)
            {
                return "-1";
            }
            System.Threading.Thread.Sleep(1000);
            try
            {
                mmInStream.Read(readBuf, 0, buffer.Length);
            }
            catch (IOException e)
            {
                return "-1";
            }
            return System.Text.Encoding.Default.GetString(readBuf).Replace("\0", string.Empty);
        }
        /// <summary>
        /// Version of printercodepage that waits the caller's number of milliseconds before
        /// reading.
        /// </summary>
        public String printercodepage(int delay)
        {
            string message = "~!I";
            byte[] writeBuf = System.Text.Encoding.UTF8.GetBytes(message);
            readBuf = new byte[1024];


            if ((mmOutStream == null) || (mmInStream == null))
            {

                return "-1";
            }
            try
            {
                mmOutStream.Write(writeBuf, 0, writeBuf.Length);
            }
            catch (IOException e)
            {

                return "-1";
            }
            System.Threading.Thread.Sleep(delay);
            try
            {
                mmInStream.Read(readBuf, 0, buffer.Length);
            }
            catch (IOException e)
            {
                return "-1";
            }
            return System.Text.Encoding.Default.GetString(readBuf).Replace("\0", string.Empty);
        }

        /// <summary>
        /// File list query with request ~!F. Only what the single Read returns, at most 1024 bytes,
        /// is kept, so a longer list comes back cut short.
        /// </summary>
        public String printerfile()
        {
            string message = "~!F";
            byte[] writeBuf = System.Text.Encoding.UTF8.GetBytes(message);

            readBuf = new byte[1024];

            if ((mmOutStream == null) || (mmInStream == null))
            {
                return "-1";
            }
            try
            {
                mmOutStream.Write(writeBuf, 0, writeBuf.Length);
            }
            catch (IOException e)
            {
                return "-1";
            }

            System.Threading.Thread.Sleep(1000);
            try
            {
                mmInStream.Read(readBuf, 0, buffer.Length);
            }
            catch (IOException e)
            {
                return "-1";
            }

            return System.Text.Encoding.Default.GetString(readBuf).Replace("\0", string.Empty);
        }


        /// <summary>
        /// Version of printerfile that waits the caller's number of milliseconds before reading.
        /// </summary>
        public String printerfile(int delay)
        {
            string message = "~!F";
            byte[] writeBuf = System.Text.Encoding.UTF8.GetBytes(message);
            readBuf = new byte[1024];

            if ((mmOutStream == null) || (mmInStream == null))
            {
                return "-1";
            }
            try
            {
                mmOutStream.Write(writeBuf, 0, writeBuf.Length);
            }
            catch (IOException e)
            {

                return "-1";
            }
            System.Threading.Thread.Sleep(delay);
            try
            {
                mmInStream.Read(readBuf, 0, buffer.Length);
            }
            catch (IOException e)
            {
                return "-1";
            }

            return System.Text.Encoding.Default.GetString(readBuf).Replace("\0", string.Empty);
        }

        /// <summary>
        /// Serial number query. Unlike the ~! requests, it sends a complete command line, OUT
        /// _SERIAL$ with CRLF, encoded as ASCII. It then uses the same 1000 ms pause, single Read
        /// and NUL stripping.
        /// </summary>
        public String printerserial()
        {
            String message = "OUT _SERIAL$\r\n";
            byte[] writeBuf = System.Text.Encoding.ASCII.GetBytes(message);
            readBuf = new byte[1024];

            if ((mmOutStream == null) || (mmInStream == null))
            {
                return "-1";
            }
            try
            {
                mmOutStream.Write(writeBuf, 0, writeBuf.Length);
            }
            catch (IOException e)
            {

                return "-1";
            }

            System.Threading.Thread.Sleep(1000);
            try
            {
                mmInStream.Read(readBuf, 0, buffer.Length);
            }
            catch (IOException e)
            {
                return "-1";
            }


            return System.Text.Encoding.Default.GetString(readBuf).Replace("\0", string.Empty);
        }

        /// <summary>
        /// Version of printerserial that waits the caller's number of milliseconds before reading.
        /// </summary>
        public String printerserial(int delay)
        {

            String message = "OUT _SERIAL$\r\n";
            byte[] writeBuf = System.Text.Encoding.ASCII.GetBytes(message);
            readBuf = new byte[1024];

            if ((mmOutStream == null) || (mmInStream == null))
            {
                return "-1";
            }
            try
            {
                mmOutStream.Write(writeBuf, 0, writeBuf.Length);
            }
            catch (IOException e)
            {

                return "-1";
            }
            System.Threading.Thread.Sleep(delay);
            try
            {
                mmInStream.Read(readBuf, 0, buffer.Length);
            }
            catch (IOException e)
            {
                return "-1";
            }


            return System.Text.Encoding.Default.GetString(readBuf).Replace("\0", string.Empty);
        }

        /// <summary>
        /// Writes a fixed three-byte sequence and returns "1" once it is written; no reply is read.
        /// </summary>
        public String restart()
        {

            byte[] writeBuf = { 0x1B, 0x21, 0x52 };

            if ((mmOutStream == null) || (mmInStream == null))
            {
                return "-1";
            }
            try
            {
                mmOutStream.Write(writeBuf, 0, writeBuf.Length);
            }
            catch (IOException e)
            {
                return "-1";
            }
            return "1";
        }

        /// <summary>
        /// Writes a three-byte status request, waits 1000 ms, reads once and returns the first byte
        /// as a decimal string. For example, a reply byte 0x0A returns "10" and 0x80 returns "128".
        /// queryprinter, by contrast, turns 0x0A into "A".
        /// </summary>
        public String printerstatus()
        {

            byte[] writeBuf = { 0x1B, 0x21, 0x3F };

            if ((mmOutStream == null) || (mmInStream == null))
            {
                return "-1";
            }
            try
            {
                mmOutStream.Write(writeBuf, 0, writeBuf.Length);
            }
            catch (IOException e)
            {
                return "-1";
            }

            System.Threading.Thread.Sleep(1000);
            try
            {
                // readBuf is not replaced first, so readBuf[0] holds this reply's first byte only
                // when Read delivers at least one byte.
                mmInStream.Read(readBuf, 0, buffer.Length);
            }
            catch (IOException e)
            {
                return "-1";
            }


            return Convert.ToString(readBuf[0]);
        }

        /// <summary>
        /// Same as printerstatus() but with the caller's pause in milliseconds. timeout is a wait
        /// before reading, not a limit on how long Read may block.
        /// </summary>
        public String printerstatus(int timeout)
        {

            byte[] writeBuf = { 0x1B, 0x21, 0x3F };


            if ((mmOutStream == null) || (mmInStream == null))
            {
                return "-1";
            }
            try
            {
                mmOutStream.Write(writeBuf, 0, writeBuf.Length);
            }
            catch (IOException e)
            {

                return "-1";
            }
            System.Threading.Thread.Sleep(timeout);
            try
            {
                mmInStream.Read(readBuf, 0, buffer.Length);
            }
            catch (IOException e)
            {
                return "-1";
            }


            return Convert.ToString(readBuf[0]);
        }

        /// <summary>
        /// Sends the same request and waits as long as printerstatus, but returns the raw first
        /// byte. It returns 0xff when the streams are missing or when the write or read throws an
        /// IOException.
        /// </summary>
        public byte printerstatus_byte()
        {

            byte[] writeBuf = { 0x1B, 0x21, 0x3F };

            if ((mmOutStream == null) || (mmInStream == null))
            {
                return 0xff;
            }
            try
            {
                mmOutStream.Write(writeBuf, 0, writeBuf.Length);
            }
            catch (IOException e)
            {
                return 0xff;
            }

            System.Threading.Thread.Sleep(1000);
            try
            {
                mmInStream.Read(readBuf, 0, buffer.Length);
            }
            catch (IOException e)
            {

                return 0xff;
            }


            return readBuf[0];
        }

        /// <summary>
        /// Version of printerstatus_byte that waits the caller's number of milliseconds before
        /// reading; failures still return 0xff.
        /// </summary>
        public byte printerstatus_byte(int timeout)
        {

            byte[] writeBuf = { 0x1B, 0x21, 0x3F };


            if ((mmOutStream == null) || (mmInStream == null))
            {
                return 0xff;
            }
            try
            {
                mmOutStream.Write(writeBuf, 0, writeBuf.Length);
            }
            catch (IOException e)
            {

                return 0xff;
            }
            System.Threading.Thread.Sleep(timeout);
            try
            {
                mmInStream.Read(readBuf, 0, buffer.Length);
            }
            catch (IOException e)
            {

                return 0xff;
            }

            return readBuf[0];
        }

        /// <summary>
        /// Sends the same request as printerstatus, then maps the first reply byte to a short code
        /// string. Listed bytes map to hex digits: 0x0A gives "A", 0x10 gives "10", and 0x0E gives
        /// "20". Any unlisted byte, such as 0x06 or 0x7F, leaves the result as the empty string.
        /// </summary>
        private String queryprinter()
        {

            byte[] writeBuf = { 0x1B, 0x21, 0x3F };
            String result = "";
            readBuf = new byte[1024];

            if ((mmOutStream == null) || (mmInStream == null))
            {
                return "-1";
            }
            try
            {
                mmOutStream.Write(writeBuf, 0, writeBuf.Length);
            }
            catch (IOException e)
            {
                return "-1";
            }

            System.Threading.Thread.Sleep(1000);
            try
            {
                mmInStream.Read(readBuf, 0, buffer.Length);
            }
            catch (IOException e)
            {
                return "-1";
            }

            // Only readBuf[0] is compared; the rest of the reply is ignored.
            if (readBuf[0] == 0x00)
                result = "0";
            else if (readBuf[0] == 0x01)
                result = "1";
            else if (readBuf[0] == 0x02)
                result = "2";
            else if (readBuf[0] == 0x03)
                result = "3";
            else if (readBuf[0] == 0x04)
                result = "4";
            else if (readBuf[0] == 0x05)
                result = "5";
            else if (readBuf[0] == 0x08)
                result = "8";
            else if (readBuf[0] == 0x09)
                result = "9";
            else if (readBuf[0] == 0x0A)
                result = "A";
            else if (readBuf[0] == 0x0B)
                result = "B";
            else if (readBuf[0] == 0x0C)
                result = "C";
            else if (readBuf[0] == 0x0D)
                result = "D";
            else if (readBuf[0] == 0x10)
                result = "10";
            else if (readBuf[0] == 0x0E)
                result = "20";
            else if (readBuf[0] == 0x80)
                result = "80";


            return result;
        }

        /// <summary>
        /// Version of queryprinter that waits the caller's number of milliseconds before reading;
        /// the mapping is the same.
        /// </summary>
        private String queryprinter(int delay)
        {

            String result = "";

            byte[] writeBuf = { 0x1B, 0x21, 0x3F };

            readBuf = new byte[1024];

            if ((mmOutStream == null) || (mmInStream == null))
            {
                return "-1";
            }
            try
            {
                mmOutStream.Write(writeBuf, 0, writeBuf.Length);
            }
            catch (IOException e)
            {

                return "-1";
            }

            System.Threading.Thread.Sleep(delay);
            try
            {
                mmInStream.Read(readBuf, 0, buffer.Length);
            }
            catch (IOException e)
            {
                return "-1";
            }

            if (readBuf[0] == 0x00)
                result = "0";
            else if (readBuf[0] == 0x01)
                result = "1";
            else if (readBuf[0] == 0x02)
                result = "2";
            else if (readBuf[0] == 0x03)
                result = "3";
            else if (readBuf[0] == 0x04)
                result = "4";
            else if (readBuf[0] == 0x05)
                result = "5";
            else if (readBuf[0] == 0x08)
                result = "8";
            else if (readBuf[0] == 0x09)
                result = "9";
            else if (readBuf[0] == 0x0A)
                result = "A";
            else if (readBuf[0] == 0x0B)
                result = "B";
            else if (readBuf[0] == 0x0C)
                result = "C";
            else if (readBuf[0] == 0x0D)
                result = "D";
            else if (readBuf[0] == 0x10)
                result = "10";
            else if (readBuf[0] == 0x0E)
                result = "20";
            else if (readBuf[0] == 0x80)
                result = "80";


            return result;
        }

        /// <summary>
        /// Returns a readable status word. It first calls printername(250) to check that the
        /// printer answers at all, then writes a second three-byte request, waits 300 ms and reads
        /// once. A reply is recognised only as a six-byte frame with 0x02 at index 0 and 0x03 at
        /// index 5. The four bytes between choose the word: for example, 02 40 40 40 40 03 gives
        /// "Ready" and 02 45 40 40 42 03 gives "Paper Jam".
        /// </summary>
        public String status()
        {
            if ((mmOutStream == null) || (mmInStream == null))
            {
                return "-1";
            }

            byte[] writeBuf = { 0x1B, 0x21, 0x53 };
            readBuf = new byte[1024];
            // The name query finishes its own write, pause and read, and replaces readBuf again,
            // before the status request goes out. Its reply is therefore consumed before the
            // status reply is read.
            string name = printername(250);

            // An empty name means nothing useful came back, so the printer is treated as
            // unreachable and -1 is returned.
            if (name == "")
            {
                return "-1";
            }

            try
            {
                mmOutStream.Write(writeBuf, 0, writeBuf.Length);//get status
            }
            catch (IOException e)
            {
                return "-1";
            }
            System.Threading.Thread.Sleep(300);
            try
            {
                mmInStream.Read(readBuf, 0, buffer.Length);
            }
            catch (IOException e)
            {

                return "-1";
            }
            // If byte 0 is not 0x02 or byte 5 is not 0x03, no pattern is tried and status_string
            // is returned unchanged.
            if ((readBuf[0] == 0x02) && (readBuf[5] == 0x03))
            {

                // The frame at index 0 is tried first. Later start positions, up to 7, are tried
                // only when that frame matches no pattern. i + 5 reaches index 12 at most, inside
                // the 1024-byte buffer.
                for (int i = 0; i <= 7; i++)
                {

                    // Patterns are tested in order and the first match wins. Each match stores its
                    // word in status_string and replaces readBuf with a zeroed array before
                    // leaving the loop.
                    if ((readBuf[i] == 0x02) && (readBuf[(i + 1)] == 0x40) && (readBuf[(i + 2)] == 0x40) && (readBuf[(i + 3)] == 0x40) && (readBuf[(i + 4)] == 0x40) && (readBuf[(i + 5)] == 0x03))
                    {

                        status_string = "Ready";
                        readBuf = new byte[1024];
                        break;
                    }
                    else if ((readBuf[i] == 0x02) && (readBuf[(i + 1)] == 0x45) && (readBuf[(i + 2)] == 0x40) && (readBuf[(i + 3)] == 0x40) && (readBuf[(i + 4)] == 0x60) && (readBuf[(i + 5)] == 0x03))
                    {

                        // Head Open is reported for two different second bytes, 0x45 here and 0x40
                        // in the next branch, whenever byte 4 is 0x60.
                        status_string = "Head Open";
                        readBuf = new byte[1024];
                        break;
                    }
                    else if ((readBuf[i] == 0x02) && (readBuf[(i + 1)] == 0x40) && (readBuf[(i + 2)] == 0x40) && (readBuf[(i + 3)] == 0x40) && (readBuf[(i + 4)] == 0x60) && (readBuf[(i + 5)] == 0x03))
                    {

                        status_string = "Head Open";
                        readBuf = new byte[1024];
                        break;
                    }
                    else if ((readBuf[i] == 0x02) && (readBuf[(i + 1)] == 0x45) && (readBuf[(i + 2)] == 0x40) && (readBuf[(i + 3)] == 0x40) && (readBuf[(i + 4)] == 0x48) && (readBuf[(i + 5)] == 0x03))
                    {

                        status_string = "Ribbon Jam";
                        readBuf = new byte[1024];
                        break;
                    }
                    else if ((readBuf[i] == 0x02) && (readBuf[(i + 1)] == 0x45) && (readBuf[(i + 2)] == 0x40) && (readBuf[(i + 3)] == 0x40) && (readBuf[(i + 4)] == 0x44) && (readBuf[(i + 5)] == 0x03))
                    {

                        status_string = "Ribbon Empty";
                        readBuf = new byte[1024];
                        break;
                    }
                    else if ((readBuf[i] == 0x02) && (readBuf[(i + 1)] == 0x45) && (readBuf[(i + 2)] == 0x40) && (readBuf[(i + 3)] == 0x40) && (readBuf[(i + 4)] == 0x41) && (readBuf[(i + 5)] == 0x03))
                    {

                        status_string = "No Paper";
                        readBuf = new byte[1024];
                        break;
                    }
                    else if ((readBuf[i] == 0x02) && (readBuf[(i + 1)] == 0x45) && (readBuf[(i + 2)] == 0x40) && (readBuf[(i + 3)] == 0x40) && (readBuf[(i + 4)] == 0x42) && (readBuf[(i + 5)] == 0x03))
                    {

                        status_string = "Paper Jam";
                        readBuf = new byte[1024];
                        break;
                    }
                    else if ((readBuf[i] == 0x02) && (readBuf[(i + 1)] == 0x45) && (readBuf[(i + 2)] == 0x40) && (readBuf[(i + 3)] == 0x40) && (readBuf[(i + 4)] == 0x41) && (readBuf[(i + 5)] == 0x03))
                    {

                        status_string = "Paper Empty";
                        readBuf = new byte[1024];
                        break;
                    }
                    else if ((readBuf[i] == 0x02) && (readBuf[(i + 1)] == 0x43) && (readBuf[(i + 2)] == 0x40) && (readBuf[(i + 3)] == 0x40) && (readBuf[(i + 4)] == 0x40) && (readBuf[(i + 5)] == 0x03))
                    {

                        status_string = "Cutting";
                        readBuf = new byte[1024];
                        break;
                    }
                    else if ((readBuf[i] == 0x02) && (readBuf[(i + 1)] == 0x4B) && (readBuf[(i + 2)] == 0x40) && (readBuf[(i + 3)] == 0x40) && (readBuf[(i + 4)] == 0x40) && (readBuf[(i + 5)] == 0x03))
                    {

                        status_string = "Waiting to Press Print Key";
                        readBuf = new byte[1024];
                        break;
                    }
                    else if ((readBuf[i] == 0x02) && (readBuf[(i + 1)] == 0x4C) && (readBuf[(i + 2)] == 0x40) && (readBuf[(i + 3)] == 0x40) && (readBuf[(i + 4)] == 0x40) && (readBuf[(i + 5)] == 0x03))
                    {

                        status_string = "Waiting to Take Label";
                        readBuf = new byte[1024];
                        break;
                    }
                    else if ((readBuf[i] == 0x02) && (readBuf[(i + 1)] == 0x50) && (readBuf[(i + 2)] == 0x40) && (readBuf[(i + 3)] == 0x40) && (readBuf[(i + 4)] == 0x40) && (readBuf[(i + 5)] == 0x03))
                    {

                        status_string = "Printing Batch";
                        readBuf = new byte[1024];
                        break;
                    }
                    else if ((readBuf[i] == 0x02) && (readBuf[(i + 1)] == 0x60) && (readBuf[(i + 2)] == 0x40) && (readBuf[(i + 3)] == 0x40) && (readBuf[(i + 4)] == 0x40) && (readBuf[(i + 5)] == 0x03))
                    {

                        status_string = "Pause";
                        readBuf = new byte[1024];
                        break;
                    }
                    else if ((readBuf[i] == 0x02) && (readBuf[(i + 1)] == 0x45) && (readBuf[(i + 2)] == 0x40) && (readBuf[(i + 3)] == 0x40) && (readBuf[(i + 4)] == 0x40) && (readBuf[(i + 5)] == 0x03))
                    {

                        status_string = "Pause";
                        readBuf = new byte[1024];
                        break;
                    }
                }
            }

            // status_string is a field. When nothing matches, the caller gets the word from the
            // last call that matched, or the empty string before any match.
            return status_string;
        }

        /// <summary>
        /// Same as status() but with the caller's pause before the status read. The name check
        /// before it still uses a fixed 250 ms.
        /// </summary>
        public String status(int delay)
        {
            if ((mmOutStream == null) || (mmInStream == null))
            {
                return "-1";
            }
            byte[] writeBuf = { 0x1B, 0x21, 0x53 };
            readBuf = new byte[1024];
            String name = printername(250);
            if (name == "")
            {
                return "-1";
            }

            try
            {
                mmOutStream.Write(writeBuf, 0, writeBuf.Length);//get status
            }
            catch (IOException e)
            {
                return "-1";
            }
            System.Threading.Thread.Sleep(delay);
            try
            {
                mmInStream.Read(readBuf, 0, buffer.Length);
            }
            catch (IOException e)
            {
                return "-1";
            }

            if ((readBuf[0] == 0x02) && (readBuf[5] == 0x03))
            {

                for (int i = 0; i <= 7; i++)
                {

                    if ((readBuf[i] == 0x02) && (readBuf[(i + 1)] == 0x40) && (readBuf[(i + 2)] == 0x40) && (readBuf[(i + 3)] == 0x40) && (readBuf[(i + 4)] == 0x40) && (readBuf[(i + 5)] == 0x03))
                    {

                        status_string = "Ready";
                        readBuf = new byte[1024];
                        break;
                    }
                    else if ((readBuf[i] == 0x02) && (readBuf[(i + 1)] == 0x45) && (readBuf[(i + 2)] == 0x40) && (readBuf[(i + 3)] == 0x40) && (readBuf[(i + 4)] == 0x60) && (readBuf[(i + 5)] == 0x03))
                    {

                        status_string = "Head Open";
                        readBuf = new byte[1024];
                        break;
                    }
                    else if ((readBuf[i] == 0x02) && (readBuf[(i + 1)] == 0x40) && (readBuf[(i + 2)] == 0x40) && (readBuf[(i + 3)] == 0x40) && (readBuf[(i + 4)] == 0x60) && (readBuf[(i + 5)] == 0x03))
                    {

                        status_string = "Head Open";
                        readBuf = new byte[1024];
                        break;
                    }
                    else if ((readBuf[i] == 0x02) && (readBuf[(i + 1)] == 0x45) && (readBuf[(i + 2)] == 0x40) && (readBuf[(i + 3)] == 0x40) && (readBuf[(i + 4)] == 0x48) && (readBuf[(i + 5)] == 0x03))
                    {

                        status_string = "Ribbon Jam";
                        readBuf = new byte[1024];
                        break;
                    }
                    else if ((readBuf[i] == 0x02) && (readBuf[(i + 1)] == 0x45) && (readBuf[(i + 2)] == 0x40) && (readBuf[(i + 3)] == 0x40) && (readBuf[(i + 4)] == 0x44) && (readBuf[(i + 5)] == 0x03))
                    {

                        status_string = "Ribbon Empty";
                        readBuf = new byte[1024];
                        break;
                    }
                    else if ((readBuf[i] == 0x02) && (readBuf[(i + 1)] == 0x45) && (readBuf[(i + 2)] == 0x40) && (readBuf[(i + 3)] == 0x40) && (readBuf[(i + 4)] == 0x41) && (readBuf[(i + 5)] == 0x03))
                    {

                        status_string = "No Paper";
                        readBuf = new byte[1024];
                        break;
                    }
                    else if ((readBuf[i] == 0x02) && (readBuf[(i + 1)] == 0x45) && (readBuf[(i + 2)] == 0x40) && (readBuf[(i + 3)] == 0x40) && (readBuf[(i + 4)] == 0x42) && (readBuf[(i + 5)] == 0x03))
                    {

                        status_string = "Paper Jam";
                        readBuf = new byte[1024];
                        break;
                    }
                    else if ((readBuf[i] == 0x02) && (readBuf[(i + 1)] == 0x45) && (readBuf[(i + 2)] == 0x40) && (readBuf[(i + 3)] == 0x40) && (readBuf[(i + 4)] == 0x41) && (readBuf[(i + 5)] == 0x03))
                    {

                        status_string = "Paper Empty";
                        readBuf = new byte[1024];
                        break;
                    }
                    else if ((readBuf[i] == 0x02) && (readBuf[(i + 1)] == 0x43) && (readBuf[(i + 2)] == 0x40) && (readBuf[(i + 3)] == 0x40) && (readBuf[(i + 4)] == 0x40) && (readBuf[(i + 5)] == 0x03))
                    {

                        status_string = "Cutting";
                        readBuf = new byte[1024];
                        break;
                    }
                    else if ((readBuf[i] == 0x02) && (readBuf[(i + 1)] == 0x4B) && (readBuf[(i + 2)] == 0x40) && (readBuf[(i + 3)] == 0x40) && (readBuf[(i + 4)] == 0x40) && (readBuf[(i + 5)] == 0x03))
                    {

                        status_string = "Waiting to Press Print Key";
                        readBuf = new byte[1024];
                        break;
                    }
                    else if ((readBuf[i] == 0x02) && (readBuf[(i + 1)] == 0x4C) && (readBuf[(i + 2)] == 0x40) && (readBuf[(i + 3)] == 0x40) && (readBuf[(i + 4)] == 0x40) && (readBuf[(i + 5)] == 0x03))
                    {

                        status_string = "Waiting to Take Label";
                        readBuf = new byte[1024];
                        break;
                    }
                    else if ((readBuf[i] == 0x02) && (readBuf[(i + 1)] == 0x50) && (readBuf[(i + 2)] == 0x40) && (readBuf[(i + 3)] == 0x40) && (readBuf[(i + 4)] == 0x40) && (readBuf[(i + 5)] == 0x03))
                    {

                        status_string = "Printing Batch";
                        readBuf = new byte[1024];
                        break;
                    }
                    else if ((readBuf[i] == 0x02) && (readBuf[(i + 1)] == 0x60) && (readBuf[(i + 2)] == 0x40) && (readBuf[(i + 3)] == 0x40) && (readBuf[(i + 4)] == 0x40) && (readBuf[(i + 5)] == 0x03))
                    {

                        status_string = "Pause";
                        readBuf = new byte[1024];
                        break;
                    }
                    else if ((readBuf[i] == 0x02) && (readBuf[(i + 1)] == 0x45) && (readBuf[(i + 2)] == 0x40) && (readBuf[(i + 3)] == 0x40) && (readBuf[(i + 4)] == 0x40) && (readBuf[(i + 5)] == 0x03))
                    {

                        status_string = "Pause";
                        readBuf = new byte[1024];
                        break;
                    }
                }
            }

            return status_string;

        }


        /// <summary>
        /// Reads a whole file from the public Downloads directory and writes its bytes unchanged to
        /// the printer. The file is opened for reading only, so a missing name throws
        /// FileNotFoundException. The length must fit in an int, or Convert.ToInt32 throws
        /// an OverflowException. Only an IOException from the Bluetooth write is caught; errors
        /// from opening the file reach the caller.
        /// </summary>
        private String sendfile(String filename)
        {
            FileStream fs = System.IO.File.Open(Path.Combine(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath, filename), System.IO.FileMode.Open, FileAccess.Read);

            BinaryReader br = new BinaryReader(fs);

            int len = Convert.ToInt32(fs.Length);
            byte[] data = br.ReadBytes(len);
            // The reader and file are closed before the write, so the file is not held open while
            // the bytes go out over Bluetooth.
            br.Close();
            fs.Close();

            try
            {
                mmOutStream.Write(data, 0, data.Length);
            }
            catch (IOException e)
            {
                return "-1";
            }
            return "1";
        }


        /// <summary>
        /// Like sendfile, but first sends a DOWNLOAD header carrying the file name and byte count.
        /// For example, a 1234-byte file named logo.bmp is sent as DOWNLOAD F,"logo.bmp",1234, and
        /// is followed straight away by the 1234 raw bytes, with no line ending between them.
        /// </summary>
        private String downloadfile(String filename)
        {
            FileStream fs = System.IO.File.Open(Path.Combine(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath, filename), System.IO.FileMode.Open, FileAccess.Read);

            BinaryReader br = new BinaryReader(fs);

            int len = Convert.ToInt32(fs.Length);
            byte[] data = br.ReadBytes(len);

            // The count in the header is data.Length, the number of bytes actually read, so it
            // always equals the size of the data written after it.
            String head = "DOWNLOAD F,\"" + filename + "\"," + data.Length + ",";
            byte[] headBuf = System.Text.Encoding.Default.GetBytes(head);

            br.Close();
            fs.Close();

            try
            {
                // The header and data go out as two writes in this order. If the second write
                // throws, -1 is returned after the header has already been sent.
                mmOutStream.Write(headBuf, 0, headBuf.Length);
                mmOutStream.Write(data, 0, data.Length);
            }
            catch (IOException e)
            {
                return "-1";
            }
            return "1";
        }

        /// <summary>
        /// Same as downloadfile, with the file name, extension included, placed unchanged in the
        /// header.
        /// </summary>
        private String downloadpcx(String filename)
        {
            FileStream fs = System.IO.File.Open(Path.Combine(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath, filename), System.IO.FileMode.Open, FileAccess.Read);

            BinaryReader br = new BinaryReader(fs);

            int len = Convert.ToInt32(fs.Length);
            byte[] data = br.ReadBytes(len);

            String head = "DOWNLOAD F,\"" + filename + "\"," + data.Length + ",";
            byte[] headBuf = System.Text.Encoding.Default.GetBytes(head);

            br.Close();
            fs.Close();

            try
            {
                mmOutStream.Write(headBuf, 0, headBuf.Length);
                mmOutStream.Write(data, 0, data.Length);
            }
            catch (IOException e)
            {
                return "-1";
            }
            return "1";
        }

        /// <summary>
        /// Same as downloadfile; the bitmap file's bytes are sent as stored, with no decoding or
        /// conversion here.
        /// </summary>
        private String downloadbmp(String filename)
        {
            FileStream fs = System.IO.File.Open(Path.Combine(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath, filename), System.IO.FileMode.Open, FileAccess.Read);

            BinaryReader br = new BinaryReader(fs);

            int len = Convert.ToInt32(fs.Length);
            byte[] data = br.ReadBytes(len);

            String head = "DOWNLOAD F,\"" + filename + "\"," + data.Length + ",";
            byte[] headBuf = System.Text.Encoding.Default.GetBytes(head);

            br.Close();
            fs.Close();

            try
            {
                mmOutStream.Write(headBuf, 0, headBuf.Length);
                mmOutStream.Write(data, 0, data.Length);
            }
            catch (IOException e)
            {
                return "-1";
            }
            return "1";
        }


        /// <summary>
        /// Same as downloadfile for a font file. The whole file is held in memory as one byte array
        /// before it is sent.
        /// </summary>
        private String downloadttf(String filename)
        {
            FileStream fs = System.IO.File.Open(Path.Combine(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath, filename), System.IO.FileMode.Open, FileAccess.Read);

            BinaryReader br = new BinaryReader(fs);

            int len = Convert.ToInt32(fs.Length);
            byte[] data = br.ReadBytes(len);

            String head = "DOWNLOAD F,\"" + filename + "\"," + data.Length + ",";
            byte[] headBuf = System.Text.Encoding.Default.GetBytes(head);

            br.Close();
            fs.Close();

            try
            {
                mmOutStream.Write(headBuf, 0, headBuf.Length);
                mmOutStream.Write(data, 0, data.Length);
            }
            catch (IOException e)
            {
                return "-1";
            }
            return "1";
        }

        private void sendpicture(int x_coordinates, int y_coordinates, String path)
        {
            sendcommand("\r\n");
        }

    }
}
