/*
 * The jobs of SolvofenPrinter, the USB link, against the printer stand-in through the Android
 * stand-in's USB host.
 */
using System.Text;
using obrovio;
using PrinterStub;
using Xunit;

namespace LabelPrinter.Tests
{
    /// <summary>
    /// Inherits the per-test printer from TestPrinter, and xUnit makes a new instance for each
    /// test, so the usb field always starts unopened.
    /// </summary>
    public class SolvofenPrinterTests : TestPrinter
    {
        private readonly SolvofenPrinter usb = new SolvofenPrinter();

        /// <summary>
        /// Asserts "1" so that a failed USB open fails here, not as a confusing mismatch in a later
        /// step.
        /// </summary>
        private void Open()
        {
            var (manager, device) = Usb();
            Assert.Equal("1", usb.openport(manager, device));
        }

        [Fact]
        public void OpensAndClosesThePort()
        {
            Open();
            // Answers are compared after Trim, so only the name itself is checked. Once the port
            // is closed, the same query answers "-1".
            Assert.Equal(Name, usb.printername().Trim());
            Assert.Equal("1", usb.closeport());
            Assert.Equal("-1", usb.printername());
            Open();
            // closeport also takes an int argument, and both forms answer "1".
            Assert.Equal("1", usb.closeport(100));
        }

        [Fact]
        public void SendsRawCommandsInEachEncoding()
        {
            Open();
            // Each encoded send follows a CODEPAGE command for the same encoding: 950 for Big5,
            // 936 for GB2312, and UTF-8. This lets the printer read the bytes as they were
            // written. The string and byte[] forms of sendcommand must both arrive unchanged.
            usb.sendcommand("TEXT 10,10,\"3\",0,1,1,\"ascii\"\r\n");
            usb.sendcommand(Encoding.ASCII.GetBytes("TEXT 10,40,\"3\",0,1,1,\"bytes\"\r\nPRINT 1\r\n"));
            usb.sendcommand("CLS\r\nCODEPAGE 950\r\n");
            usb.sendcommandBig5("TEXT 10,10,\"TSS24.BF2\",0,1,1,\"繁體中文\"\r\nPRINT 1\r\n");
            usb.sendcommand("CLS\r\nCODEPAGE 936\r\n");
            usb.sendcommandGB2312("TEXT 10,10,\"TSS24.BF2\",0,1,1,\"简体中文\"\r\nPRINT 1\r\n");
            usb.sendcommand("CLS\r\nCODEPAGE UTF-8\r\n");
            usb.sendcommandUTF8("TEXT 10,10,\"3\",0,1,1,\"Grüße\"\r\nPRINT 1\r\n");
            // WaitFor polls for all five texts together, because the printer's output arrives
            // after the sends have returned.
            WaitFor("\"ascii\"", "\"bytes\"", "\"繁體中文\"", "\"简体中文\"", "\"Grüße\"");
            usb.closeport();
        }

        [Fact]
        public void ComposesAndPrintsALabel()
        {
            Open();
            // Sensor 0 gives the gap sensor, so the 2 and 0 after it show up in the header as GAP
            // 2 mm, 0 mm.
            Assert.Equal("1", usb.setup(100, 50, 4, 8, 0, 2, 0));
            Assert.Equal("1", usb.clearbuffer());
            Assert.Equal("1", usb.printerfont(10, 20, "3", 0, 1, 1, "Hi"));
            Assert.Equal("1", usb.barcode(100, 100, "128", 80, 1, 0, 2, 2, "ABC"));
            // nobackfeed comes before printlabel, and the header of both printed labels shows TEAR
            // OFF.
            Assert.Equal("1", usb.nobackfeed());
            // printlabel(2, 1) gives two labels here, as printlabel(1, 2) does on the wifi link.
            // Both produce label 1 of 2 and label 2 of 2.
            Assert.Equal("1", usb.printlabel(2, 1));
            Assert.Equal("1", usb.formfeed());
            // The USB header writes "100 mm, 50 mm" with a space after the comma, and the expected
            // text has to match it character for character.
            string printed = WaitFor("=== label 2 of 2 (SIZE 100 mm, 50 mm; SPEED 4; DENSITY 8; GAP 2 mm, 0 mm; CODEPAGE UTF-8; TEAR OFF) ===",
                "TEXT x=10 y=20 font=3 rotation=0 scale=1x1 \"Hi\"",
                "BARCODE x=100 y=100 type=128 height=80 readable=1 rotation=0 narrow=2 wide=2 \"ABC\"", "=== form feed ===");
            Assert.Contains("=== label 1 of 2", printed);
            usb.closeport();
        }

        [Fact]
        public void RestartClearsTheLabelImage()
        {
            Open();
            usb.printerfont(10, 20, "3", 0, 1, 1, "gone");
            // On this link the method is restart; on the wifi link it is printerrestart.
            Assert.Equal("1", usb.restart());
            usb.printlabel(1, 1);
            // The text drawn before restart is missing from the label printed after it, so restart
            // throws away the image being built.
            Assert.DoesNotContain("gone", WaitFor("=== restart ===", "=== label 1 of 1"));
            usb.closeport();
        }

        [Fact]
        public void ReadsTheStatus()
        {
            Open();
            Assert.Equal("0", usb.printerstatus());
            Assert.Equal("Ready", usb.status());
            // The two flags together read back as "20" in decimal from printerstatus and as 0x14,
            // the same value, from printerstatus_byte.
            Printer.State = PrinterState.PaperEmpty | PrinterState.Pause;
            Assert.Equal("20", usb.printerstatus(400));
            Assert.Equal(0x14, usb.printerstatus_byte());
            Printer.State = PrinterState.HeadOpen;
            // HeadOpen alone gives 0x01 and the text "Head Open". The 400 arguments exercise the
            // overloads that take an int.
            Assert.Equal(0x01, usb.printerstatus_byte(400));
            Assert.Equal("Head Open", usb.status(400));
            usb.closeport();
        }

        [Fact]
        public void QueriesThePrinter()
        {
            Open();
            // The 5 is the byte count of ABCDE, which is why free memory below reads Capacity - 5.
            usb.sendcommand(Encoding.ASCII.GetBytes("DOWNLOAD F,\"LOGO.PCX\",5,ABCDE"));
            // One 40 mm label gives the mileage of 40 checked below, and CODEPAGE 950 gives the
            // code page answer.
            usb.sendcommand("CODEPAGE 950\r\nSIZE 70 mm, 40 mm\r\nPRINT 1\r\n");
            // Each query is asked both with and without the int argument, and the two forms must
            // give the same answer.
            Assert.Equal(Name, usb.printername(400).Trim());
            Assert.Equal((Printer.Capacity - 5).ToString(), usb.printermemory().Trim());
            Assert.Equal((Printer.Capacity - 5).ToString(), usb.printermemory(400).Trim());
            Assert.Equal("950", usb.printercodepage().Trim());
            Assert.Equal("950", usb.printercodepage(400).Trim());
            Assert.Equal("40", usb.printermileage().Trim());
            Assert.Equal("40", usb.printermileage(400).Trim());
            Assert.Equal("LOGO.PCX", usb.printerfile().Trim());
            Assert.Equal("LOGO.PCX", usb.printerfile(400).Trim());
            Assert.Equal(Serial, usb.printerserial().Trim());
            Assert.Equal(Serial, usb.printerserial(400).Trim());
            usb.closeport();
        }
    }
}
