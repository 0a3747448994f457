using System.Windows;
using System.Windows.Controls;
using lorlatra.tools;

namespace lorlatra.pages
{
    /// <summary>
    /// PageMain.xaml 的交互逻辑
    /// </summary>
    public partial class PageMain : Page
    {
        PageMainShowList show = new PageMainShowList();

        public PageMain()
        {
            InitializeComponent();
            DataContext = show;
        }

        /// <summary>
        /// Read again on every load, so coming back from the other pages shows the current line.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            var line = Config.SelectIpData;
            if (line == null)
            {
                show.LineName = "未选择线路";
                runEndTime.Text = "";
                runIp.Text = "";
            }
            else
            {
                show.LineName = line.username;
                runEndTime.Text = line.endTime;
                runIp.Text = line.ip;
            }
            show.Agreement = AgreementName(Config.InfoConfig.vpnType);
        }

        private string AgreementName(int vpnType)
        {
            switch (vpnType)
            {
                case 1:
                    return "L2TP";
                case 2:
                    return "SSTP";
                default:
                    return "默认";
            }
        }
    }
}
