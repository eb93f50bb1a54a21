// Stands in for PdfPrintingNet's PdfPrint (a commercial PDF printing library, not served). Printing
// is a device: this plain stand-in hands the file to the Windows shell's print command for the
// printer named (the default one when the name is empty) and reports whether that could start.
using System.Diagnostics;

namespace PdfPrintingNet
{
    public class PdfPrint
    {
        public enum Status
        {
            E_SUCCESSFUL,
            E_FAILED
        }

        public PdfPrint(string licenseOwner, string licenseKey)
        {
        }

        public Status Print(string pdfFile, string printerName)
        {
            var info = new ProcessStartInfo(pdfFile) { UseShellExecute = true, CreateNoWindow = true };
            if (string.IsNullOrEmpty(printerName))
            {
                info.Verb = "print";
            }
            else
            {
                info.Verb = "printto";
                info.Arguments = "\"" + printerName + "\"";
            }
            return Process.Start(info) != null ? Status.E_SUCCESSFUL : Status.E_FAILED;
        }
    }
}
