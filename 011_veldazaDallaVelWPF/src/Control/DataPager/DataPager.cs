using System;
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.WPF.Control.DataPager
{
    /// <summary>
    /// The pager under a paged list: TotalCount items in pages of PageSize, PageIndex counted from 1.
    /// Its two buttons step a page back or on and raise PageChanged with the new page; setting
    /// TotalCount or PageIndex from code raises nothing.
    /// </summary>
    public class DataPager : StackPanel
    {
        private readonly Button previous = new Button { Content = "上一页", Margin = new Thickness(4) };
        private readonly Button next = new Button { Content = "下一页", Margin = new Thickness(4) };
        private readonly TextBlock text = new TextBlock { Margin = new Thickness(8, 4, 8, 4), VerticalAlignment = VerticalAlignment.Center };
        private int totalCount;
        private int pageIndex = 1;

        public DataPager()
        {
            Orientation = Orientation.Horizontal;
            previous.Click += (s, e) => Change(pageIndex - 1);
            next.Click += (s, e) => Change(pageIndex + 1);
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
                pageIndex = Math.Min(pageIndex, PageCount);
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

        private void Change(int page)
        {
            if (page < 1 || page > PageCount)
                return;
            PageIndex = page;
            PageChanged?.Invoke(this, new PageChangedEventArgs(page));
        }

        private void Show()
        {
            text.Text = string.Format("{0} / {1}", pageIndex, PageCount);
            previous.IsEnabled = pageIndex > 1;
            next.IsEnabled = pageIndex < PageCount;
        }
    }

    public class PageChangedEventArgs : EventArgs
    {
        public PageChangedEventArgs(int currentPageIndex)
        {
            CurrentPageIndex = currentPageIndex;
        }

        /// <summary>The page shown now, counted from 1.</summary>
        public int CurrentPageIndex { get; }
    }
}
