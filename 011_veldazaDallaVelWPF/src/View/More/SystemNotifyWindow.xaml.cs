/*
 * Shows the given list of notification models in a list box, and its close button closes the
 * window through CloseWindow.
 */
using veldaza.DallaVel.WPF.Model.Notify;
using veldaza.UILibrary.Controls;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace veldaza.DallaVel.WPF.View.More
{
	/// <summary>
	/// SystemNotifyWindow.xaml 的交互逻辑
	/// </summary>
	public partial class SystemNotifyWindow : CustomerWindow
	{
		public SystemNotifyWindow(List<NotifyModel> notyfyList)
		{
			this.InitializeComponent();
			listboxNotify.ItemsSource = notyfyList;
		}

		private void Close_Click(object sender, RoutedEventArgs e)
        {
			this.CloseWindow();
		}
	}
}
