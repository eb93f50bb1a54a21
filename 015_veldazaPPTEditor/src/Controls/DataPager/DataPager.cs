/*
 * A paging bar: four buttons move through the pages of a list, and a label shows where it is. The
 * owner calls SetPage after each load to set the current page and the page count. A click goes
 * through MoveTo, which drops targets that are out of range or unchanged; otherwise it raises
 * PageChanging, updates PageIndex, then raises PageChanged. The label stays empty until SetPage is
 * first called.
 */
using System;
using System.Windows.Forms;

namespace veldaza.PPTEditor.Controls.DataPager
{
    public class PageChangingEventArgs : EventArgs
    {
        public int OldPageIndex { get; set; }

        public int NewPageIndex { get; set; }
    }

    public class PageChangedEventArgs : EventArgs
    {
        public int PageIndex { get; set; }
    }

    /// <summary>
    /// The pages of a list: first, previous, next and last, and where it is ("第 2/5 页，共 42 条").
    /// A move raises PageChanging, then PageChanged with the page (from 1) to show.
    /// </summary>
    public class DataPager : UserControl
    {
        private readonly Button btnFirst = new Button { Name = "btnFirst", Text = "首页" };
        private readonly Button btnPrevious = new Button { Name = "btnPrevious", Text = "上一页" };
        private readonly Label lblPage = new Label { Name = "lblPage", AutoSize = true, Padding = new Padding(0, 6, 0, 0) };
        private readonly Button btnNext = new Button { Name = "btnNext", Text = "下一页" };
        private readonly Button btnLast = new Button { Name = "btnLast", Text = "末页" };

        public event PageChangingRouteEventHandler PageChanging;

        public event PageChangedRouteEventHandler PageChanged;

        /// <summary>
        /// Pages count from 1; with the starting count of 1, every button does nothing until
        /// SetPage is called.
        /// </summary>
        public int PageIndex { get; private set; } = 1;

        public int PageCount { get; private set; } = 1;

        public DataPager()
        {
            Height = 32;
            var panel = new FlowLayoutPanel { Dock = DockStyle.Fill };
            panel.Controls.AddRange(new Control[] { btnFirst, btnPrevious, lblPage, btnNext, btnLast });
            Controls.Add(panel);
            btnFirst.Click += (sender, e) => MoveTo(1);
            btnPrevious.Click += (sender, e) => MoveTo(PageIndex - 1);
            btnNext.Click += (sender, e) => MoveTo(PageIndex + 1);
            btnLast.Click += (sender, e) => MoveTo(PageCount);
        }

        /// <summary>Shows that the list is at page pageIndex of total items, pageSize a page.</summary>
        public void SetPage(int pageIndex, int total, int pageSize)
        {
            PageIndex = pageIndex;
            // Rounds up: 42 items at 10 a page gives (42 + 9) / 10 = 5 pages, while 0 items gives
            // 0, which is raised to 1 page.
            PageCount = Math.Max(1, (total + pageSize - 1) / pageSize);
            lblPage.Text = string.Format("第 {0}/{1} 页，共 {2} 条", PageIndex, PageCount, total);
        }

        private void MoveTo(int pageIndex)
        {
            // On page 1, 上一页 asks for page 0 and 首页 for page 1, and both end here without raising
            // an event.
            if (pageIndex < 1 || pageIndex > PageCount || pageIndex == PageIndex)
                return;
            // Raised while PageIndex still holds the old page; the args offer no way to stop the
            // move.
            PageChanging?.Invoke(this, new PageChangingEventArgs { OldPageIndex = PageIndex, NewPageIndex = pageIndex });
            PageIndex = pageIndex;
            PageChanged?.Invoke(this, new PageChangedEventArgs { PageIndex = pageIndex });
        }
    }
}
