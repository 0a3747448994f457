/*
 * Shows the logged-in user's mobile number as the name and the username as the ID when the page
 * loads. Clicking the text block navigates to a new PagePersonalInfo page.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using lorlatra.tools;

namespace lorlatra.newPage
{
    /// <summary>
    /// PagePersonalData.xaml 的交互逻辑
    /// </summary>
    public partial class PagePersonalData : Page
    {
        public PagePersonalData()
        {
            InitializeComponent();
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.GetNavigationService(this).GoBack();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            tbName.Text = Config.LoginData.mobile;
            // The username gets an "ID:" prefix, so a username of 1001 shows as "ID:1001".
            tbID.Text = "ID:" + Config.LoginData.username;
        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            NavigationService.GetNavigationService(this).Navigate(new PagePersonalInfo());
        }


    }
}
