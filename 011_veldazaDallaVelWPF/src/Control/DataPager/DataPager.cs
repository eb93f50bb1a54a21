using System;
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.WPF.Control.DataPager
{
    /// <summary>The page a pager moved to (1-based).</summary>
    public class PageChangedEventArgs : EventArgs
    {
        public PageChangedEventArgs(int currentPageIndex)
        {
            CurrentPageIndex = currentPageIndex;
        }

        public int CurrentPageIndex { get; private set; }
    }

    /// <summary>
    /// Pages through TotalCount items, PageSize a page: its two buttons move PageIndex (1-based) one
    /// page back or on and raise PageChanged; setting TotalCount or PageIndex from code only shows them.
    /// </summary>
    public class DataPager : StackPanel
    {
        private readonly Button previous = new Button { Content = "上一页", Margin = new Thickness(4, 0, 4, 0) };
        private readonly Button next = new Button { Content = "下一页", Margin = new Thickness(4, 0, 4, 0) };
        private readonly TextBlock text = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
        private int totalCount;
        private int pageIndex = 1;

        public DataPager()
        {
            Orientation = Orientation.Horizontal;
            previous.Click += (s, e) => MoveTo(pageIndex - 1);
            next.Click += (s, e) => MoveTo(pageIndex + 1);
            Children.Add(previous);
            Children.Add(text);
            Children.Add(next);
            Show();
        }

        public event EventHandler<PageChangedEventArgs> PageChanged;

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
                Show();
            }
        }

        public int PageIndex
        {
            get { return pageIndex; }
            set
            {
                pageIndex = value;
                Show();
            }
        }

        private void MoveTo(int page)
        {
            if (page < 1 || page > PageCount)
                return;
            PageIndex = page;
            PageChanged?.Invoke(this, new PageChangedEventArgs(page));
        }

        private void Show()
        {
            text.Text = pageIndex + " / " + PageCount;
            previous.IsEnabled = pageIndex > 1;
            next.IsEnabled = pageIndex < PageCount;
        }
    }
}
