/*
 * Wraps Windows registry access behind root keys named by strings. Each method maps its root name
 * through SetRootKey into the shared static rootkey, then reads, writes, creates or deletes under
 * the given subkey path. Most methods turn a failure into a default value, false or null.
 * SetRegVal rethrows instead, and SetRegSubKey shows a message box. eachForSubKey and eachForGet
 * walk a backslash-separated path one level at a time, creating each level, while eachForGetString
 * walks it read-only. ExecuteReg imports a .reg file by starting regedit from a separate STA
 * thread.
 */
using System.Windows;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace veldaza.DallaVel.WPF.Command
{
    /// <summary>
    ///  注册表操作类，暂时不需求
    /// </summary>
    public class RegistryEx
    {
        /// <summary>
        /// Shared by every method and overwritten on each call, so it holds only the root of the
        /// most recent call.
        /// </summary>
        static RegistryKey rootkey;
        private static RegistryKey SetRootKey(string RootKey)
        {
            // Matching ignores case, so "local_machine" selects HKEY_LOCAL_MACHINE. Any
            // unrecognised name falls back to CurrentUser.
            switch (RootKey.ToUpper())
            {
                case "CLASSES_ROOT": return Registry.ClassesRoot;
                case "CURRENT_USER": return Registry.CurrentUser;
                case "LOCAL_MACHINE": return Registry.LocalMachine;
                case "USERS": return Registry.Users;
                case "CURRENT_CONFIG": return Registry.CurrentConfig;
                case "DYN_DATA": return Registry.DynData;
                case "PERFORMANCE_DATA": return Registry.PerformanceData;
                default: return Registry.CurrentUser;
            }
        }

        /// <summary>
        ///  读取注册表键值
        /// </summary>
        /// <param name="RootKey">根注册表</param>
        /// <param name="keypath">路径</param>
        /// <param name="keyname">注册表KEY</param>
        /// <param name="def">缺省数据</param>
        /// <returns>返回注册表中的数据</returns>
        public static string GetRegVal(string RootKey, string keypath, string keyname, string def)
        {
            try
            {
                rootkey = SetRootKey(RootKey);
                // If keypath does not exist, OpenSubKey returns null and the next call lands in
                // the catch. def is therefore returned for a missing key as well as for a missing
                // value.
                RegistryKey myKey = rootkey.OpenSubKey(keypath);
                return myKey.GetValue(keyname, def).ToString();
            }
            catch
            {
                return def;

            }
        }
        /// <summary>
        ///  设置注册表键值对
        /// </summary>
        /// <param name="RootKey">根注册表</param>
        /// <param name="keypath"></param>
        /// <param name="keyname"></param>
        /// <param name="keyval"></param>
        /// <returns></returns>
        public static bool SetRegVal(string RootKey, string keypath, string keyname, string keyval)
        {
            try
            {
                rootkey = SetRootKey(RootKey);
                // Opens the key writable. Errors such as a missing key or denied access reach the
                // caller.
                RegistryKey myKey = rootkey.OpenSubKey(keypath, true);
                myKey.SetValue(keyname, keyval);

                return true;
            }
            catch
            {
                throw;

            }
        }
        /// <summary>
        ///  创建注册表子项
        /// </summary>
        /// <param name="RootKey">根注册表</param>
        /// <param name="keypath"></param>
        /// <param name="keyname"></param>
        /// <returns></returns>
        public static bool SetRegSubKey(string RootKey, string keypath, string keyname)
        {
            try
            {
                rootkey = SetRootKey(RootKey);
                // Any failure, including a missing parent key, shows a message box and returns
                // false.
                RegistryKey myKey = rootkey.OpenSubKey(keypath, true);
                myKey.CreateSubKey(keyname);

                return true;
            }
            catch (Exception)
            {
                MessageBox.Show("应用程序需要访问注册表，请以管理员身份运行。");
                return false;
            }
        }

        /// <summary>
        /// 按路径增加子项
        /// </summary>
        /// <param name="RootKey">根注册表</param>
        /// <param name="path">路径</param>
        /// <param name="valuename">值</param>
        /// <param name="Value">值</param>
        /// <returns></returns>
        public static bool eachForSubKey(string RootKey, string path, string valuename, string Value)
        {
            try
            {
                // Example: "A\B\C" creates A under the root, opens A to create B, opens A\B to
                // create C, and finally writes the value into A\B\C.
                string[] str = path.Split('\\');
                if (str.Length > 0)
                {
                    string subKeyName = str[0];
                    string final = str[0];
                    rootkey = SetRootKey(RootKey);
                    rootkey.CreateSubKey(final);
                    RegistryKey sKey = null;
                    for (int i = 1; i < str.Length; i++)
                    {
                        sKey = rootkey.OpenSubKey(subKeyName, true);
                        subKeyName = subKeyName + "\\" + str[i];
                        final = str[i];
                        sKey.CreateSubKey(final);

                    }
                    // sKey stays null for a single-level path such as "A". In that case A is
                    // created, but no value is written and false is returned.
                    if (sKey != null)
                    {
                        sKey = rootkey.OpenSubKey(subKeyName, true);
                        sKey.SetValue(valuename, Value);
                        return true;
                    }
                }
            }
            catch (Exception)
            {
                return false;

            }
            return false;

        }

        /// <summary>
        /// 按路径查询子项
        /// </summary>
        /// <param name="RootKey">根注册表</param>
        /// <param name="path">路径</param>
        /// <param name="valuename">值</param>
        /// <returns></returns>
        public static bool eachForGet(string RootKey, string path, string valuename)
        {
            try
            {
                string[] str = path.Split('\\');
                if (str.Length > 0)
                {
                    string subKeyName = str[0];
                    string final = str[0];
                    rootkey = SetRootKey(RootKey);
                    // As in eachForSubKey, every level of the path is created as a side effect
                    // before the value is read.
                    rootkey.CreateSubKey(final);
                    RegistryKey sKey = null;
                    for (int i = 1; i < str.Length; i++)
                    {
                        sKey = rootkey.OpenSubKey(subKeyName, true);
                        subKeyName = subKeyName + "\\" + str[i];
                        final = str[i];
                        sKey.CreateSubKey(final);

                    }
                    if (sKey != null)
                    {
                        sKey = rootkey.OpenSubKey(subKeyName, true);
                        Object obj_returnvalue = sKey.GetValue(valuename);

                        // The stored value must parse as a boolean, such as "True" or "false" in
                        // any case. A missing value or other text ends in the catch and returns
                        // false.
                        if (bool.Parse(obj_returnvalue.ToString()))
                        { return true; }
                        else
                        { return false; }
                    }
                }
            }
            catch (Exception)
            {
                return false;

            }
            return false;

        }
        /// <summary>
        /// 根据路径获取String注册表
        /// </summary>
        /// <param name="RootKey"></param>
        /// <param name="path"></param>
        /// <param name="valuename"></param>
        /// <returns></returns>
        public static string eachForGetString(string RootKey, string path, string valuename)
        {
            try
            {
                string[] str = path.Split('\\');
                if (str.Length > 0)
                {
                    string subKeyName = str[0];
                    string final = str[0];
                    rootkey = SetRootKey(RootKey);
                    // This walk opens keys read-only and creates nothing. A missing level ends in
                    // the catch and returns an empty string, and so does a single-level path.
                    rootkey.OpenSubKey(final);

                    RegistryKey sKey = null;
                    for (int i = 1; i < str.Length; i++)
                    {
                        sKey = rootkey.OpenSubKey(subKeyName);
                        subKeyName = subKeyName + "\\" + str[i];
                        final = str[i];
                        sKey.OpenSubKey(final);

                    }
                    if (sKey != null)
                    {
                        sKey = rootkey.OpenSubKey(subKeyName);
                        Object obj_returnvalue = sKey.GetValue(valuename);

                        // A missing value makes GetValue return null, which also ends in the catch
                        // with an empty string.
                        return obj_returnvalue.ToString();

                    }
                }
            }
            catch (Exception)
            {
                return "";

            }
            return "";

        }
        /// <summary>
        ///  创建注册表项
        /// </summary>
        /// <param name="RootKey">根注册表</param>
        /// <param name="keypath">路径</param>
        /// <returns></returns>
        public static RegistryKey CreateRegKey(string RootKey, string keypath)
        {
            try
            {
                rootkey = SetRootKey(RootKey);
                // CreateSubKey opens the key if it already exists and creates any missing
                // intermediate levels. A null result signals a failure.
                return rootkey.CreateSubKey(keypath);
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        ///  删除注册表子项
        /// </summary>
        /// <param name="RootKey">根注册表</param>
        /// <param name="keypath">路径</param>
        /// <returns></returns>
        public static bool DelRegSubKey(string RootKey, string keypath)
        {
            try
            {
                rootkey = SetRootKey(RootKey);
                // DeleteSubKey fails for a key that still has subkeys, which returns false here.
                // DelRegSubKeyTree removes the whole branch instead.
                rootkey.DeleteSubKey(keypath);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        ///  删除注册表子项及其下所有项
        /// </summary>
        /// <param name="RootKey">根注册表</param>
        /// <param name="keypath">路径</param>
        /// <returns></returns>
        public static bool DelRegSubKeyTree(string RootKey, string keypath)
        {
            try
            {
                rootkey = SetRootKey(RootKey);
                rootkey.DeleteSubKeyTree(keypath);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        ///  删除注册表键值
        /// </summary>
        /// <param name="RootKey">根注册表</param>
        /// <param name="keypath">路径</param>
        /// <param name="keyname"></param>
        /// <returns></returns>
        public static bool DelRegKeyVal(string RootKey, string keypath, string keyname)
        {
            try
            {
                rootkey = SetRootKey(RootKey);
                RegistryKey myKey = rootkey.OpenSubKey(keypath, true);
                myKey.DeleteValue(keyname);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static void ExecuteReg(string regPath)
        {
            // The file check and the process start run on a new STA thread, so the method returns
            // at once and regedit is not waited for. Quoting keeps a path with spaces together as
            // one argument, and /s imports without a confirmation prompt.
            Thread newThread = new Thread(() =>
            {
                #region 执行注册表
                if (File.Exists(regPath))
                {
                    regPath = "\"" + regPath + "\"";
                    Process p = Process.Start("regedit", $"/s  {regPath}");
                }
                #endregion
            });
            newThread.SetApartmentState(ApartmentState.STA);
            newThread.Start();
        }
    }
}
