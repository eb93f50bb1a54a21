/*
 * Collects the hyperlinks in a .pptx file that point to existing local files. ReleasePPT unzips
 * the presentation into the temp folder. GetHyperList reads each slide's XML for a:hlinkClick
 * relationship ids. FillHyperName resolves those ids to targets through the matching .rels files.
 * PathConverter turns relative targets into full paths against the presentation's folder and drops
 * every entry whose file does not exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Web;
namespace veldaza.DallaVel.WPF.Command
{
    /// <summary>
    ///  ppt获取超链接帮助类，暂时不需求
    /// </summary>
    public class PPTHelper
    {
        public static readonly string appDataPathTemp = Path.GetTempPath();

        private string ReleasePPT(string path)
        {
            string tempPPtPath = "";
            ZipHelper zip = new ZipHelper();
            // The extraction folder is named after the file, so "C:\docs\a.pptx" unpacks into
            // "<temp>\a.pptx". A folder or file already using that name is deleted first.
            tempPPtPath = appDataPathTemp + path.Substring(path.LastIndexOf("\\") + 1);

            if (System.IO.Directory.Exists(tempPPtPath)) System.IO.Directory.Delete(tempPPtPath, true);
            if (System.IO.File.Exists(tempPPtPath)) System.IO.File.Delete(tempPPtPath);

            zip.UnZip(path, tempPPtPath, "", true);
            return tempPPtPath;
        }

        public IEnumerable<Info> GetHyperList(string pptFileName)
        {
            List<Info> list = new List<Info>();
            // Directory.GetFiles is not recursive, so the _rels subfolder is not read as a slide
            // here.
            string pptFilePath = ReleasePPT(pptFileName) + "\\ppt\\slides";
            string[] pptFiles = Directory.GetFiles(pptFilePath);
            XmlAttribute attr;
            foreach (string item in pptFiles)
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(item);

                XmlNodeList nodelist = doc.GetElementsByTagName("a:hlinkClick");
                foreach (XmlNode node in nodelist)
                {
                    // Each link records its slide file name and relationship id. Its Url is filled
                    // in later.
                    if ((attr = node.Attributes["r:id"]) != null)
                        list.Add(new Info { SlideName = item.Substring(item.LastIndexOf("\\") + 1), Id = attr.Value });
                }
            }

            FillHyperName(pptFilePath + "\\_rels", ref list);

            PathConverter(pptFileName.Substring(0, pptFileName.LastIndexOf("\\")), ref list);

            return list;
        }
        private void FillHyperName(string dir, ref List<Info> list)
        {
            XmlAttribute attr;
            XmlDocument doc;
            foreach (string item in Directory.GetFiles(dir))
            {
                doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(item);

                XmlNodeList nodelist = doc.GetElementsByTagName("Relationship");
                foreach (XmlNode node in nodelist)
                {
                    if ((attr = node.Attributes["Id"]) != null)
                    {
                        // A relationship fills a link only when both the Id and the slide name
                        // agree. For example, rId2 in slide1.xml.rels belongs to rId2 in
                        // slide1.xml. Targets are URL-decoded.
                        Info model = list.FirstOrDefault(a => a.Id == attr.Value && a.SlideName + ".rels" == item.Substring(item.LastIndexOf("\\") + 1));
                        if (model != null)
                            model.Url = HttpUtility.UrlDecode(node.Attributes["Target"].Value);
                    }
                }
            }
        }
        private void PathConverter(string pptDir, ref List<Info> list)
        {
            string currentDir = Directory.GetCurrentDirectory();
            // Switches the working directory to the presentation's folder so that FileInfo
            // resolves a relative target such as "media\clip.mp4" against it. The previous
            // directory is restored at the end.
            Directory.SetCurrentDirectory(pptDir);
            FileInfo fileInfo;
            foreach (Info item in list)
            {
                // A web address (http:, mailto: ...) is no local file: FileInfo refuses its format,
                // and the loop below drops it.
                if (!string.IsNullOrEmpty(item.Url) && !(Uri.TryCreate(item.Url, UriKind.Absolute, out Uri link) && !link.IsFile))
                {
                    fileInfo = new FileInfo(item.Url);
                    item.Url = fileInfo.FullName;
                }
            }
            // Walks backwards so RemoveAt does not shift entries still to be checked. Entries
            // without a Url are removed as well, because File.Exists returns false for null.
            for (int i = list.Count - 1; i >= 0; i--)
            {
                if (!File.Exists(list[i].Url))
                {
                    list.RemoveAt(i);
                }
            }
            Directory.SetCurrentDirectory(currentDir);
        }
        public class Info
        {
            public string SlideName { get; set; }
            public string Id { get; set; }
            public string Url { get; set; }
        }
    }
}
