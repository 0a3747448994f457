/*
 * Drives a draggable account-deletion dialog. The delete button posts a user-deletion request and
 * shows the server's message. On success it sets DialogResult to true and closes, so a caller
 * using ShowDialog can see the deletion happened. Clicking the agreement text opens a window with
 * the cancellation terms from the loaded executable configuration, and does nothing while that
 * configuration is null.
 */
using lorlatra.tools;
using System.Threading.Tasks;
using System.Windows;

namespace lorlatra.newPage
{
    /// <summary>
    /// WindowDeleteUser.xaml 的交互逻辑
    /// </summary>
    public partial class WindowDeleteUser
    {
        public WindowDeleteUser()
        {
            InitializeComponent();
            MouseDown += delegate (object x, System.Windows.Input.MouseButtonEventArgs y)
            {
                if (y.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                {
                    DragMove();
                }
            };
        }

        private void btnDeleteUserClick(object sender, RoutedEventArgs e)
        {
            // Not awaited, so the handler returns before the server replies.
            DeleteUser();
        }

        private async Task DeleteUser()
        {
            DataBase <object> result = await new DelUser().PostDataAsync();
            // The server message is shown once, whatever the result.
            AlertWindow.Show(result.msg, GetWindow(this));
            if (result.isSucess)
            {
                // WPF permits setting DialogResult only on a window opened with ShowDialog.
                this.DialogResult = true;
                this.Close();
            }
        }
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Run_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (Config.ExeConfig != null)
            {
                TextWindow.Show("用户注销协议", Config.ExeConfig.userCancel, this);
            }
        }
    }
}
