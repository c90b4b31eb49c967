/*
 * The jobs of WifiPrinter, the TCP link, against the printer stand-in.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using PrinterStub;
using Xunit;

namespace LabelPrinter.Tests
{
    public class WifiPrinterTests : TestPrinter
    {
        private readonly WifiPrinter wifi = new WifiPrinter();

        [Fact]
        public void OpensAndClosesThePort()
        {
            // openport takes an optional third int and closeport an optional int. Each pair must
            // connect to and leave the same printer with "1".
            Assert.Equal("1", wifi.openport("127.0.0.1", Port));
            Assert.Equal(Name, wifi.printername(100).Trim());
            Assert.Equal("1", wifi.closeport());
            Assert.Equal("1", wifi.openport("127.0.0.1", Port, 300));
            Assert.Equal("1", wifi.closeport(100));
        }

        [Fact]
        public void SendsRawCommandsInEachEncoding()
        {
            wifi.openport("127.0.0.1", Port);
            // Unlike the USB tests, the wifi tests check the "1" answer of each send, in both its
            // string and byte[] forms.
            Assert.Equal("1", wifi.sendcommand("TEXT 10,10,\"3\",0,1,1,\"ascii\"\r\n"));
            Assert.Equal("1", wifi.sendcommand(Encoding.ASCII.GetBytes("TEXT 10,40,\"3\",0,1,1,\"bytes\"\r\nPRINT 1\r\n")));
            // The CODEPAGE command must go before the Big5 bytes, so the printer reads them as
            // code page 950. The same holds for 936 and UTF-8 below.
            wifi.sendcommand("CLS\r\nCODEPAGE 950\r\n");
            Assert.Equal("1", wifi.sendcommandBig5("TEXT 10,10,\"TSS24.BF2\",0,1,1,\"繁體中文\"\r\nPRINT 1\r\n"));
            wifi.sendcommand("CLS\r\nCODEPAGE 936\r\n");
            Assert.Equal("1", wifi.sendcommandGB2312("TEXT 10,10,\"TSS24.BF2\",0,1,1,\"简体中文\"\r\nPRINT 1\r\n"));
            wifi.sendcommand("CLS\r\nCODEPAGE UTF-8\r\n");
            Assert.Equal("1", wifi.sendcommandUTF8("TEXT 10,10,\"3\",0,1,1,\"Grüße\"\r\nPRINT 1\r\n"));
            WaitFor("\"ascii\"", "\"bytes\"", "\"繁體中文\"", "\"简体中文\"", "\"Grüße\"");
            wifi.closeport();
        }

        [Fact]
        public void ComposesAndPrintsALabel()
        {
            wifi.openport("127.0.0.1", Port);
            Assert.Equal("1", wifi.setup(100, 50, 4, 8, 0, 2, 0));
            Assert.Equal("1", wifi.clearbuffer());
            Assert.Equal("1", wifi.printerfont(10, 20, "3", 0, 1, 1, "Hi"));
            Assert.Equal("1", wifi.barcode(100, 100, "128", 80, 1, 0, 2, 2, "ABC"));
            Assert.Equal("1", wifi.nobackfeed());
            // The arguments are 1 and 2 rather than 2 and 1 as on USB. Both orders still give
            // label 1 of 2 and label 2 of 2.
            Assert.Equal("1", wifi.printlabel(1, 2));
            Assert.Equal("1", wifi.formfeed());
            // The wifi header writes "100 mm,50 mm" with no space after the comma, unlike the USB
            // header. The rest, from SPEED to TEAR OFF, is the same.
            string printed = WaitFor("=== label 2 of 2 (SIZE 100 mm,50 mm; SPEED 4; DENSITY 8; GAP 2 mm, 0 mm; CODEPAGE UTF-8; TEAR OFF) ===",
                "TEXT x=10 y=20 font=3 rotation=0 scale=1x1 \"Hi\"",
                "BARCODE x=100 y=100 type=128 height=80 readable=1 rotation=0 narrow=2 wide=2 \"ABC\"", "=== form feed ===");
            Assert.Contains("=== label 1 of 2", printed);
            wifi.closeport();
        }

        [Fact]
        public void RestartClearsTheLabelImage()
        {
            wifi.openport("127.0.0.1", Port);
            wifi.printerfont(10, 20, "3", 0, 1, 1, "gone");
            // printerrestart is this link's name for restart. The "gone" text is drawn first so
            // its absence afterwards shows the label image was discarded.
            Assert.Equal("1", wifi.printerrestart());
            wifi.printlabel(1, 1);
            Assert.DoesNotContain("gone", WaitFor("=== restart ===", "=== label 1 of 1"));
            wifi.closeport();
        }

        [Fact]
        public void ReadsTheStatus()
        {
            wifi.openport("127.0.0.1", Port);
            Assert.Equal("0", wifi.printerstatus());
            // With both flags set, the string form reads "20" and the byte form 0x14, the same
            // number in hex.
            Printer.State = PrinterState.PaperEmpty | PrinterState.Pause;
            Assert.Equal("20", wifi.printerstatus(100));
            Assert.Equal(0x14, wifi.printerstatus_byte());
            Printer.State = PrinterState.HeadOpen;
            Assert.Equal(0x01, wifi.printerstatus_byte(100));
            wifi.closeport();
        }

        [Fact]
        public void QueriesThePrinter()
        {
            wifi.openport("127.0.0.1", Port);
            wifi.sendcommand(Encoding.ASCII.GetBytes("DOWNLOAD F,\"LOGO.PCX\",5,ABCDE"));
            // The size here has no space after the comma, and the 40 mm height is what the mileage
            // of 40 below comes from.
            wifi.sendcommand("CODEPAGE 950\r\nSIZE 70 mm,40 mm\r\nPRINT 1\r\n");
            Assert.Equal(Name, wifi.printername().Trim());
            Assert.Equal((Printer.Capacity - 5).ToString(), wifi.printermemory().Trim());
            Assert.Equal((Printer.Capacity - 5).ToString(), wifi.printermemory(100).Trim());
            Assert.Equal("950", wifi.printercodepage().Trim());
            Assert.Equal("950", wifi.printercodepage(100).Trim());
            Assert.Equal("40", wifi.printermileage().Trim());
            Assert.Equal("40", wifi.printermileage(100).Trim());
            Assert.Equal("LOGO.PCX", wifi.printerfile().Trim());
            Assert.Equal("LOGO.PCX", wifi.printerfile(100).Trim());
            Assert.Equal(Serial, wifi.printerserial().Trim());
            Assert.Equal(Serial, wifi.printerserial(100).Trim());
            wifi.closeport();

            // A printer that closes its side of the connection without answering: each query ends with "-1".
            var listener = new TcpListener(IPAddress.Loopback, 0);
            // The listener is started before openport, so the connection waits in its backlog and
            // openport can return before AcceptSocket runs.
            listener.Start();
            wifi.openport("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
            using Socket closing = listener.AcceptSocket();
            // Shutting down only the send side makes the client read end of stream with no reply,
            // while the socket stays open until the using scope ends.
            closing.Shutdown(SocketShutdown.Send);
            // The queries run on a task that gets ten seconds, so a query that never returns fails
            // the test instead of hanging the run.
            var queries = Task.Run(() => wifi.printercodepage() + wifi.printername() + wifi.printerserial());
            Assert.True(queries.Wait(10000));
            // Joining the three answers checks that each one, in order, gave "-1".
            Assert.Equal("-1-1-1", queries.Result);
            // The link is closed before the listener stops, and the accepted socket is disposed
            // when the method ends.
            wifi.closeport();
            listener.Stop();
        }
    }
}
