/*
 * Drives a USB label printer. It writes command text or raw bytes to a bulk endpoint and, for
 * queries, reads the reply back on a second endpoint. openport must run first: it claims interface
 * 0 and stores the connection and endpoints in static fields, so every instance shares one open
 * printer until closeport clears them. Each write runs on a new thread followed by a fixed pause.
 * Each query starts a reader thread, sleeps, then returns whatever the reader has left in the
 * shared static result fields by then. Label builders end each command line with CR LF and return
 * "1" when the send starts or "-1" when no connection is open.
 */
using Android.App;
using Android.Content;
using Android.Hardware.Usb;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Nio;
using Java.Nio.Charset;
using Java.Text;
using System;
using System.Text;
using System.Threading;

namespace obrovio
{
    /// <summary>
    /// Connection, endpoints, reply buffer and last results are static, so all instances share
    /// them. TIMEOUT and the strIN builder belong to each instance.
    /// </summary>
    public class SolvofenPrinter
    {

        #region variables



        private static string ACTION_USB_PERMISSION = "com.mimerix.android";
        /// <summary>
        /// closeport sets these to null. openport takes a manager and a device as parameters with
        /// the same names, which hide these fields, so openport leaves them unassigned.
        /// </summary>
        private static UsbManager mUsbManager;
        private static UsbDevice mUsbDevice;

        /// <summary>
        /// Null until openport succeeds and again after closeport. The label builders and queries
        /// test it before sending, but the public sendcommand overloads and their thread bodies use
        /// it without a check.
        /// </summary>
        private static UsbDeviceConnection mUsbConnection;
        private static UsbInterface mUsbIntf = null;
        /// <summary>
        /// Endpoint 0 of interface 0. Every write goes through this endpoint, not through
        /// usbEndpointOut.
        /// </summary>
        private static UsbEndpoint mUsbendpoint;
        /// <summary>
        /// Read endpoint for every query reply, chosen by the endpoint loop in openport.
        /// </summary>
        private static UsbEndpoint usbEndpointIn;
        private static UsbEndpoint usbEndpointOut;
        private static PendingIntent mPermissionIntent;
        /// <summary>
        /// Standard USB class codes, for example printer class 7 and mass storage 8.
        /// </summary>
        public const int UsbClassAppSpec = 254;
        public const int UsbClassAudio = 1;
        public const int UsbClassCdcData = 10;
        public const int UsbClassComm = 2;
        public const int UsbClassContentSec = 13;
        public const int UsbClassCscid = 11;
        public const int UsbClassHid = 3;
        public const int UsbClassHub = 9;
        public const int UsbClassMassStorage = 8;
        public const int UsbClassMisc = 239;
        public const int UsbClassPerInterface = 0;
        public const int UsbClassPhysica = 5;
        public const int UsbClassPrinter = 7;
        public const int UsbClassStillImage = 6;
        public const int UsbClassVendorSpec = 255;
        public const int UsbClassVideo = 14;
        public const int UsbClassWirelessController = 224;
        /// <summary>
        /// Endpoint address fields: bit 7 (value 128) gives the direction, so UsbDirIn and
        /// UsbEndpointDirMask share 128, and the low four bits (mask 15) give the endpoint number.
        /// The Xfer values are the four transfer types from the endpoint attributes.
        /// </summary>
        public const int UsbDirOut = 0;
        public const int UsbDirIn = 128;
        public const int UsbEndpointDirMask = 128;
        public const int UsbEndpointNumberMask = 15;
        public const int UsbEndpointXferBulk = 2;
        public const int UsbEndpointXferControl = 0;
        public const int UsbEndpointXferInt = 3;
        public const int UsbEndpointXferIsoc = 1;

        /// <summary>
        /// Shared 1024-byte reply buffer. The queries and receive_thread replace it with a zeroed
        /// array before reading, and status() inspects its first 13 bytes directly.
        /// </summary>
        private static byte[] readBuf = new byte[1024];
        private static string printercommand = "";
        /// <summary>
        /// Last reply text, written by the receive threads and returned as is by the queries. It
        /// keeps the previous reply until a reader finishes, so a late reader leaves the caller
        /// with older text.
        /// </summary>
        private static string reply_string = "";
        /// <summary>
        /// Last status name decoded by status(). It starts empty and is only overwritten when a
        /// known frame matches.
        /// </summary>
        private static string status_string = "";
        /// <summary>
        /// Raw first reply byte from receive_thread_single_byte. It starts at 0 and is kept across
        /// calls.
        /// </summary>
        private static byte status_byte = 0x00;

        /// <summary>
        /// Timeout in milliseconds for every bulk transfer. In receive_thread it also ends a reply,
        /// because the loop stops at the first read that times out or returns nothing.
        /// </summary>
        private int TIMEOUT = 200;
        private string commandline="";
        /// <summary>
        /// Collects reply bytes as chars inside receive_thread before they are copied to the static
        /// reply_string.
        /// </summary>
        System.Text.StringBuilder strIN = new System.Text.StringBuilder();


        #endregion

        /// <summary>
        /// Returns "-1" without touching the device when the app lacks USB permission for it; it
        /// never requests permission. Otherwise it opens the device and claims interface 0 with
        /// force set, which detaches a kernel driver if one is bound, then returns "1".
        /// </summary>
        public  string openport(UsbManager mUsbManager , UsbDevice mUsbDevice)
        {
           
            if (mUsbManager.HasPermission(mUsbDevice))
            {
                mUsbIntf = mUsbDevice.GetInterface(0);
                // Endpoint 0 becomes the write endpoint whatever its direction.
                mUsbendpoint = mUsbIntf.GetEndpoint(0);
                mUsbConnection = mUsbManager.OpenDevice(mUsbDevice);
                mUsbConnection.ClaimInterface(mUsbIntf, true);
                // An endpoint goes to usbEndpointIn when its Direction enum value prints as the
                // name DirMask, and to usbEndpointOut otherwise. When several endpoints fall into
                // one group, the last one seen wins.
                for (int i = 0; i < mUsbIntf.EndpointCount; i++)
                {
                    UsbEndpoint ep = mUsbIntf.GetEndpoint(i);
                    if (ep.Direction.ToString() == "DirMask")
                    {
                        usbEndpointIn = ep;
                    }
                    else { usbEndpointOut = ep; }

                }
                return "1";
            }
            else
            {
                return "-1";
            }



        }

        /// <summary>
        /// Closes the connection and nulls the static connection fields, so later builders and
        /// queries return "-1". mUsbConnection is used first without a check, so a second call, or
        /// a call before openport, throws NullReferenceException.
        /// </summary>
        public string closeport()
        {
            mUsbConnection.Close();
            mUsbConnection.ReleaseInterface(mUsbIntf);
            mUsbConnection = null;
            mUsbendpoint = null;
            usbEndpointIn = null;
            mUsbManager = null;
            mUsbDevice = null;
            mUsbIntf = null;

            return "1";
        }

        /// <summary>
        /// Same as closeport, but it first blocks the calling thread for timeout ms. That gives
        /// send threads started just before it time to finish their transfers before the connection
        /// closes.
        /// </summary>
        public string closeport(int timeout)
        {
            Thread.Sleep(timeout);
            mUsbConnection.Close();
            mUsbConnection.ReleaseInterface(mUsbIntf);
            mUsbConnection = null;
            mUsbendpoint = null;
            usbEndpointIn = null;
            mUsbManager = null;
            mUsbDevice = null;
            mUsbIntf = null;
            return "1";
        }
        // SendCommand Thread
        private void send_thread_string(Object o)
        {
            byte[] srt = System.Text.Encoding.ASCII.GetBytes((System.String)o);

            mUsbConnection.BulkTransfer(mUsbendpoint, srt, srt.Length, TIMEOUT);
        }
        /// <summary>
        /// Thread body for every byte-array send. It casts the thread state back to byte[] and
        /// writes it in one bulk transfer.
        /// </summary>
        private void send_thread_byte(Object o)
        {
            byte[] srt = (byte[])o;
            mUsbConnection.BulkTransfer(mUsbendpoint, srt, srt.Length, TIMEOUT);
        }
        //SendCommand
        public void sendcommand(string command)
        {
            Thread send_thread = new Thread(send_thread_string);
            send_thread.Start(command);
            Thread.Sleep(100);
        }
        /// <summary>
        /// Byte overload used by the label builders, the status commands and the download helpers.
        /// It uses the same thread and 100 ms pause.
        /// </summary>
        public void sendcommand(byte[] command)
        {
            Thread send_thread = new Thread(send_thread_byte);
            send_thread.Start(command);
            Thread.Sleep(100);
        }
        //SendCommand Big5
        public void sendcommandBig5(string command)
        {
            byte[] srt = System.Text.Encoding.GetEncoding(950).GetBytes(command);
            Thread send_thread = new Thread(send_thread_byte);
            send_thread.Start(srt);
            Thread.Sleep(100);
        }
        //SendCommand UTF-8
        public void sendcommandUTF8(string command)
        {
            byte[] srt = System.Text.Encoding.UTF8.GetBytes(command);
            Thread send_thread = new Thread(send_thread_byte);
            send_thread.Start(srt);
            Thread.Sleep(100);
        }
        //SendCommand GB2312
        public void sendcommandGB2312(string command)
        {
            byte[] srt = System.Text.Encoding.GetEncoding(936).GetBytes(command);
            Thread send_thread = new Thread(send_thread_byte);
            send_thread.Start(srt);
            Thread.Sleep(100);
        }

        //SETUP
        public string setup(int width, int height, int speed, int density, int sensor, int sensor_distance, int sensor_offset)
        {
            //0:Gap sensor 1:Black mark sensor -1:no sensor
            string note = "SIZE " + width + " mm, " + height + " mm" + "\r\n" + "SPEED " + speed + "\r\n" + "DENSITY " + density + "\r\n";
            if (sensor == 0)
            {
                note += "GAP " + sensor_distance + " mm, " + sensor_offset + " mm" + "\r\n";
            }
            else if (sensor == 1)
            {
                note += "BLINE " + sensor_distance + " mm, " + sensor_offset + " mm" + "\r\n";
            }
            else
            {
                note += "\r\n";
            }
            byte[] barray = System.Text.Encoding.UTF8.GetBytes(note);
            if (mUsbConnection == null)
            {
                return "-1";
            }
            else
            {
                // "1" only means the send thread has started; the printer's acceptance is never
                // checked.
                sendcommand(barray);
                return "1";
            }

        }

        //CLEAR BUFFER
        public string clearbuffer()
        {
            string note = "CLS" + "\r\n";
            byte[] barray = System.Text.Encoding.UTF8.GetBytes(note);
            if (mUsbConnection == null)
            {
                return "-1";
            }
            else
            {
                sendcommand(barray);
                return "1";
            }

        }
        //BARCODE
        public string barcode(int x, int y, string type, int height, int human_readable, int rotation, int narrow, int wide, string word)
        {
            string note = "BARCODE " + x + "," + y + " ," + "\"" + type + "\"" + " ," + height + " ," + human_readable + " ," + rotation + " ," + narrow + " ," + wide + " ," + "\"" + word + "\"" + "\r\n";
            byte[] barray = System.Text.Encoding.UTF8.GetBytes(note);
            if (mUsbConnection == null)
            {
                return "-1";
            }
            else
            {
                sendcommand(barray);
            }
            return "1";
        }
        /// <summary>
        /// Builds a TEXT line the same way: x,y, then the quoted size, rotation, the two
        /// multipliers and the quoted word. The line is UTF-8 encoded, so non-ASCII text goes out
        /// as multi-byte sequences rather than Big5 or GB2312 codes.
        /// </summary>
        public string printerfont(int x, int y, string size, int rotation, int x_multiplication, int y_multiplication, string word)
        {
            string note = "TEXT " + x + "," + y + " ," + "\"" + size + "\"" + " ," + rotation + " ," + x_multiplication + " ," + y_multiplication + " ," + "\"" + word + "\"" + "\r\n";
            byte[] barray = System.Text.Encoding.UTF8.GetBytes(note);
            if (mUsbConnection == null)
            {
                return "-1";
            }
            sendcommand(barray);
            return "1";
        }
        /// <summary>
        /// Sends PRINT quantity, copy; for example, printlabel(2, 1) sends PRINT 2, 1 and CR LF.
        /// </summary>
        public string printlabel(int quantity, int copy)
        {
            string note = "PRINT " + quantity + ", " + copy + "\r\n";
            byte[] barray = System.Text.Encoding.UTF8.GetBytes(note);
            if (mUsbConnection == null)
            {
                return "-1";
            }
            else
            {
                sendcommand(barray);
                return "1";
            }
        }
        /// <summary>
        /// Sends FORMFEED with CR LF and returns as soon as the send thread starts.
        /// </summary>
        public string formfeed()
        {
            string note = "FORMFEED" + "\r\n";
            byte[] barray = System.Text.Encoding.UTF8.GetBytes(note);
            if (mUsbConnection == null)
            {
                return "-1";
            }
            else
            {
                sendcommand(barray);
                return "1";
            }
        }
        /// <summary>
        /// Sends SET TEAR OFF with CR LF, with the same return codes as the other builders.
        /// </summary>
        public string nobackfeed()
        {
            string note = "SET TEAR OFF" + "\r\n";
            byte[] barray = System.Text.Encoding.UTF8.GetBytes(note);
            if (mUsbConnection == null)
            {
                return "-1";
            }
            else
            {
                sendcommand(barray);
                return "1";
            }
        }

        /// <summary>
        /// Reads a reply of any length. It repeats bulk reads of up to 1024 bytes until a read
        /// returns 0 or less, which also happens when TIMEOUT passes with no data. Each byte
        /// becomes a char of the same numeric value; for example, 0x41 gives 'A'. The text reaches
        /// reply_string only when the loop has ended.
        /// </summary>
        public void receive_thread()
        {

            readBuf = new byte[1024];
            strIN.Clear();
            while (true)
            {
                // Each read fills readBuf from index 0. After a reply in several chunks, the
                // buffer holds the last chunk at its start, and status() reads those first bytes.
                int rec = mUsbConnection.BulkTransfer(usbEndpointIn, readBuf, readBuf.Length, TIMEOUT);
                if (rec <= 0) { break; }
                for (int i = 0; i < rec; i++)
                {
                    strIN.Append((char)readBuf[i]);
                }
            }
            reply_string = strIN.ToString();
        }
        /// <summary>
        /// One bulk read. reply_string becomes the decimal text of the first byte, so 0x40
        /// gives "64", or "-1" when nothing arrives.
        /// </summary>
        public void receive_thread_single_string()
        {
            strIN.Clear();
            int rec = mUsbConnection.BulkTransfer(usbEndpointIn, readBuf, readBuf.Length, TIMEOUT);
            reply_string = rec > 0 ? Convert.ToString(readBuf[0]) : "-1";
        }
        /// <summary>
        /// Same single read, but it keeps the raw first byte in status_byte, or 0xFF when nothing
        /// arrives.
        /// </summary>
        public void receive_thread_single_byte()
        {
            strIN.Clear();
            int rec = mUsbConnection.BulkTransfer(usbEndpointIn, readBuf, readBuf.Length, TIMEOUT);
            status_byte = rec > 0 ? readBuf[0] : (byte)0xFF;
        }


        //"~!I".
        public string printercodepage()
        {
            if (mUsbConnection == null)
            {
                return "-1";
            }
            string note = "~!I";
            readBuf = new byte[1024];
            sendcommand(note);
            Thread thread = new Thread(receive_thread);
            thread.Start();
            Thread.Sleep(500);
            return reply_string;
        }
        //"~!I".
        public string printercodepage(int timeout)
        {
            if (mUsbConnection == null)
            {
                return "-1";
            }
            string note = "~!I";
            readBuf = new byte[1024];
            sendcommand(note);
            Thread thread = new Thread(receive_thread);
            thread.Start();
            Thread.Sleep(timeout);
            return reply_string;
        }
        //"~!T".
        public string printername()
        {
            if (mUsbConnection == null)
            {
                return "-1";
            }
            string note = "~!T";
            readBuf = new byte[1024];
            sendcommand(note);
            Thread thread = new Thread(receive_thread);
            thread.Start();
            Thread.Sleep(500);
            return reply_string;
        }
        //"~!T".
        public string printername(int timeout)
        {
            if (mUsbConnection == null)
            {
                return "-1";
            }
            string note = "~!T";
            readBuf = new byte[1024];
            sendcommand(note);
            Thread thread = new Thread(receive_thread);
            thread.Start();
            Thread.Sleep(timeout);
            return reply_string;
        }
        //"~!A".
        public string printermemory()
        {
            if (mUsbConnection == null)
            {
                return "-1";
            }
            string note = "~!A";
            readBuf = new byte[1024];
            sendcommand(note);
            Thread thread = new Thread(receive_thread);
            thread.Start();
            Thread.Sleep(500);
            return reply_string;
        }
        //"~!A".
        public string printermemory(int timeout)
        {
            if (mUsbConnection == null)
            {
                return "-1";
            }
            string note = "~!A";
            readBuf = new byte[1024];

            sendcommand(note);
            Thread thread = new Thread(receive_thread);
            thread.Start();
            Thread.Sleep(timeout);
            return reply_string;
        }
        //"~!@".
        public string printermileage()
        {
            if (mUsbConnection == null)
            {
                return "-1";
            }
            string note = "~!@";
            readBuf = new byte[1024];
            sendcommand(note);
            Thread thread = new Thread(receive_thread);
            thread.Start();
            Thread.Sleep(500);
            return reply_string;
        }
        //"~!@".
        public string printermileage(int timeout)
        {
            if (mUsbConnection == null)
            {
                return "-1";
            }
            string note = "~!@";
            readBuf = new byte[1024];
            sendcommand(note);
            Thread thread = new Thread(receive_thread);
            thread.Start();
            Thread.Sleep(timeout);
            return reply_string;
        }
        //"~!F"
        public string printerfile()
        {
            if (mUsbConnection == null)
            {
                return "-1";
            }
            string note = "~!F";
            readBuf = new byte[1024];
            sendcommand(note);
            Thread thread = new Thread(receive_thread);
            thread.Start();
            Thread.Sleep(500);
            return reply_string;
        }
        //"~!F"
        public string printerfile(int timeout)
        {
            if (mUsbConnection == null)
            {
                return "-1";
            }
            string note = "~!F";
            readBuf = new byte[1024];
            sendcommand(note);
            Thread thread = new Thread(receive_thread);
            thread.Start();
            Thread.Sleep(timeout);
            return reply_string;
        }
        /// <summary>
        /// Unlike the ~! queries, this one is a text line ending in CR LF. It is ASCII-encoded and
        /// read back with the same receive_thread loop and 500 ms wait.
        /// </summary>
        public string printerserial()
        {
            if (mUsbConnection == null)
            {
                return "-1";
            }
            string note = "OUT _SERIAL$" + "\r\n";
            readBuf = new byte[1024];
            sendcommand(note);
            Thread thread = new Thread(receive_thread);
            thread.Start();
            Thread.Sleep(500);
            return reply_string;
        }
        /// <summary>
        /// Same as printerserial, but the caller sets the wait.
        /// </summary>
        public string printerserial(int timeout)
        {
            if (mUsbConnection == null)
            {
                return "-1";
            }
            string note = "OUT _SERIAL$" + "\r\n";
            readBuf = new byte[1024];
            sendcommand(note);
            Thread thread = new Thread(receive_thread);
            thread.Start();
            Thread.Sleep(timeout);
            return reply_string;
        }
        /// <summary>
        /// Writes a three-byte escape sequence and returns "1" without reading a reply.
        /// </summary>
        public string restart()
        {
            if (mUsbConnection == null)
            {
                return "-1";
            }
            byte[] note = { 0x1b, 0x21, 0x52 };
            sendcommand(note);
            return "1";
        }
        /// <summary>
        /// Sends the status escape sequence and returns the first reply byte as decimal text
        /// through receive_thread_single_string, or "-1" when no reply arrives.
        /// </summary>
        public string printerstatus()
        {
            if (mUsbConnection == null)
            {
                return "-1";
            }
            byte[] note = { 0x1b, 0x21, 0x3f };
            sendcommand(note);
            Thread thread = new Thread(receive_thread_single_string);
            thread.Start();
            Thread.Sleep(500);
            return reply_string;
        }
        /// <summary>
        /// Same as printerstatus, but the caller sets the wait before reply_string is read.
        /// </summary>
        public string printerstatus(int timeout)
        {
            if (mUsbConnection == null)
            {
                return "-1";
            }
            byte[] note = { 0x1b, 0x21, 0x3f };
            sendcommand(note);
            Thread thread = new Thread(receive_thread_single_string);
            thread.Start();
            Thread.Sleep(timeout);

            return reply_string;
        }
        /// <summary>
        /// Returns 0xFF when no connection is open or no reply arrives, otherwise the raw first reply
        /// byte, so a reply byte of 0xFF looks the same as no connection. A late reader leaves the
        /// previous status_byte in place.
        /// </summary>
        public byte printerstatus_byte()
        {
            if (mUsbConnection == null)
            {
                return 0xFF;
            }
            byte[] note = { 0x1b, 0x21, 0x3f };
            sendcommand(note);
            Thread thread = new Thread(receive_thread_single_byte);
            thread.Start();
            Thread.Sleep(500);

            return status_byte;
        }
        /// <summary>
        /// Same as printerstatus_byte, but the caller sets the wait.
        /// </summary>
        public byte printerstatus_byte(int timeout)
        {
            if (mUsbConnection == null)
            {
                return 0xFF;
            }
            byte[] note = { 0x1b, 0x21, 0x3f };
            sendcommand(note);
            Thread thread = new Thread(receive_thread_single_byte);
            thread.Start();
            Thread.Sleep(timeout);

            return status_byte;
        }
        /// <summary>
        /// Sends ESC ! S (0x1b 0x21 0x53), whose reply is the status frame, and reads it with the
        /// full receive_thread loop, then after 500 ms inspects readBuf directly instead of
        /// reply_string. Only a six-byte frame with
        /// 0x02 at index 0 and 0x03 at index 5 is decoded. Otherwise, or when no pattern matches,
        /// the previous status_string comes back unchanged.
        /// </summary>
        public string status()
        {
            if (mUsbConnection == null)
            {
                return "-1";
            }
            byte[] note = { 0x1b, 0x21, 0x53 };
            sendcommand(note);
            Thread thread = new Thread(receive_thread);
            thread.Start();
            Thread.Sleep(500);
            // If the reply has not arrived yet, receive_thread has already swapped in a zeroed
            // buffer, so this test fails and the old status is returned.
            if (readBuf[0] == 0x02 && readBuf[5] == 0x03)
            {
                // The frame test fixes the start at index 0, yet offsets 0 to 7 are all tried. The
                // highest index read is 12, well inside the 1024-byte buffer.
                for (int i = 0; i <= 7; i++)
                {
                    /*
                     * readBuf[i]=0x02
                     * readBuf[i+5]=0x03    
                     * 02 40 40 40 40 03Ready
                     * 02 45 40 40 60 03Head Open
                     * 02 40 40 40 60 03Head Open
                     * 02 45 40 40 48 03Ribbon Jam
                     * 02 45 40 40 44 03Ribbon Empty
                     * 02 45 40 40 41 03No Paper
                     * 02 45 40 40 42 03Paper Jam
                     * 02 45 40 40 41 03Paper Empty
                     * 02 43 40 40 40 03Cutting
                     * 02 4B 40 40 40 03Waiting to Press Print Key
                     * 02 4C 40 40 40 03Waiting to Take Label
                     * 02 50 40 40 40 03Printing Batch
                     * 02 60 40 40 40 03Pause
                     * 02 45 40 40 40 03Pause
                     
                     */
                    if (readBuf[i] == 0x02 && readBuf[i + 1] == 0x40 && readBuf[i + 2] == 0x40 && readBuf[i + 3] == 0x40 && readBuf[i + 4] == 0x40 && readBuf[i + 5] == 0x03)
                    {
                        status_string = "Ready";
                        // Replacing readBuf with a zeroed array after a match keeps a later call
                        // from decoding the same frame again.
                        readBuf = new byte[1024];
                        break;

                    }
                    if (readBuf[i] == 0x02 && readBuf[i + 1] == 0x45 && readBuf[i + 2] == 0x40 && readBuf[i + 3] == 0x40 && readBuf[i + 4] == 0x60 && readBuf[i + 5] == 0x03)
                    {
                        status_string = "Head Open";
                        readBuf = new byte[1024];
                        break;
                    }
                    // Two different frames give Head Open, and two frames further down give Pause.
                    if (readBuf[i] == 0x02 && readBuf[i + 1] == 0x40 && readBuf[i + 2] == 0x40 && readBuf[i + 3] == 0x40 && readBuf[i + 4] == 0x60 && readBuf[i + 5] == 0x03)
                    {
                        status_string = "Head Open";
                        readBuf = new byte[1024];
                        break;
                    }
                    if (readBuf[i] == 0x02 && readBuf[i + 1] == 0x45 && readBuf[i + 2] == 0x40 && readBuf[i + 3] == 0x40 && readBuf[i + 4] == 0x48 && readBuf[i + 5] == 0x03)
                    {
                        status_string = "Ribbon Jam";
                        readBuf = new byte[1024];
                        break;
                    }
                    if (readBuf[i] == 0x02 && readBuf[i + 1] == 0x45 && readBuf[i + 2] == 0x40 && readBuf[i + 3] == 0x40 && readBuf[i + 4] == 0x44 && readBuf[i + 5] == 0x03)
                    {
                        status_string = "Ribbon Empty";
                        readBuf = new byte[1024];
                        break;
                    }
                    // The tests run in this order and the first match breaks out. Frame 02 45 40
                    // 40 41 03 is tested here before the Paper Empty test with the same bytes, so
                    // it yields No Paper.
                    if (readBuf[i] == 0x02 && readBuf[i + 1] == 0x45 && readBuf[i + 2] == 0x40 && readBuf[i + 3] == 0x40 && readBuf[i + 4] == 0x41 && readBuf[i + 5] == 0x03)
                    {
                        status_string = "No Paper";
                        readBuf = new byte[1024];
                        break;
                    }
                    if (readBuf[i] == 0x02 && readBuf[i + 1] == 0x45 && readBuf[i + 2] == 0x40 && readBuf[i + 3] == 0x40 && readBuf[i + 4] == 0x42 && readBuf[i + 5] == 0x03)
                    {
                        status_string = "Paper Jam";
                        readBuf = new byte[1024];
                        break;
                    }
                    if (readBuf[i] == 0x02 && readBuf[i + 1] == 0x45 && readBuf[i + 2] == 0x40 && readBuf[i + 3] == 0x40 && readBuf[i + 4] == 0x41 && readBuf[i + 5] == 0x03)
                    {
                        status_string = "Paper Empty";
                        readBuf = new byte[1024];
                        break;
                    }
                    if (readBuf[i] == 0x02 && readBuf[i + 1] == 0x43 && readBuf[i + 2] == 0x40 && readBuf[i + 3] == 0x40 && readBuf[i + 4] == 0x40 && readBuf[i + 5] == 0x03)
                    {
                        status_string = "Cutting";
                        readBuf = new byte[1024];
                        break;
                    }
                    if (readBuf[i] == 0x02 && readBuf[i + 1] == 0x4B && readBuf[i + 2] == 0x40 && readBuf[i + 3] == 0x40 && readBuf[i + 4] == 0x40 && readBuf[i + 5] == 0x03)
                    {
                        status_string = "Waiting to Press Print Key";
                        readBuf = new byte[1024];
                        break;
                    }
                    if (readBuf[i] == 0x02 && readBuf[i + 1] == 0x4C && readBuf[i + 2] == 0x40 && readBuf[i + 3] == 0x40 && readBuf[i + 4] == 0x40 && readBuf[i + 5] == 0x03)
                    {
                        status_string = "Waiting to Take Label";
                        readBuf = new byte[1024];
                        break;
                    }
                    if (readBuf[i] == 0x02 && readBuf[i + 1] == 0x50 && readBuf[i + 2] == 0x40 && readBuf[i + 3] == 0x40 && readBuf[i + 4] == 0x40 && readBuf[i + 5] == 0x03)
                    {
                        status_string = "Printing Batch";
                        readBuf = new byte[1024];
                        break;
                    }
                    if (readBuf[i] == 0x02 && readBuf[i + 1] == 0x60 && readBuf[i + 2] == 0x40 && readBuf[i + 3] == 0x40 && readBuf[i + 4] == 0x40 && readBuf[i + 5] == 0x03)
                    {
                        status_string = "Pause";
                        readBuf = new byte[1024];
                        break;
                    }
                    if (readBuf[i] == 0x02 && readBuf[i + 1] == 0x45 && readBuf[i + 2] == 0x40 && readBuf[i + 3] == 0x40 && readBuf[i + 4] == 0x40 && readBuf[i + 5] == 0x03)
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
        /// Same decoding as status(), but timeout replaces the 500 ms wait before readBuf is
        /// inspected. Too short a value leaves the zeroed buffer and returns the previous status.
        /// </summary>
        public string status(int timeout)
        {
            if (mUsbConnection == null)
            {
                return "-1";
            }
            byte[] note = { 0x1b, 0x21, 0x53 };
            sendcommand(note);
            Thread thread = new Thread(receive_thread);
            thread.Start();
            Thread.Sleep(timeout);
            // Same frame check as status(): 0x02 at index 0 and 0x03 at index 5, otherwise
            // status_string stays as it was.
            if (readBuf[0] == 0x02 && readBuf[5] == 0x03)
            {
                for (int i = 0; i <= 7; i++)
                {
                    /*
                     * readBuf[i]=0x02
                     * readBuf[i+5]=0x03    
                     * 02 40 40 40 40 03Ready
                     * 02 45 40 40 60 03Head Open
                     * 02 40 40 40 60 03Head Open
                     * 02 45 40 40 48 03Ribbon Jam
                     * 02 45 40 40 44 03Ribbon Empty
                     * 02 45 40 40 41 03No Paper
                     * 02 45 40 40 42 03Paper Jam
                     * 02 45 40 40 41 03Paper Empty
                     * 02 43 40 40 40 03Cutting
                     * 02 4B 40 40 40 03Waiting to Press Print Key
                     * 02 4C 40 40 40 03Waiting to Take Label
                     * 02 50 40 40 40 03Printing Batch
                     * 02 60 40 40 40 03Pause
                     * 02 45 40 40 40 03Pause
                     
                     */
                    if (readBuf[i] == 0x02 && readBuf[i + 1] == 0x40 && readBuf[i + 2] == 0x40 && readBuf[i + 3] == 0x40 && readBuf[i + 4] == 0x40 && readBuf[i + 5] == 0x03)
                    {
                        status_string = "Ready";
                        readBuf = new byte[1024];
                        break;

                    }
                    if (readBuf[i] == 0x02 && readBuf[i + 1] == 0x45 && readBuf[i + 2] == 0x40 && readBuf[i + 3] == 0x40 && readBuf[i + 4] == 0x60 && readBuf[i + 5] == 0x03)
                    {
                        status_string = "Head Open";
                        readBuf = new byte[1024];
                        break;
                    }
                    if (readBuf[i] == 0x02 && readBuf[i + 1] == 0x40 && readBuf[i + 2] == 0x40 && readBuf[i + 3] == 0x40 && readBuf[i + 4] == 0x60 && readBuf[i + 5] == 0x03)
                    {
                        status_string = "Head Open";
                        readBuf = new byte[1024];
                        break;
                    }
                    if (readBuf[i] == 0x02 && readBuf[i + 1] == 0x45 && readBuf[i + 2] == 0x40 && readBuf[i + 3] == 0x40 && readBuf[i + 4] == 0x48 && readBuf[i + 5] == 0x03)
                    {
                        status_string = "Ribbon Jam";
                        readBuf = new byte[1024];
                        break;
                    }
                    if (readBuf[i] == 0x02 && readBuf[i + 1] == 0x45 && readBuf[i + 2] == 0x40 && readBuf[i + 3] == 0x40 && readBuf[i + 4] == 0x44 && readBuf[i + 5] == 0x03)
                    {
                        status_string = "Ribbon Empty";
                        readBuf = new byte[1024];
                        break;
                    }
                    if (readBuf[i] == 0x02 && readBuf[i + 1] == 0x45 && readBuf[i + 2] == 0x40 && readBuf[i + 3] == 0x40 && readBuf[i + 4] == 0x41 && readBuf[i + 5] == 0x03)
                    {
                        status_string = "No Paper";
                        readBuf = new byte[1024];
                        break;
                    }
                    if (readBuf[i] == 0x02 && readBuf[i + 1] == 0x45 && readBuf[i + 2] == 0x40 && readBuf[i + 3] == 0x40 && readBuf[i + 4] == 0x42 && readBuf[i + 5] == 0x03)
                    {
                        status_string = "Paper Jam";
                        readBuf = new byte[1024];
                        break;
                    }
                    if (readBuf[i] == 0x02 && readBuf[i + 1] == 0x45 && readBuf[i + 2] == 0x40 && readBuf[i + 3] == 0x40 && readBuf[i + 4] == 0x41 && readBuf[i + 5] == 0x03)
                    {
                        status_string = "Paper Empty";
                        readBuf = new byte[1024];
                        break;
                    }
                    if (readBuf[i] == 0x02 && readBuf[i + 1] == 0x43 && readBuf[i + 2] == 0x40 && readBuf[i + 3] == 0x40 && readBuf[i + 4] == 0x40 && readBuf[i + 5] == 0x03)
                    {
                        status_string = "Cutting";
                        readBuf = new byte[1024];
                        break;
                    }
                    if (readBuf[i] == 0x02 && readBuf[i + 1] == 0x4B && readBuf[i + 2] == 0x40 && readBuf[i + 3] == 0x40 && readBuf[i + 4] == 0x40 && readBuf[i + 5] == 0x03)
                    {
                        status_string = "Waiting to Press Print Key";
                        readBuf = new byte[1024];
                        break;
                    }
                    if (readBuf[i] == 0x02 && readBuf[i + 1] == 0x4C && readBuf[i + 2] == 0x40 && readBuf[i + 3] == 0x40 && readBuf[i + 4] == 0x40 && readBuf[i + 5] == 0x03)
                    {
                        status_string = "Waiting to Take Label";
                        readBuf = new byte[1024];
                        break;
                    }
                    if (readBuf[i] == 0x02 && readBuf[i + 1] == 0x50 && readBuf[i + 2] == 0x40 && readBuf[i + 3] == 0x40 && readBuf[i + 4] == 0x40 && readBuf[i + 5] == 0x03)
                    {
                        status_string = "Printing Batch";
                        readBuf = new byte[1024];
                        break;
                    }
                    if (readBuf[i] == 0x02 && readBuf[i + 1] == 0x60 && readBuf[i + 2] == 0x40 && readBuf[i + 3] == 0x40 && readBuf[i + 4] == 0x40 && readBuf[i + 5] == 0x03)
                    {
                        status_string = "Pause";
                        readBuf = new byte[1024];
                        break;
                    }
                    if (readBuf[i] == 0x02 && readBuf[i + 1] == 0x45 && readBuf[i + 2] == 0x40 && readBuf[i + 3] == 0x40 && readBuf[i + 4] == 0x40 && readBuf[i + 5] == 0x03)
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
        /// Reads a whole file from the public Downloads directory and writes its bytes to the
        /// printer unchanged. The file is opened for reading only, so a missing name throws
        /// FileNotFoundException.
        /// </summary>
        private string sendfile(string filename)
        {
            if (mUsbConnection == null)
            {
                return "-1";
            }
            System.IO.FileStream file_stream_input = System.IO.File.Open(System.IO.Path.Combine(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath, filename), System.IO.FileMode.Open, System.IO.FileAccess.Read);
            System.IO.BinaryReader reader_input = new System.IO.BinaryReader(file_stream_input);
            // Convert.ToInt32 throws OverflowException for a file longer than int.MaxValue bytes.
            int filelength = System.Convert.ToInt32(file_stream_input.Length);
            byte[] file_byte = reader_input.ReadBytes(filelength);
            reader_input.Close();
            file_stream_input.Close();
            sendcommand(file_byte);
            return "1";
        }
        /// <summary>
        /// Sends a DOWNLOAD F header naming the file and its byte count, then the raw contents as a
        /// second send 100 ms later. Example: a 2048-byte file logo.pcx gives DOWNLOAD
        /// F,"logo.pcx",2048, followed directly by the 2048 bytes, with no CR LF between header and
        /// data.
        /// </summary>
        private string downloadfile(string filename)
        {
            if (mUsbConnection == null)
            {
                return "-1";
            }
            System.IO.FileStream file_stream_input = System.IO.File.Open(System.IO.Path.Combine(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath, filename), System.IO.FileMode.Open, System.IO.FileAccess.Read);
            System.IO.BinaryReader reader_input = new System.IO.BinaryReader(file_stream_input);
            int filelength = System.Convert.ToInt32(file_stream_input.Length);
            byte[] file_byte = reader_input.ReadBytes(filelength);
            // The count is file_byte.Length, the bytes actually read, so the header and the data
            // sent after it agree.
            string note = "DOWNLOAD F,\"" + filename + "\"," + file_byte.Length + ",";
            // The header is encoded with Encoding.Default, unlike the label builders, which use
            // UTF-8.
            byte[] barray = System.Text.Encoding.Default.GetBytes(note);
            reader_input.Close();
            file_stream_input.Close();
            sendcommand(barray);
            sendcommand(file_byte);
            return "1";
        }
        /// <summary>
        /// Same steps and header as downloadfile; filename, extension included, is the name in the
        /// header.
        /// </summary>
        private string downloadpcx(string filename)
        {
            if (mUsbConnection == null)
            {
                return "-1";
            }
            System.IO.FileStream file_stream_input = System.IO.File.Open(System.IO.Path.Combine(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath, filename), System.IO.FileMode.Open, System.IO.FileAccess.Read);
            System.IO.BinaryReader reader_input = new System.IO.BinaryReader(file_stream_input);
            int filelength = System.Convert.ToInt32(file_stream_input.Length);
            byte[] file_byte = reader_input.ReadBytes(filelength);
            string note = "DOWNLOAD F,\"" + filename + "\"," + file_byte.Length + ",";
            byte[] barray = System.Text.Encoding.Default.GetBytes(note);
            reader_input.Close();
            file_stream_input.Close();
            sendcommand(barray);
            sendcommand(file_byte);
            return "1";
        }
        /// <summary>
        /// Same steps and header as downloadfile, reading filename from Downloads.
        /// </summary>
        private string downloadbmp(string filename)
        {
            if (mUsbConnection == null)
            {
                return "-1";
            }
            System.IO.FileStream file_stream_input = System.IO.File.Open(System.IO.Path.Combine(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath, filename), System.IO.FileMode.Open, System.IO.FileAccess.Read);
            System.IO.BinaryReader reader_input = new System.IO.BinaryReader(file_stream_input);
            int filelength = System.Convert.ToInt32(file_stream_input.Length);
            byte[] file_byte = reader_input.ReadBytes(filelength);
            string note = "DOWNLOAD F,\"" + filename + "\"," + file_byte.Length + ",";
            byte[] barray = System.Text.Encoding.Default.GetBytes(note);
            reader_input.Close();
            file_stream_input.Close();
            sendcommand(barray);
            sendcommand(file_byte);
            return "1";
        }
        /// <summary>
        /// Same steps and header as downloadfile; the data follows the header as a separate send
        /// after the 100 ms pause.
        /// </summary>
        private string downloadttf(string filename)
        {
            if (mUsbConnection == null)
            {
                return "-1";
            }
            System.IO.FileStream file_stream_input = System.IO.File.Open(System.IO.Path.Combine(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath, filename), System.IO.FileMode.Open, System.IO.FileAccess.Read);
            System.IO.BinaryReader reader_input = new System.IO.BinaryReader(file_stream_input);
            int filelength = System.Convert.ToInt32(file_stream_input.Length);
            byte[] file_byte = reader_input.ReadBytes(filelength);
            string note = "DOWNLOAD F,\"" + filename + "\"," + file_byte.Length + ",";
            byte[] barray = System.Text.Encoding.Default.GetBytes(note);
            reader_input.Close();
            file_stream_input.Close();
            sendcommand(barray);
            sendcommand(file_byte);
            return "1";
        }
    }
}
