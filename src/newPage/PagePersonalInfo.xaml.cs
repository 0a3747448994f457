/*
 * Fills the mobile number, ID, real name and ID card number from the login data in the
 * constructor. It also offers account deletion through a modal window. After a confirmed deletion
 * it logs out, clears the saved token, opens the login window and closes the main window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using lorlatra.tools;

namespace lorlatra.newPage
{
    /// <summary>
    /// PagePersonalInfo.xaml 的交互逻辑
    /// </summary>
    public partial class PagePersonalInfo : Page
    {
        public PagePersonalInfo()
        {
            InitializeComponent();
            tbName.Text = Config.LoginData.mobile;
            tbID.Text = "ID:" + Config.LoginData.username;
            tbRealName.Text = Config.LoginData.trueName;
            tbIDCard.Text = Config.LoginData.cardNo;
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.GetNavigationService(this).GoBack();
        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only a true dialog result goes on; cancelling or closing the window leaves the user
            // logged in.
            if (new WindowDeleteUser { Owner = Window.GetWindow(this), ShowInTaskbar = false}.ShowDialog() == true)
            {
                // Login data and the saved token are cleared first, then the login window is
                // opened before the main window closes.
                Config.LoginOut();
                // The token is cleared and the config saved, so the stored config no longer holds
                // it when the login window is shown.
                Config.InfoConfig.tokenInfo = "";
                Config.SaveConfig();
                LoginWindow login = new LoginWindow();
                login.Show();
                (Window.GetWindow(this) as MainNewWindow).CloseMainWindow();
            }
        }
    }
}
