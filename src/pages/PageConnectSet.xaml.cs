using System.Windows;
using System.Windows.Controls;
using lorlatra.tools;

namespace lorlatra.pages
{
    /// <summary>
    /// PageConnectSet.xaml 的交互逻辑
    /// </summary>
    public partial class PageConnectSet : Page
    {
        SettingInfo info = new SettingInfo();

        public PageConnectSet()
        {
            InitializeComponent();
            // Filled before it becomes the DataContext, so the bindings start with the saved
            // values.
            info.reConnct = Config.InfoConfig.reConnct;
            info.autoChangeIp = Config.InfoConfig.autoChangeIp;
            info.autoChangeIpTime = Config.InfoConfig.autoChangeIpTime;
            info.vpnType = Config.InfoConfig.vpnType;
            info.clearIE = Config.InfoConfig.clearIE;
            info.autoStart = Config.InfoConfig.autoStart;
            DataContext = info;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // The interval becomes a timer interval in milliseconds, which must stay positive.
            if (info.autoChangeIpTime < 5)
            {
                AlertWindow.Show("自动切换ip间隔时间不能小于5", Window.GetWindow(this));
                return;
            }
            Config.InfoConfig.reConnct = info.reConnct;
            Config.InfoConfig.autoChangeIp = info.autoChangeIp;
            Config.InfoConfig.autoChangeIpTime = info.autoChangeIpTime;
            Config.InfoConfig.vpnType = info.vpnType;
            Config.InfoConfig.clearIE = info.clearIE;
            Config.InfoConfig.autoStart = info.autoStart;
            Config.SaveConfig();
            Back_Click(sender, e);
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
        }
    }
}
