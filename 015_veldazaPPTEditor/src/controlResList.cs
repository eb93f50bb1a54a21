/*
 * Lists the resource library's items, 10 a page, for insertion into a slide. The type buttons, the
 * two major boxes, the keyword and the public box feed Search, which asks the server for one page
 * and for the total, then hands the total to the pager; each pager move calls Search again. Adding
 * an item checks the licence when its type needs one. A finished cached copy is then inserted at
 * once; otherwise a download is queued, and its completion, matched by downloadingId, runs Insert
 * on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using veldaza.Communication;
using veldaza.PPTEditor.Controls.DataPager;
using veldaza.ResLibrary;
using veldaza.ResLibrary.Control;
using veldaza.ResLibrary.Interface;
using veldaza.ResLibrary.Model;

namespace veldaza.PPTEditor
{
    /// <summary>
    /// The platform library's resources (in frmResList) by type, major and keyword, a page at a
    /// time (SearchParam). The chosen one is downloaded into the cache (DownloadPool) and handed to
    /// AddResource with its picture, or the default picture when it has none. As in the teacher
    /// client, a .jgr and the public Flash, video and Unity files need this device's licence: without
    /// it the licence window (Authorization) opens first.
    /// </summary>
    public class controlResList : UserControl
    {
        private const int PageSize = 10;

        private readonly FlowLayoutPanel panelTypes = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 30 };
        private readonly ComboBox cbMajor = new ComboBox { Name = "cbMajor", DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "Name", Width = 140 };
        private readonly ComboBox cbMajor2 = new ComboBox { Name = "cbMajor2", DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "Name", Width = 140 };
        private readonly TextBox txtKeyword = new TextBox { Name = "txtKeyword", Width = 140 };
        private readonly CheckBox chkPublic = new CheckBox { Name = "chkPublic", Text = "公共资源", AutoSize = true };
        private readonly Button btnSearch = new Button { Name = "btnSearch", Text = "搜索" };
        private readonly ListView lvResources = new ListView { Name = "lvResources", Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false };
        private readonly DataPager pager = new DataPager { Name = "pager", Dock = DockStyle.Bottom };
        private readonly Label lblStatus = new Label { Name = "lblStatus", Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
        private readonly Button btnAdd = new Button { Name = "btnAdd", Text = "插入到PPT", Dock = DockStyle.Right, Width = 100 };

        /// <summary>
        /// The Restype name of the chosen type button; empty means all types, matching the 全部
        /// button's Tag.
        /// </summary>
        private string resType = "";

        /// <summary>The resource being downloaded to be added; 0 when none.</summary>
        private int downloadingId;

        public event PPTViewer.OnAddResource AddResource;

        public controlResList()
        {
            // 全部 goes first with an empty type, then one button for each Restype value except
            // other, each tagged with the value's name.
            panelTypes.Controls.Add(TypeButton("全部", ""));
            foreach (Restype type in Enum.GetValues(typeof(Restype)))
            {
                if (type != Restype.other)
                    panelTypes.Controls.Add(TypeButton(type.ToString(), type.ToString()));
            }
            var panelSearch = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 32 };
            panelSearch.Controls.AddRange(new Control[] { cbMajor, cbMajor2, txtKeyword, chkPublic, btnSearch });
            var panelAdd = new Panel { Dock = DockStyle.Bottom, Height = 30 };
            panelAdd.Controls.AddRange(new Control[] { lblStatus, btnAdd });
            lvResources.Columns.Add("名称", 320);
            lvResources.Columns.Add("类型", 80);
            lvResources.Columns.Add("大小", 100);
            // The Fill list is added first, so it is docked last and takes whatever space the top
            // and bottom strips leave.
            Controls.AddRange(new Control[] { lvResources, pager, panelAdd, panelSearch, panelTypes });

            cbMajor.SelectedIndexChanged += (sender, e) =>
            {
                // Refills the second box with a 全部 entry and the children of the chosen major,
                // then selects 全部 so the second level starts unfiltered.
                cbMajor2.Items.Clear();
                cbMajor2.Items.Add(new VECMajorsModel { Name = "全部" });
                cbMajor2.Items.AddRange(((VECMajorsModel)cbMajor.SelectedItem).Children.ToArray());
                cbMajor2.SelectedIndex = 0;
            };
            btnSearch.Click += (sender, e) => Search(1);
            // A pager move reloads that page from the server; Search then calls SetPage, which
            // also refreshes the page count.
            pager.PageChanged += (sender, e) => Search(e.PageIndex);
            btnAdd.Click += btnAdd_Click;
            lvResources.DoubleClick += btnAdd_Click;
            // A static event: every download the pool finishes reaches this handler, which keeps
            // only the one this list is waiting for.
            DownloadPool.DownloadCompleted += DownloadPool_DownloadCompleted;
        }

        private RadioButton TypeButton(string text, string type)
        {
            var button = new RadioButton { Text = text, Tag = type, AutoSize = true };
            // CheckedChanged also fires on the button that loses the check. Only the newly checked
            // button with a different type searches, and the type test also prevents a second
            // search when SetResTypeChecked has already set resType.
            button.CheckedChanged += (sender, e) =>
            {
                if (button.Checked && type != resType)
                {
                    resType = type;
                    Search(1);
                }
            };
            return button;
        }

        /// <summary>Loads the majors of the library (the top ones, each with those under it).</summary>
        public void LoadMajors()
        {
            // Reads one flat list of all majors (argument "0"); a null reply becomes an empty
            // list.
            List<VECMajorsModel> majors = TerminalPool.Read<List<VECMajorsModel>>(TerminalPool.CommandList["GetVECMajorsList"].SetValue("0")) ?? new List<VECMajorsModel>();
            foreach (VECMajorsModel major in majors)
            {
                // Builds the tree from the flat list: each major's Children are the majors whose
                // ParentId equals its Id, so a list of n majors is scanned n times.
                major.Children = new ObservableCollection<VECMajorsModel>(majors.Where(m => m.ParentId == major.Id));
            }
            cbMajor.Items.Clear();
            cbMajor.Items.Add(new VECMajorsModel { Name = "全部专业" });
            // Only top-level majors (ParentId 0) go into the first box, after a placeholder that
            // carries only a name.
            cbMajor.Items.AddRange(majors.Where(m => m.ParentId == 0).ToArray());
            // Selecting the placeholder raises SelectedIndexChanged, which fills the second box.
            cbMajor.SelectedIndex = 0;
        }

        /// <summary>Shows the first page of the resources of that type (a Restype name; "" for all).</summary>
        public void SetResTypeChecked(string resType)
        {
            // Set before the buttons are checked, so their handlers see no change of type and do
            // not search; the single search is the one below.
            this.resType = resType;
            foreach (RadioButton button in panelTypes.Controls)
            {
                button.Checked = (string)button.Tag == resType;
            }
            Search(1);
        }

        private void Search(int pageIndex)
        {
            SearchParam param = new SearchParam
            {
                keyWord = txtKeyword.Text.Trim(),
                resType = resType,
                majorid = MajorId(cbMajor),
                majorid2 = MajorId(cbMajor2),
                enterpriseId = Common.Globals.LoginUserInfo.EnterpriseId,
                pageIndex = pageIndex,
                pageSize = PageSize,
                isPublic = chkPublic.Checked
            };
            // The command takes these values by position, and the same array feeds both the page
            // query and the count query.
            string[] args = { param.majorid, param.majorid2, param.resType, param.enterpriseId.ToString(), param.keyWord, param.isPublic.ToString(), param.pageSize.ToString(), param.pageIndex.ToString() };
            List<VECResourcesInfo> resources = TerminalPool.Read<List<VECResourcesInfo>>(TerminalPool.CommandList["GetVECResources1"].SetValue(args)) ?? new List<VECResourcesInfo>();
            int count = TerminalPool.Read<int>(TerminalPool.CommandList["GetVECResourcesCount"].SetValue(args));

            lvResources.Items.Clear();
            foreach (VECResourcesInfo info in resources)
            {
                lvResources.Items.Add(new ListViewItem(new[] { info.Name, info.ResType, veldaza.ResLibrary.Control.Common.GetBufferSize(info.Size) }) { Tag = info });
            }
            // For example, page 3 of a 42-item result shows 第 3/5 页，共 42 条.
            pager.SetPage(pageIndex, count, PageSize);
            lblStatus.Text = "";
        }

        private static string MajorId(ComboBox box)
        {
            return ((box.SelectedItem as VECMajorsModel)?.Id ?? 0).ToString();
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            if (lvResources.SelectedItems.Count == 0)
            {
                lblStatus.Text = "请选择要插入的资源。";
                return;
            }
            VECResourcesInfo info = (VECResourcesInfo)lvResources.SelectedItems[0].Tag;
            // The licence window opens only when this device is not licensed and the type needs a
            // licence; if the window closes with the device still unlicensed, nothing is added.
            if (!veldaza.ResLibrary.Globals.AuthValid && NeedsLicence(info.Type, chkPublic.Checked) && !Authorize())
                return;

            // A finished earlier download whose file still exists is inserted straight away, with
            // no new request.
            IResExtend item = DownloadPool.resExtendList.FirstOrDefault(r => r.Id == info.Id);
            if (item != null && item.Status == DownloadStatus.Complete && File.Exists(item.localPath))
            {
                Insert(item);
                return;
            }
            // An unfinished, failed or vanished entry is dropped first, so a fresh one with the
            // same Id can be queued.
            if (item != null)
                DownloadPool.Remove(item.Id);

            // Only the last requested resource is awaited: a second click before the first
            // download finishes replaces this Id, and the first download's completion is then
            // ignored.
            downloadingId = info.Id;
            lblStatus.Text = "正在下载：" + info.Name;
            // The file lands in the cache as name plus type, so Name Pump and Type .mp4 give
            // CachePath\Pump.mp4. Download hands the item to DownloadPool, and the public box sets
            // its recorded source.
            new ResExtend(new Security(veldaza.ResLibrary.Globals.SECURITY), new WebApiRequest())
            {
                Id = info.Id,
                Name = info.Name,
                Type = info.Type,
                PicturePath = info.PicturePath,
                MajorId = info.MajorId,
                MajorId2 = info.MajorId2,
                sourcestaus = chkPublic.Checked ? SourceStatus.PUBLIC : SourceStatus.PRIVATE
            }.Download(info.HttpPath, veldaza.ResLibrary.Globals.Config.CachePath + "\\" + info.Name + info.Type);
        }

        /// <summary>As the teacher client: an encrypted .jgr, and the public Flash, video and Unity files.</summary>
        private static bool NeedsLicence(string type, bool isPublic)
        {
            // && binds before ||, so a .jgr always needs the licence and the other three types
            // need it only when public: a private .mp4 gives false and a public one gives true.
            return type.Contains(".jgr") || isPublic && (type.Contains(".swf") || type.Contains(".mp4") || type.Contains(".unity3d"));
        }

        /// <summary>The device-licence window; true once this device is licensed.</summary>
        private static bool Authorize()
        {
            // The dialog's own result is not used; only whether the device is licensed afterwards
            // counts.
            new Authorization().ShowDialog();
            return veldaza.ResLibrary.Globals.AuthValid;
        }

        private void DownloadPool_DownloadCompleted(object sender, string args)
        {
            IResExtend item = (IResExtend)sender;
            // The event can arrive off the UI thread, so Insert is posted with BeginInvoke, which
            // needs the control's handle to exist.
            if (item.Id == downloadingId && IsHandleCreated)
                BeginInvoke(new Action(() => Insert(item)));
        }

        private void Insert(IResExtend item)
        {
            // Cleared first, so a later completion notice for the same item is not taken as
            // awaited.
            downloadingId = 0;
            lblStatus.Text = "";
            string picture = veldaza.ResLibrary.Globals.appCachePath + "\\defaultImage.png";
            if (!string.IsNullOrEmpty(item.PicturePath))
            {
                try
                {
                    // Keeps the part of the path after the last "/": a PicturePath ending
                    // /img/a.png gives appCachePath\a.png, and a path with no "/" is used whole.
                    string file = veldaza.ResLibrary.Globals.appCachePath + "\\" + item.PicturePath.Substring(item.PicturePath.LastIndexOf("/") + 1);
                    DownloadThumbnail.Download(item.PicturePath, file);
                    // Reached only when the thumbnail download did not throw; a failure is logged
                    // and the default picture is kept.
                    picture = file;
                }
                catch (Exception ex)
                {
                    veldaza.ResLibrary.Control.Common.SaveLog(string.Format("Message:{0}\r\nStackTrace:{1}", ex.Message, ex.StackTrace));
                }
            }
            // When the handler reports success, the hosting form gets DialogResult OK, which
            // closes it when it is shown as a dialog.
            if (AddResource != null && AddResource(item.localPath, picture))
                FindForm().DialogResult = DialogResult.OK;
        }
    }
}
