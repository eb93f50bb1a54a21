using System;
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.WPF.Control.DataPager
{
    /// <summary>The page the user moved to (counted from 1).</summary>
    public class PageChangedEventArgs : EventArgs
    {
        public PageChangedEventArgs(int currentPageIndex)
        {
            CurrentPageIndex = currentPageIndex;
        }

        public int CurrentPageIndex { get; private set; }
    }

    /// <summary>
    /// The pager under the resource and question lists: previous and next buttons around "page of
    /// pages". TotalCount (the rows of the whole query) and PageSize give the pages; PageIndex
    /// (from 1) is the page shown. Only the user's clicks raise PageChanged.
    /// </summary>
    public class DataPager : UserControl
    {
        private readonly Button btnPrevious = new Button { Content = "上一页" };
        private readonly Button btnNext = new Button { Content = "下一页" };
        private readonly TextBlock txtPage = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(8, 0, 8, 0) };
        private int totalCount;
        private int pageIndex = 1;

        public event EventHandler<PageChangedEventArgs> PageChanged;

        public DataPager()
        {
            btnPrevious.Click += (s, e) => MoveTo(pageIndex - 1);
            btnNext.Click += (s, e) => MoveTo(pageIndex + 1);
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(btnPrevious);
            panel.Children.Add(txtPage);
            panel.Children.Add(btnNext);
            Content = panel;
            Show();
        }

        /// <summary>Rows on one page.</summary>
        public int PageSize { get; set; } = 10;

        public int PageCount
        {
            get { return Math.Max(1, (totalCount + PageSize - 1) / PageSize); }
        }

        public int TotalCount
        {
            get { return totalCount; }
            set
            {
                totalCount = value;
                pageIndex = Math.Min(pageIndex, PageCount);
                Show();
            }
        }

        public int PageIndex
        {
            get { return pageIndex; }
            set
            {
                pageIndex = Math.Max(1, Math.Min(value, PageCount));
                Show();
            }
        }

        private void MoveTo(int index)
        {
            if (index < 1 || index > PageCount)
                return;
            PageIndex = index;
            PageChanged?.Invoke(this, new PageChangedEventArgs(index));
        }

        private void Show()
        {
            txtPage.Text = pageIndex + " / " + PageCount;
            btnPrevious.IsEnabled = pageIndex > 1;
            btnNext.IsEnabled = pageIndex < PageCount;
        }
    }
}
