/*
 * Declares PrinterNotes, an internal class with no members and no behavior.
 */
namespace obrovio
{
    class PrinterNotes
    {
    }
}
