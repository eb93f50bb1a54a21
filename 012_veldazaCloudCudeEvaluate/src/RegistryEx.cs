/*
 * Static helpers that read, write, create and delete Windows registry keys and values, plus a
 * silent import of a .reg file. Each registry method turns a root name into a base key through
 * SetRootKey, stores it in the shared static rootkey, then opens or creates a subkey path under
 * it. Most failures are caught and reported as a default value, false or null. SetRegVal is the
 * exception because it rethrows, and SetRegSubKey also shows a message box.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;
using Microsoft.Win32;

namespace veldaza.CloudCude.Evaluate
{
    public class RegistryEx
    {
        /// <summary>
        /// Every registry method overwrites this before use, so it only carries the base key chosen
        /// by the latest call.
        /// </summary>
        private static RegistryKey rootkey;

        //创建基底
        private static RegistryKey SetRootKey(string RootKey)
        {
            // Matching is case-insensitive, so "local_machine" selects LocalMachine. Any
            // unrecognized name falls back to CurrentUser, and a null name throws, which each
            // caller's try block catches.
            switch (RootKey.ToUpper())
            {
                case "CLASSES_ROOT":
                    return Registry.ClassesRoot;
                case "CURRENT_USER":
                    return Registry.CurrentUser;
                case "LOCAL_MACHINE":
                    return Registry.LocalMachine;
                case "USERS":
                    return Registry.Users;
                case "CURRENT_CONFIG":
                    return Registry.CurrentConfig;
                case "DYN_DATA":
                    return Registry.DynData;
                case "PERFORMANCE_DATA":
                    return Registry.PerformanceData;
                default:
                    return Registry.CurrentUser;
            }
        }

        //从注册表获取键值
        public static string GetRegVal(string RootKey, string keypath, string keyname, string def)
        {
            try
            {
                rootkey = SetRootKey(RootKey);
                // A missing subkey makes OpenSubKey return null and the call chain throw, so the
                // catch returns def. A missing value returns def through GetValue itself.
                return rootkey.OpenSubKey(keypath).GetValue(keyname, def).ToString();
            }
            catch
            {
                return def;
            }
        }

        //向注册表写入键值
        public static bool SetRegVal(string RootKey, string keypath, string keyname, string keyval)
        {
            try
            {
                rootkey = SetRootKey(RootKey);
                rootkey.OpenSubKey(keypath, true).SetValue(keyname, keyval);
                return true;
            }
            catch
            {
                // Rethrowing means callers see the exception, so this method only ever returns
                // true.
                throw;
            }
        }

        //在注册表中创建子项
        public static bool SetRegSubKey(string RootKey, string keypath, string keyname)
        {
            try
            {
                rootkey = SetRootKey(RootKey);
                rootkey.OpenSubKey(keypath, true).CreateSubKey(keyname);
                return true;
            }
            catch (Exception)
            {
                // Any failure, not just a permission error, shows this prompt and returns false.
                MessageBox.Show("应用程序需要访问注册表，请以管理员身份运行。");
                return false;
            }
        }

        /// <summary>
        /// 遍历 创建路径并写入键值
        /// </summary>
        /// <param name="RootKey"></param>
        /// <param name="path">注册表路径</param>
        /// <param name="valuename">键值</param>
        /// <param name="Value">value</param>
        /// <returns></returns>
        public static bool eachForSubKey(string RootKey, string path, string valuename, string Value)
        {
            try
            {
                RegistryKey rk = null;
                string[] array_val = path.Split('\\');
                if (array_val.Length != 0)
                {
                    string rs = array_val[0];
                    string s = array_val[0];
                    rootkey = SetRootKey(RootKey);
                    rootkey.CreateSubKey(s);
                    // Walks the path one segment at a time, opening each parent for writing and
                    // creating its child, so every level exists afterwards. For A\B\C it creates
                    // A, then B under A, then C under A\B, and finally writes the value into
                    // A\B\C.
                    for (int i = 1; i < array_val.Length; i++)
                    {
                        rk = rootkey.OpenSubKey(rs, true);
                        rs = rs + "\\" + array_val[i];
                        s = array_val[i];
                        rk.CreateSubKey(s);
                    }
                    // rk stays null when the path has a single segment, so that key is created but
                    // no value is written and the method returns false.
                    if (rk != null)
                    {
                        rk = rootkey.OpenSubKey(rs, true);
                        rk.SetValue(valuename, Value);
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
        /// 遍历获取键值
        /// </summary>
        /// <param name="RootKey">基础键</param>
        /// <param name="path">路径</param>
        /// <param name="valuename">名称</param>
        /// <returns>返回获取到的值</returns>
        public static bool eachForGet(string RootKey, string path, string valuename)
        {
            try
            {
                RegistryKey rk = null;
                string[] array_val = path.Split('\\');
                if (array_val.Length != 0)
                {
                    string rs = array_val[0];
                    string s = array_val[0];
                    rootkey = SetRootKey(RootKey);
                    // Reading also creates any missing keys along the path, so this method writes
                    // to the registry even when the value is absent.
                    rootkey.CreateSubKey(s);
                    for (int i = 1; i < array_val.Length; i++)
                    {
                        rk = rootkey.OpenSubKey(rs, true);
                        rs = rs + "\\" + array_val[i];
                        s = array_val[i];
                        rk.CreateSubKey(s);
                    }
                    if (rk != null)
                    {
                        rk = rootkey.OpenSubKey(rs, true);
                        // The stored value is converted from its text, so "True" or "false" both
                        // parse. A missing value or any other text throws, and the catch returns
                        // false.
                        return Convert.ToBoolean(rk.GetValue(valuename).ToString());
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return false;
        }

        //创建注册表项
        public static RegistryKey CreateRegKey(string RootKey, string keypath)
        {
            try
            {
                rootkey = SetRootKey(RootKey);
                // CreateSubKey opens the key if it already exists and creates it otherwise; any
                // failure yields null.
                return rootkey.CreateSubKey(keypath);
            }
            catch
            {
                return null;
            }
        }

        //删除注册表子项(该子项不能有任何子项)
        public static bool DelRegSubKey(string RootKey, string keypath)
        {
            try
            {
                rootkey = SetRootKey(RootKey);
                // DeleteSubKey fails when the key has subkeys, which is reported as false;
                // DelRegSubKeyTree below removes the whole tree instead.
                rootkey.DeleteSubKey(keypath);
                return true;
            }
            catch
            {
                return false;
            }
        }

        //删除注册表子树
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

        //删除注册表键值
        public static bool DelRegKeyVal(string RootKey, string keypath, string keyname)
        {
            try
            {
                rootkey = SetRootKey(RootKey);
                rootkey.OpenSubKey(keypath, true).DeleteValue(keyname);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static void ExecuteReg(string regPath)
        {
            // The file check and the regedit launch run on a separate STA thread, so this method
            // returns at once without waiting for the import or reporting whether it ran.
            Thread thread = new Thread(() =>
            {
                if (File.Exists(regPath))
                {
                    // Quoting keeps a path with spaces together as one argument, and /s makes
                    // regedit import without asking for confirmation.
                    regPath = "\"" + regPath + "\"";
                    System.Diagnostics.Process.Start("regedit",
                        string.Format("/s  {0}",
                            regPath));
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }
    }
}
