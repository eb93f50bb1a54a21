/*
 * Displays a PDF in a MoonPdf panel with zoom, single or facing page views, page navigation and
 * optional printing. The file is opened only in the Loaded handler, which sets _isLoaded, and
 * every viewer button does nothing before then. PageIndex is a 1-based page number kept beside the
 * panel: the buttons update it by their own rules and then move the panel to it, and the mouse
 * wheel reads it back from the panel. Printing goes through PdfPrintingNet to a printer picked in
 * a dialog.
 */
using PdfPrintingNet;
using System.Windows.Controls;
using System.Windows;
using System;
using System.Windows.Input;
namespace veldaza.ResPlayer.Player
{
    /// <summary>
    /// ControlPDF.xaml 的交互逻辑
    /// </summary>
    public partial class ControlPdf : UserControl
    {
        private bool _isLoaded = false;
        private string filePath { get; set; }
        /// <summary>
        /// FacingButton and PageLast keep this odd while the facing view is active.
        /// </summary>
        private int PageIndex { get; set; } = 1;
        
        public ControlPdf(string _filePath,bool _isPrint)
        {
            filePath = _filePath;
            InitializeComponent();
            // When printing is not allowed, the print button is collapsed; Print_Click itself does
            // not check the flag.
            if (!_isPrint)
            {
                btnPrint.Visibility = Visibility.Collapsed;
            }
            this.Loaded += new RoutedEventHandler(ControlPdf_Loaded);
            moonPdfPanel.PreviewMouseWheel += new MouseWheelEventHandler(MoonPdfPanel_PreviewMouseWheel);
        }

        private void MoonPdfPanel_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (_isLoaded)
            {
                // Because this is the tunneling Preview event, it runs before the panel scrolls,
                // so the page read is the one shown before this wheel step.
                PageIndex = moonPdfPanel.GetCurrentPageNumber();
            }
        }

        private void ControlPdf_Loaded(object sender, RoutedEventArgs e)
        {
            moonPdfPanel.Visibility = Visibility.Visible;
            moonPdfPanel.OpenFile(filePath, null);
            // Fits the page height to the panel as soon as the file is opened.
            moonPdfPanel.ZoomToHeight();
            _isLoaded = true;
        }

        private void ZoomInButton_Click(object sender, RoutedEventArgs e)
        {
            if (_isLoaded)
            {
                moonPdfPanel.ZoomIn();
            }
        }

        private void ZoomOutButton_Click(object sender, RoutedEventArgs e)
        {
            if (_isLoaded)
            {
                moonPdfPanel.ZoomOut();
            }
        }

        private void SinglePageButton_Click(object sender, RoutedEventArgs e)
        {
            if (_isLoaded)
            {
                moonPdfPanel.ViewType = MoonPdfLib.ViewType.SinglePage;
                if (PageIndex > 1)
                {
                    moonPdfPanel.GotoPage(PageIndex);
                }
            }
        }

        private void FacingButton_Click(object sender, RoutedEventArgs e)
        {
            if (_isLoaded)
            {
                moonPdfPanel.ViewType = MoonPdfLib.ViewType.Facing;
                // Moves an even page back to the odd page before it, for example 4 becomes 3, so
                // the facing pair starts on an odd page.
                if (PageIndex % 2 == 0)
                {
                    PageIndex -= 1;
                }
                moonPdfPanel.GotoPage(PageIndex);
            }
        }

        private void PageFirst_Click(object sender, RoutedEventArgs e)
        {
            if (_isLoaded)
            {
                moonPdfPanel.GotoFirstPage();
                PageIndex = 1;
            }
        }

        private void PagePrevious_Click(object sender, RoutedEventArgs e)
        {
            if (_isLoaded)
            {
                if (moonPdfPanel.ViewType == MoonPdfLib.ViewType.SinglePage)
                {
                    if (PageIndex > 1)
                    {
                        PageIndex -= 1;
                    }
                }
                else
                {
                    // In facing view it steps back a pair only from page 3 or above: 5 becomes 3,
                    // 3 becomes 1, and 1 or 2 stay where they are.
                    if (PageIndex > 2)
                    {
                        PageIndex -= 2;
                    }
                }
                moonPdfPanel.GotoPage(PageIndex);
            }
        }

        private void currentPage_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
            }
            catch (Exception)
            {
            }
        }

        private void PageNext_Click(object sender, RoutedEventArgs e)
        {
            if (_isLoaded)
            {
                // The panel is moved by GotoNextPage and then set again to the recomputed
                // PageIndex.
                moonPdfPanel.GotoNextPage();
                if (moonPdfPanel.ViewType == MoonPdfLib.ViewType.SinglePage)
                {
                    // Stops at the last page: with 5 pages, 4 becomes 5 and 5 stays 5.
                    if (PageIndex < (moonPdfPanel.TotalPages))
                    {
                        PageIndex += 1;
                    }
                }
                else
                {
                    // Advances a pair only if a later pair exists: with 5 pages, 3 becomes 5, and
                    // 5 stays because 6 is not below 5.
                    if (PageIndex + 1 < (moonPdfPanel.TotalPages))
                    {
                        PageIndex += 2;
                    }
                }
                moonPdfPanel.GotoPage(PageIndex);
            }
        }

        private void PageLast_Click(object sender, RoutedEventArgs e)
        {
            if (_isLoaded)
            {
                moonPdfPanel.GotoLastPage();
                if (moonPdfPanel.ViewType == MoonPdfLib.ViewType.SinglePage)
                {
                    PageIndex = (moonPdfPanel.TotalPages);
                }
                else
                {
                    // Lands on the odd page of the last pair: 6 pages gives 5, and 7 pages gives
                    // 7.
                    PageIndex = moonPdfPanel.TotalPages % 2 == 0 ? moonPdfPanel.TotalPages - 1 : moonPdfPanel.TotalPages;
                }
            }
        }

        private void Print_Click(object sender, RoutedEventArgs e)
        {
            PdfPrint pdfPrint = new PdfPrint("test", "");
            PrintDialog Dialog = new PrintDialog();
            if (Dialog.ShowDialog() == true)
            {
                try
                {
                    // Sends the file to the queue chosen in the dialog. Only E_SUCCESSFUL shows a
                    // message, other returned statuses show nothing, and exceptions are reported
                    // with their full text.
                    if (pdfPrint.Print(this.filePath, Dialog.PrintQueue.FullName) == PdfPrint.Status.E_SUCCESSFUL)
                    {
                        MessageBox.Show("打印成功");
                    }
                }
                catch (Exception x)
                {
                    MessageBox.Show("打印失败:" + x.ToString());
                }
            }
            else
                MessageBox.Show("取消打印");
        }
    }
}
