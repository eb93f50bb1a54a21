/*
 * Lets the user pick the local folder used for cached resources. On opening, it copies
 * Globals.LocalFilePath into Globals.config.CacheResource and shows that path. Browsing only
 * changes the text box, and nothing is stored until the confirm button is pressed. Confirm writes
 * the text box value to the config and then to Globals.LocalFilePath. Errors in either handler are
 * written to the log4net "Error" logger instead of reaching the user.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using veldaza.DallaVel.WPF.Command;
using veldaza.DallaVel.WPF.View.Dialogs;
using ICSharpCode.SharpZipLib.Zip;
using veldaza.UILibrary.Controls;
using System.Security.Policy;
using log4net;

namespace veldaza.DallaVel.WPF.View.More
{
    /// <summary>
    /// Setting.xaml 的交互逻辑
    /// </summary>
    public partial class Setting : CustomerWindow
    {
        public Setting()
        {
            this.InitializeComponent();
            // Syncs the config from the current working path before displaying it, so the text box
            // starts with the path in use.
            Globals.config.CacheResource = Globals.LocalFilePath;
            this.txtConfig.Text = Globals.config.CacheResource;
        }

        /// <summary>
        /// 显示文件夹目录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnBrower_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
                System.Windows.Forms.DialogResult result = dialog.ShowDialog();
                // A cancelled or closed dialog leaves the text box unchanged.
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    string url = dialog.SelectedPath;
                    this.txtConfig.Text = url;
                }
            }
            catch (Exception ex)
            {
                log4net.ILog log = log4net.LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }


        }


        /// <summary>
        /// 保存文件目录地址
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSure_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The text is stored as typed, with no check that it is non-empty or that the
                // folder exists.
                Globals.config.CacheResource = this.txtConfig.Text;
                Globals.LocalFilePath = Globals.config.CacheResource;
                // After the two assignments both values hold the same string, and the window
                // closes when they match.
                if (Globals.config.CacheResource == Globals.LocalFilePath)
                {
                    this.Close();
                }
                else
                {
                    MessageBox.Show("修改目录失败");
                }
            }
            catch (Exception ex)
            {
                log4net.ILog log = log4net.LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
            
        }

        /// <summary>
        /// 窗口取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCance_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
