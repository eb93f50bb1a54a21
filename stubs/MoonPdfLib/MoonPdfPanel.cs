// Stands in for MoonPdfLib's MoonPdfPanel (a PDF renderer, not served): a plain panel that renders
// no page. It takes the file, counts its pages, and shows the file's name, the current page and the
// zoom; the page moves and the zoom act on that state as the viewer's would.
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Media;

namespace MoonPdfLib
{
    public enum ViewType
    {
        SinglePage,
        Facing
    }

    public class MoonPdfPanel : UserControl
    {
        private readonly TextBlock text = new TextBlock { FontSize = 16 };
        private string file;
        private int page = 1;
        private double zoom = 1;
        private ViewType viewType = ViewType.SinglePage;

        public MoonPdfPanel()
        {
            Content = new ScrollViewer { Content = text, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto };
        }

        public int TotalPages { get; private set; }

        public ViewType ViewType
        {
            get { return viewType; }
            set { viewType = value; Show(); }
        }

        /// <summary>Opens the file; its pages are the page objects it holds ("/Type /Page").</summary>
        public void OpenFile(string pdfFilename, string password)
        {
            file = pdfFilename;
            string pdf = Encoding.GetEncoding(28591).GetString(File.ReadAllBytes(pdfFilename));
            TotalPages = Math.Max(1, Regex.Matches(pdf, @"/Type\s*/Page(?![a-zA-Z])").Count);
            GotoPage(1);
        }

        public int GetCurrentPageNumber()
        {
            return page;
        }

        public void GotoPage(int pageNumber)
        {
            page = Math.Max(1, Math.Min(TotalPages, pageNumber));
            Show();
        }

        public void GotoFirstPage()
        {
            GotoPage(1);
        }

        public void GotoNextPage()
        {
            GotoPage(page + (viewType == ViewType.Facing ? 2 : 1));
        }

        public void GotoLastPage()
        {
            GotoPage(TotalPages);
        }

        public void ZoomIn()
        {
            zoom *= 1.25;
            Show();
        }

        public void ZoomOut()
        {
            zoom /= 1.25;
            Show();
        }

        /// <summary>The zoom at which a page fills the panel's height: here the panel shows one page at 1.</summary>
        public void ZoomToHeight()
        {
            zoom = 1;
            Show();
        }

        private void Show()
        {
            text.LayoutTransform = new ScaleTransform(zoom, zoom);
            string pages = viewType == ViewType.Facing && page < TotalPages ? page + "-" + (page + 1) : page.ToString();
            text.Text = string.Format("{0}\n{1} / {2}", Path.GetFileName(file), pages, TotalPages);
        }
    }
}
