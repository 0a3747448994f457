/*
 * Edits the reconnect and timed IP-switch settings through a SettingInfo copy that is bound as the
 * DataContext. Values are copied in from the shared config at construction and written back only
 * when leaving with an interval of at least 5. The main window is told about the change only when
 * the switch flag or the interval has changed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using lorlatra.tools;

namespace lorlatra.newPage
{
    /// <summary>
    /// PageFunctionSettings.xaml 的交互逻辑
    /// </summary>
    public partial class PageFunctionSettings : Page
    {
        public SettingInfo info = new SettingInfo();
        public PageFunctionSettings()
        {
            InitializeComponent();
            // Values are filled before the DataContext is assigned, so the bindings read the
            // loaded settings.
            LoadInfo();
            this.DataContext = info;

        }

        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Marks any command routed to this binding as unavailable and stops it from routing
            // further.
            e.CanExecute = false;
            e.Handled = true;
        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Each typed fragment must be digits only: "7" passes, while "a" or "-" is blocked.
            var r = new System.Text.RegularExpressions.Regex("^[0-9]+$"); //匹配0-9 数字                  
            if (!r.IsMatch(e.Text))
            {
                e.Handled = true;
                return;
            }
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {

            // Below 5, a false result from the prompt leaves without saving; any other result
            // keeps the page open so the value can be corrected.
            if (info.autoChangeIpTime < 5)
            {
                if (AlertWindow.Show("自动切换ip间隔时间不能小于5，如果放弃，将不会保存本次修改。", Window.GetWindow(this), "修改", "放弃") == false)
                {
                    NavigationService.GetNavigationService(this).GoBack();
                }
            }
            else
            {
                SaveInfo();
                NavigationService.GetNavigationService(this).GoBack();
            }


        }

        private void SaveInfo()
        {
            // The reconnect flag is copied every time; only the IP-switch values decide whether
            // the main window is notified.
            Config.InfoConfig.reConnct = info.reConnct;//连接失败时,再次连接
            if (Config.InfoConfig.autoChangeIp == info.autoChangeIp && Config.InfoConfig.autoChangeIpTime == info.autoChangeIpTime)
            {
                Config.SaveConfig();
            }
            else
            {
                Config.InfoConfig.autoChangeIp = info.autoChangeIp;
                Config.InfoConfig.autoChangeIpTime = info.autoChangeIpTime;
                Config.SaveConfig();
                (Window.GetWindow(this) as MainNewWindow).ChangeSaveData();
            }
        }
        private void LoadInfo()
        {
            info.reConnct = Config.InfoConfig.reConnct;//连接失败时,再次连接
            info.autoChangeIp = Config.InfoConfig.autoChangeIp;//定时切换ip
            info.autoChangeIpTime = Config.InfoConfig.autoChangeIpTime;//ip切换时间
        }

    }
}
