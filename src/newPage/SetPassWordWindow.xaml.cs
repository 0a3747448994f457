/*
 * Drives a draggable password-change dialog for the logged-in account. The send-code button
 * disables itself and posts a verification-code request for the change-password scene. On success,
 * a one-second timer counts down from 60 on the button and re-enables it at zero. On failure, the
 * button is re-enabled and the server message is shown. Confirming checks the code and both
 * password fields locally, then posts the change request and closes the window after a successful
 * reply. The timer's interval and Tick handler are set in Window_Loaded, so the countdown depends
 * on the window having loaded.
 */
using lorlatra.tools;
using System.Threading.Tasks;

namespace lorlatra.newPage
{
    /// <summary>
    /// SetPassWordWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SetPassWordWindow
    {
        readonly System.Windows.Forms.Timer YzmTimer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Seconds left before the send-code button is re-enabled. It is set to 60 only after a
        /// successful send.
        /// </summary>
        private int yzmTimerCount;

        public SetPassWordWindow()
        {
            InitializeComponent();
            MouseDown += (x, y) =>
            {
                if (y.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                    DragMove();
            };
            // A countdown still running stops with the window.
            Closed += (x, y) => YzmTimer.Stop();
        }

        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            tbName.Text = "当前帐号：" + Config.LoginData.mobile;
            YzmTimer.Interval = 1000;
            YzmTimer.Tick += YzmTimer_Tick;

        }


        private void ServerYzmClick(object sender,System.Windows.RoutedEventArgs e)
        {
            btnServerCode.IsEnabled = false;
            // Not awaited, so the click handler returns at once while the button stays disabled
            // until the reply arrives.
            GetServerYzmAsync();
        }

        private async Task GetServerYzmAsync()
        {
            DataBase<object> result = await new SendAuthCode() { scene = "changepwd"}.PostDataAsync();
            if(result.isSucess)
            {
                yzmTimerCount = 60;
                YzmTimer.Start();
            }
            else
            {
                btnServerCode.IsEnabled = true;
                AlertWindow.Show(result.msg, this);
            }
        }
        private void YzmTimer_Tick(object sender, System.EventArgs e)
        {
            // Shows the count and then decrements it: at 60 the label reads 60秒 and 59 remains. On
            // the tick that reads 1, the count reaches 0 and the label is replaced at once by the
            // send-code text.
            btnServerCode.Content = $"{yzmTimerCount--}秒";

            if (yzmTimerCount <= 0)
            {
                YzmTimer.Stop();
                btnServerCode.Content = "发送验证码";
                btnServerCode.IsEnabled = true;
            }
        }
        /// <summary>
        /// 窗口：关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Close_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
        }

        private void Ok_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Checks run in order and stop at the first failure, focusing the field to correct.
            if (string.IsNullOrEmpty(tbServerYzm.Text))
            {
                AlertWindow.Show("请输入验证码", this);
                tbServerYzm.Focus();
                return;
            }
            if(string.IsNullOrEmpty(tbPwd1.Password))
            {
                AlertWindow.Show("请输入密码", this);
                tbPwd1.Focus();
                return;
            }
            // Only length is checked here, 6 to 20 characters inclusive, so 5 or 21 characters are
            // rejected.
            if (tbPwd1.Password.Length < 6|| tbPwd1.Password.Length > 20)
            {
                AlertWindow.Show("密码为6-20位数字+字母组合",this);
                tbPwd1.Focus();
                return;
            }
            if(tbPwd1.Password != tbPwd2.Password)
            {
                AlertWindow.Show("两次密码不一致", this);
                tbPwd1.Focus();
                return;
            }
            // The request starts before the button is disabled. A failed reply re-enables the
            // button after that.
            ChangePwdAsync();
            btnOk.IsEnabled = false;
        }

        private async Task ChangePwdAsync()
        {
            DataBase<object> result = await new ChangePwd() { code = tbServerYzm.Text, password = tbPwd1.Password,repassword=tbPwd2.Password }.PostDataAsync();
            if (result.isSucess)
            {
                // On success the server message is shown before the dialog closes.
                AlertWindow.Show(result.msg, this);
                Close();
            }
            else
            {
                btnOk.IsEnabled = true;
                AlertWindow.Show(result.msg, this);
            }
        }
    }
}
