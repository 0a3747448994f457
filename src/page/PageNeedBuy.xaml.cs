/*
 * Page whose button opens the logged-in web app address through the shared tool helper.
 */
using lorlatra.tools;
using System.Windows;
using System.Windows.Controls;

namespace lorlatra.page
{
    /// <summary>
    /// PageNeedBuy.xaml 的交互逻辑
    /// </summary>
    public partial class PageNeedBuy : Page
    {
        public PageNeedBuy()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Assumes login data is already loaded; if null, this throws.
            Tools.OpenWeb(Config.LoginData!.webappUrl);
        }
    }
}
