/*
 * Creates a sub-account with the name typed in the text box. On success it reloads the IP list,
 * selects an entry again and returns to the previous page. On failure it shows the server message
 * and stays on the page.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using lorlatra.tools;

namespace lorlatra.newPage
{
    /// <summary>
    /// PageCreateAccount.xaml 的交互逻辑
    /// </summary>
    public partial class PageCreateAccount : Page
    {
        public PageCreateAccount()
        {
            InitializeComponent();
        }
        #region 创建子账号
        private void Create_Click(object sender, RoutedEventArgs e)
        {
            // Only an empty box is rejected; text made of spaces is sent as typed.
            if (tbAccount.Text == "")
            {
                AlertWindow.Show("请输入子账号",Window.GetWindow(this));
                tbAccount.Focus();
                return;
            }
            CreateLineAsync(tbAccount.Text);
        }

        private async Task CreateLineAsync(string lineName)
        {
            var response = await new CreateAccount { username = lineName }.PostDataAsync();

            if (response.isSucess)
            {
                // The list is reloaded first so the lookup on the next line searches the updated
                // entries, including the new account.
                await Config.LoadIpListAsync();
                // Looks up the entry by the username of the current selection.
                Config.SelectIpDataByName(Config.SelectIpData.username);
                this.NavigationService.GoBack();
            }
            else
            {
                AlertWindow.Show(response.msg, Window.GetWindow(this));
            }
        }
        #endregion

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.GoBack();
        }
    }
}
