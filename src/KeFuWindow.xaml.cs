/*
 * Shows customer-service contact details taken from Config.LoginData: the QQ and Weixin
 * identifiers as text, plus two images loaded from stored URI strings.
 */
using lorlatra.tools;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Media.TextFormatting;


namespace lorlatra
{
    /// <summary>
    /// KeFuWindow.xaml 的交互逻辑
    /// </summary>
    public partial class KeFuWindow : Window
    {
        public KeFuWindow()
        {
			InitializeComponent();
			this.MouseDown += (x, y) =>
			{
				if (y.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
				{
					this.DragMove();
				}
			};
		}

        private void CloseButtonDown(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			this.tbQQ.Text = "QQ号：" + Config.LoginData.serviceQQ;
			this.tbWeixin.Text = "微信号：" + Config.LoginData.serviceWx;
            // new Uri throws if the stored string isn't a valid absolute URI, and Config.LoginData
            // must already be set when this window loads.
            igWeixin.Source = new BitmapImage(new Uri(Config.LoginData.serviceCode));
			igQQ.Source = new BitmapImage(new Uri(Config.LoginData.serviceQQCode));

		}

	}
}
