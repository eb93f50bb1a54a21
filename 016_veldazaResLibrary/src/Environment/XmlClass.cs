/*
 * Keeps the play history, Globals.initdata.listFileModel, in a binary file at Globals.historyXml
 * using ssk.Serializer.Binary. GetLocalVirtual loads it. AddXml and DelXml change the in-memory
 * list and rewrite the whole file through Save, and DelallXml clears both the list and the file.
 * Failures are logged with Common.SaveLog and reported as an empty list or false.
 */
using System;
using System.Linq;


namespace veldaza.ResLibrary.Environment
{
    public class XmlClass
    {

        public static System.Collections.ObjectModel.ObservableCollection<FileModel> GetLocalVirtual()
        {
            try
            {
                if (System.IO.File.Exists(Globals.historyXml))
                {
                    // A missing file gives an empty list, and a corrupt file is logged and also
                    // gives an empty list. A file holding some other type gives null through the
                    // as-cast.
                    var result = ssk.Serializer.Binary.BinaryDeserialize(System.IO.File.ReadAllBytes(Globals.historyXml));

                    return result as System.Collections.ObjectModel.ObservableCollection<FileModel>;
                }
                else
                    return new System.Collections.ObjectModel.ObservableCollection<FileModel>();
            }
            catch (System.Exception ex)
            {
                Control.Common.SaveLog(string.Format("{0}\r\n{1}", ex.Message, ex.InnerException));
                return new System.Collections.ObjectModel.ObservableCollection<FileModel>();
            }
        }

        public static bool DelallXml()
        {
            try
            {
                // The in-memory list is cleared even if deleting the file then fails.
                Globals.initdata.listFileModel.Clear();
                if (System.IO.File.Exists(Globals.historyXml))
                    System.IO.File.Delete(Globals.historyXml);

                return true;
            }
            catch (System.Exception ex)
            {
                Control.Common.SaveLog(string.Format("{0}\r\n{1}", ex.Message, ex.InnerException));
            }

            return false;
        }

        /// <summary>
        /// 将已有资源同历史记录xml保存
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool AddXml(String path)
        {
            try
            {
                // The name is the text after the last backslash, so "D:\res\a.jgr" gives "a.jgr".
                // Entries are matched by this name, so same-named files in different folders share
                // one entry.
                String fileName = path.Substring(path.LastIndexOf("\\") + 1);
                FileModel fm = null;
                fm = Globals.initdata.listFileModel.FirstOrDefault(p => p.name == fileName);
                if (fm != null)
                {
                    // An existing entry is only flagged active; other flags stay as they are and
                    // nothing is saved.
                    fm.Action_Res = true;
                    return true;
                }
                else
                {
                    foreach (var item in Globals.initdata.listFileModel)
                    {
                        // Leaves exactly one active entry: all flags are cleared, the new entry is
                        // added with Action_Res true, and the file is rewritten.
                        item.Action_Res = false;
                    }
                    Globals.initdata.listFileModel.Add(new FileModel { name = fileName, filePath = path, Action_Res = true });
                    Save();
                    return true;
                }
            }
            catch (System.Exception ex)
            {
                Control.Common.SaveLog(string.Format("{0}\r\n{1}", ex.Message, ex.InnerException));
            }

            return false;
        }

        /// <summary>
        /// 保存资源列表
        /// </summary>
        private static void Save()
        {
            try
            {
                byte[] file = ssk.Serializer.Binary.BinarySerialize(Globals.initdata.listFileModel);

                // The old file is deleted before the new one is written, so a failure in between
                // leaves no history file. CreateDirectory does nothing if the folder already
                // exists.
                if (System.IO.File.Exists(Globals.historyXml))
                    System.IO.File.Delete(Globals.historyXml);

                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Globals.historyXml));
                System.IO.File.WriteAllBytes(Globals.historyXml, file);
            }
            catch (System.Exception ex)
            {
                Control.Common.SaveLog(string.Format("{0}\r\n{1}", ex.Message, ex.InnerException));
                // Rethrown after logging, so AddXml and DelXml catch it and return false.
                throw ex;
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="Name"></param>
        /// <returns></returns>
        public static bool DelXml(String Name)
        {
            try
            {
                FileModel fm = null;
                fm = Globals.initdata.listFileModel.FirstOrDefault(p => p.name == Name);
                if (fm != null)
                {
                    Globals.initdata.listFileModel.Remove(fm);
                }
                // Saved even when no entry matched, so the file always matches the in-memory list.
                Save();
                return true;
            }
            catch (System.Exception ex)
            {
                Control.Common.SaveLog(string.Format("{0}\r\n{1}", ex.Message, ex.InnerException));
                return false;
            }

        }


    }
}
