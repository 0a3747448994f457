/*
 * Shows the about page: on load it fills the version text from the running assembly and turns a
 * base64 QR code from the executable config into an image. The agreement and privacy handlers show
 * texts from the same config in a text window owned by this page's window, and do nothing while
 * that config is null. The update button asks the server for a version code and compares it with
 * the assembly's file version.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using lorlatra.tools;

namespace lorlatra.newPage
{
    /// <summary>
    /// PageAbout.xaml 的交互逻辑
    /// </summary>
    public partial class PageAbout : Page
    {
        public PageAbout()
        {
            InitializeComponent();
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.GoBack();
        }

        private void 使用条款_Click(object sender, MouseButtonEventArgs e)
        {
            if (Config.ExeConfig!=null)
            {
                TextWindow.Show("酷熊用户使用协议",Config.ExeConfig.useAgree,Window.GetWindow(this));
            }
        }

        private void 隐私政策_Click(object sender, MouseButtonEventArgs e)
        {
            if (Config.ExeConfig!=null)
            {
                TextWindow.Show("酷熊用户隐私协议",Config.ExeConfig.useSecret,Window.GetWindow(this));
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            SetVersionShow();
            LoadQd();
        }

        private void LoadQd()
        {
            var base64 = Config.ExeConfig.mobileAppQrcode;
            // Drops everything up to and including the first comma, so
            // "data:image/png;base64,AAAA" becomes "AAAA"; with no comma IndexOf gives -1 and the
            // whole string is kept.
            base64 = base64.Substring(base64.IndexOf(',') + 1);

            byte[] photo = Convert.FromBase64String(base64);
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            // The stream is set between BeginInit and EndInit so the bitmap is decoded from these
            // bytes.
            bitmap.StreamSource = new MemoryStream(photo);
            bitmap.EndInit();
            igQd.Source = bitmap;
        }

        private void SetVersionShow()
        {
            // This is the assembly version, while the update check compares the file version, so
            // the two can come from different attributes.
            Version v = Assembly.GetExecutingAssembly().GetName().Version;
            tbVersion.Text = v.ToString();
        }

        private void Update_Click(object sender, RoutedEventArgs e)
        {
            // The task is not awaited, so the click returns at once and the status text changes
            // when the request completes.
            loadVersionAsync();
        }

        private async Task loadVersionAsync()
        {
            // When the request fails the alert is shown and the shown status stays as it was.
            var back = await new ExeVersion().PostDataAsync();
            if (back.isFail)
            {
                AlertWindow.Show(back.msg,Window.GetWindow(this));
                return;
            }
            var localVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;

            // A plain string comparison, so any difference, not only a newer server version,
            // reports an update.
            if (back.data.versioncode!= localVersion)
            {
                tbUpInfo.Text = $"有可用的更新，请重启软件更新。";
            }
            else
            {
                tbUpInfo.Text = $"已是最新版本。";
            }
        }
    }
}
