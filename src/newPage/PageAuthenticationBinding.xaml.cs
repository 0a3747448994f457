/*
 * Shows the bound phone, real name, ID card number and password state from the login data when the
 * page loads. It also opens modal windows owned by this page's window for setting the login
 * password or changing the bound phone.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using lorlatra.tools;

namespace lorlatra.newPage
{
    /// <summary>
    /// PageAuthenticationBinding.xaml 的交互逻辑
    /// </summary>
    public partial class PageAuthenticationBinding : Page
    {
        public PageAuthenticationBinding()
        {
            InitializeComponent();
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.GetNavigationService(this).GoBack();
        }

        private void 登录密码设置_Click(object sender, RoutedEventArgs e)
        {
            new SetPassWordWindow { Owner = Window.GetWindow(this), ShowInTaskbar = false }.ShowDialog();
        }

        private void 换绑设置_Click(object sender, RoutedEventArgs e)
        {
            // Only a true dialog result refreshes the text; cancelling or closing the window
            // leaves the old phone shown.
            if (new ChangePhoneWindow { Owner = Window.GetWindow(this), ShowInTaskbar = false }.ShowDialog()==true)
            {
                tbPhone.Text = "已绑定手机" + Config.LoginData.mobile;
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            tbPhone.Text = "已绑定手机" + Config.LoginData.mobile;
            tbName.Text = Config.LoginData.trueName;
            tbIDcard.Text = Config.LoginData.cardNo;
            // Only 0 means no password; any other value shows it as set.
            tbPass.Text = Config.LoginData.hasSetPwd == 0 ? "登录密码未设置" : "登录密码已设置";
        }

    }
}
