// Stand-in for a printer (a device, not available here): it keeps every job it is sent, with the
// printer's name and the document's text, instead of printing on paper.
using System.Collections.Generic;

namespace Devices
{
    public class PrintJob
    {
        public string PrinterName;
        public string Text;
    }

    public static class Printer
    {
        /// <summary>The jobs received so far, oldest first.</summary>
        public static readonly List<PrintJob> Jobs = new List<PrintJob>();

        public static void Print(string printerName, string text)
        {
            lock (Jobs)
                Jobs.Add(new PrintJob { PrinterName = printerName, Text = text });
        }
    }
}
