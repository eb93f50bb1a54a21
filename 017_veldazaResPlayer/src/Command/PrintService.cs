/*
 * Prints a caller-supplied stream as either text or an image scaled to the page margins.
 * StartPrint stores the stream and its type in fields, binds the shared PrintDocument to a print
 * dialog, and prints only if the user confirms. The PrintPage handler, subscribed once in the
 * constructor, then reads those fields. Any type other than "txt" or "image" prints a blank page.
 */
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;

namespace veldaza.ResPlayer.Command
{
    /// <summary>
    /// 打印
    /// </summary>
    public class PrintService
    {
        //打印文档 
        private PrintDocument docToPrint = new PrintDocument();

        /// <summary>
        /// Set by StartPrint and read only inside the PrintPage handler, so StartPrint must assign
        /// them before Print is called.
        /// </summary>
        private Stream streamToPrint;
        private string streamType;

        public PrintService()
        {
            this.docToPrint.PrintPage += docToPrint_PrintPage;
        }

        /// <summary>
        /// 开始打印
        /// </summary>
        public void StartPrint(Stream streamToPrint, string streamType)
        {
            this.streamToPrint = streamToPrint;
            this.streamType = streamType;

            PrintDialog pd = new PrintDialog();
            pd.AllowSomePages = true;
            pd.ShowHelp = true;
            pd.Document = docToPrint;

            //Call the ShowDialog method. This method returns a DialogResult that 
            //can be examined to find out what button was clicked on the dialog. 
            DialogResult dr = pd.ShowDialog();

            if (dr == System.Windows.Forms.DialogResult.OK)
            {
                docToPrint.Print();
            }
        }

        private void docToPrint_PrintPage(object sender, PrintPageEventArgs e)
        {
            switch (streamType)
            {
                case "txt":
                    string streamToPrint = null;
                    Font printFont = new Font("Arial", 35, FontStyle.Regular);
                    // ReadToEnd reads from the stream's current position, so the caller's position
                    // decides what text is printed.
                    StreamReader sr = new StreamReader(this.streamToPrint);
                    streamToPrint = sr.ReadToEnd();
                    e.Graphics.DrawString(streamToPrint, printFont, Brushes.Black, e.MarginBounds.X, e.MarginBounds.Y);
                    break;
                case "image":
                    Image i = Image.FromStream(this.streamToPrint);
                    int x = e.MarginBounds.X;
                    int y = e.MarginBounds.Y;
                    int width = i.Width;
                    int height = i.Height;
                    // Whichever side overflows the margins more becomes the limit, which keeps the
                    // aspect ratio. For example, a 2000x1000 image in 650x900 margins gives 3.08
                    // against 1.11, so the width becomes 650 and the height 1000*650/2000 = 325.
                    if (((double)width / e.MarginBounds.Width) > ((double)height / e.MarginBounds.Height))
                    {
                        width = e.MarginBounds.Width;
                        // Integer division truncates, so the scaled side can be up to one unit
                        // short.
                        height = (i.Height * e.MarginBounds.Width) / i.Width;
                    }
                    else
                    {
                        height = e.MarginBounds.Height;
                        width = (i.Width * e.MarginBounds.Height) / i.Height;
                    }

                    Rectangle destRect = new Rectangle(x, y, width, height);
                    e.Graphics.DrawImage(i, destRect, 0, 0, i.Width, i.Height, GraphicsUnit.Pixel);
                    break;
                default:
                    break;
            }
        }

    }
}
