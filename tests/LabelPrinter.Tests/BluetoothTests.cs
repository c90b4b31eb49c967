/*
 * The jobs of bluetooth, the RFCOMM link, against the printer stand-in through the Android
 * stand-in's Bluetooth adapter.
 */
using System.Text;
using obrovio;
using PrinterStub;
using Xunit;

namespace LabelPrinter.Tests
{
    public class BluetoothTests : TestPrinter
    {
        private readonly bluetooth bt = new bluetooth();

        private void Open()
        {
            Assert.Equal("1", bt.openport(Address));
        }

        [Fact]
        public void OpensAndClosesThePort()
        {
            Open();
            Assert.Equal(Name, bt.printername().Trim());
            // closeport must leave the object reusable: afterwards IsConnected is false and the
            // same instance opens again through openport_without_security, and both closeport
            // forms answer "1".
            Assert.Equal("1", bt.closeport());
            Assert.False(bt.IsConnected);
            Assert.Equal("1", bt.openport_without_security(Address));
            Assert.Equal("1", bt.closeport(100));
        }

        [Fact]
        public void SendsRawCommandsInEachEncoding()
        {
            Open();
            bt.sendcommand("TEXT 10,10,\"3\",0,1,1,\"ascii\"\r\n");
            bt.sendcommand(Encoding.ASCII.GetBytes("TEXT 10,40,\"3\",0,1,1,\"bytes\"\r\nPRINT 1\r\n"));
            bt.sendcommand("CLS\r\nCODEPAGE 950\r\n");
            bt.sendcommandBig5("TEXT 10,10,\"TSS24.BF2\",0,1,1,\"繁體中文\"\r\nPRINT 1\r\n");
            bt.sendcommand("CLS\r\nCODEPAGE 936\r\n");
            bt.sendcommandGB2312("TEXT 10,10,\"TSS24.BF2\",0,1,1,\"简体中文\"\r\nPRINT 1\r\n");
            bt.sendcommand("CLS\r\nCODEPAGE UTF-8\r\n");
            bt.sendcommandUTF8("TEXT 10,10,\"3\",0,1,1,\"Grüße\"\r\nPRINT 1\r\n");
            WaitFor("\"ascii\"", "\"bytes\"", "\"繁體中文\"", "\"简体中文\"", "\"Grüße\"");
            bt.closeport(0);
        }

        [Fact]
        public void ComposesAndPrintsALabel()
        {
            Open();
            // setup(100, 50, 4, 8, 0, 2, 0) is expected to yield the header's SIZE 100 mm, 50 mm,
            // SPEED 4 and DENSITY 8, and, with sensor 0, GAP 2 mm, 0 mm.
            Assert.Equal("1", bt.setup(100, 50, 4, 8, 0, 2, 0));
            Assert.Equal("1", bt.clearbuffer());
            Assert.Equal("1", bt.printerfont(10, 20, "3", 0, 1, 1, "Hi"));
            Assert.Equal("1", bt.barcode(100, 100, "128", 80, 1, 0, 2, 2, "ABC"));
            // nobackfeed must turn tearing off, which the printed header shows as TEAR OFF.
            Assert.Equal("1", bt.nobackfeed());
            Assert.Equal("1", bt.printlabel(2, 1));
            Assert.Equal("1", bt.formfeed());
            // printlabel(2, 1) gives two labels, so one header reads label 2 of 2 and the text
            // WaitFor returns must also hold label 1 of 2.
            string printed = WaitFor("=== label 2 of 2 (SIZE 100 mm, 50 mm; SPEED 4; DENSITY 8; GAP 2 mm, 0 mm; CODEPAGE UTF-8; TEAR OFF) ===",
                "TEXT x=10 y=20 font=3 rotation=0 scale=1x1 \"Hi\"",
                "BARCODE x=100 y=100 type=128 height=80 readable=1 rotation=0 narrow=2 wide=2 \"ABC\"", "=== form feed ===");
            Assert.Contains("=== label 1 of 2", printed);
            bt.closeport(0);
        }

        [Fact]
        public void RestartClearsTheLabelImage()
        {
            Open();
            bt.printerfont(10, 20, "3", 0, 1, 1, "gone");
            Assert.Equal("1", bt.restart());
            bt.printlabel(1, 1);
            Assert.DoesNotContain("gone", WaitFor("=== restart ===", "=== label 1 of 1"));
            bt.closeport(0);
        }

        [Fact]
        public void ReadsTheStatus()
        {
            Open();
            Assert.Equal("0", bt.printerstatus());
            Assert.Equal("Ready", bt.status());
            // PaperEmpty 0x04 combined with Pause 0x10 is 0x14, which printerstatus reports as the
            // decimal string "20" and printerstatus_byte as 0x14. HeadOpen alone is 0x01, which
            // status names Head Open.
            Printer.State = PrinterState.PaperEmpty | PrinterState.Pause;
            Assert.Equal("20", bt.printerstatus(200));
            Assert.Equal(0x14, bt.printerstatus_byte());
            Printer.State = PrinterState.HeadOpen;
            Assert.Equal(0x01, bt.printerstatus_byte(200));
            Assert.Equal("Head Open", bt.status(200));
            bt.closeport(0);
        }

        [Fact]
        public void QueriesThePrinter()
        {
            Open();
            bt.sendcommand(Encoding.ASCII.GetBytes("DOWNLOAD F,\"LOGO.PCX\",5,ABCDE"));
            // SIZE 70 mm,40 mm sets a label height of 40, and PRINT 1 adds it once, so mileage
            // reads 40. CODEPAGE 950 is what the codepage queries must return.
            bt.sendcommand("CODEPAGE 950\r\nSIZE 70 mm,40 mm\r\nPRINT 1\r\n");
            Assert.Equal(Name, bt.printername(200).Trim());
            Assert.Equal((Printer.Capacity - 5).ToString(), bt.printermemory().Trim());
            Assert.Equal((Printer.Capacity - 5).ToString(), bt.printermemory(200).Trim());
            Assert.Equal("950", bt.printercodepage().Trim());
            Assert.Equal("950", bt.printercodepage(200).Trim());
            Assert.Equal("40", bt.printermileage().Trim());
            Assert.Equal("40", bt.printermileage(200).Trim());
            Assert.Equal("LOGO.PCX", bt.printerfile().Trim());
            Assert.Equal("LOGO.PCX", bt.printerfile(200).Trim());
            Assert.Equal(Serial, bt.printerserial().Trim());
            Assert.Equal(Serial, bt.printerserial(200).Trim());
            bt.closeport(0);
        }
    }
}
