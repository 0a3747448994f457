using lorlatra.tools;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace lorlatra.newPage
{
    /// <summary>
    /// ChangePhoneWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ChangePhoneWindow
    {
        /// <summary>
        /// Windows Forms timer ticks run on the thread that started it, so the handler can update
        /// WPF controls directly.
        /// </summary>
        readonly System.Windows.Forms.Timer YzmTimer = new System.Windows.Forms.Timer();
        private int yzmTimerCount;
        /// <summary>
        /// The send button the running countdown is shown on: btnCode in step 1, btnNewCode in
        /// step 2.
        /// </summary>
        private Button yzmButton;

        public ChangePhoneWindow()
        {
            InitializeComponent();
            MouseDown += (x, y) =>
            {
                if (y.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                    DragMove();
            };
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            tbPhone.Text = "当前手机：" + Config.LoginData.mobile;
            YzmTimer.Interval = 1000;
            YzmTimer.Tick += YzmTimer_Tick;
        }

        private void YzmTimer_Tick(object sender, System.EventArgs e)
        {
            yzmButton.Content = $"{yzmTimerCount--}秒";

            if (yzmTimerCount <= 0)
            {
                StopCountdown();
            }
        }

        private void StartCountdown(Button btn)
        {
            // 60 ticks at one per second before a new code can be requested.
            yzmButton = btn;
            yzmTimerCount = 60;
            YzmTimer.Start();
        }

        private void StopCountdown()
        {
            YzmTimer.Stop();
            if (yzmButton != null)
            {
                yzmButton.Content = "发送验证码";
                yzmButton.IsEnabled = true;
            }
        }

        #region 第一步：验证当前手机
        private void Code_Click(object sender, RoutedEventArgs e)
        {
            btnCode.IsEnabled = false;
            SendAuthCodeAsync();
        }

        private async Task SendAuthCodeAsync()
        {
            DataBase<object> result = await new SendAuthCode() { scene = "changemobile" }.PostDataAsync();
            if (result.isSucess)
            {
                StartCountdown(btnCode);
            }
            else
            {
                btnCode.IsEnabled = true;
                AlertWindow.Show(result.msg, this);
            }
        }

        private void Next_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(tbCode.Text))
            {
                AlertWindow.Show("请输入验证码", this);
                tbCode.Focus();
                return;
            }
            btnNext.IsEnabled = false;
            PrecheckAsync();
        }

        private async Task PrecheckAsync()
        {
            DataBase<object> result = await new PrecheckMobile() { code = tbCode.Text }.PostDataAsync();
            btnNext.IsEnabled = true;
            if (result.isFail)
            {
                AlertWindow.Show(result.msg, this);
                return;
            }
            // The step-1 countdown is no longer needed; step 2 starts with a free send button.
            StopCountdown();
            spStep1.Visibility = Visibility.Collapsed;
            spStep2.Visibility = Visibility.Visible;
            tbNewPhone.Focus();
        }
        #endregion

        #region 第二步：绑定新手机
        /// <summary>
        /// An empty or invalid number is refused with a prompt, and its box gets focus.
        /// </summary>
        private bool CheckPhone()
        {
            if (string.IsNullOrEmpty(tbNewPhone.Text))
            {
                AlertWindow.Show("请输入新手机号", this);
            }
            else if (!Tools.ValidatePhoneNumber(tbNewPhone.Text))
            {
                AlertWindow.Show("请输入正确的手机号", this);
            }
            else
            {
                return true;
            }
            tbNewPhone.Focus();
            return false;
        }

        private void NewCode_Click(object sender, RoutedEventArgs e)
        {
            if (!CheckPhone())
            {
                return;
            }
            btnNewCode.IsEnabled = false;
            SendNewCodeAsync(tbNewPhone.Text);
        }

        private async Task SendNewCodeAsync(string mobile)
        {
            DataBase<object> result = await new SendMsg() { Mobile = mobile }.PostDataAsync();
            if (result.isSucess)
            {
                StartCountdown(btnNewCode);
            }
            else
            {
                btnNewCode.IsEnabled = true;
                AlertWindow.Show(result.msg, this);
            }
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            if (!CheckPhone())
            {
                return;
            }
            if (string.IsNullOrEmpty(tbNewCode.Text))
            {
                AlertWindow.Show("请输入验证码", this);
                tbNewCode.Focus();
                return;
            }
            // Re-enabled only when the server rejects the change. On success the window closes.
            btnOk.IsEnabled = false;
            ChangeMobileAsync(tbNewCode.Text, tbNewPhone.Text);
        }

        private async Task ChangeMobileAsync(string code, string mobile)
        {
            DataBase<LoginDataBack> result = await new ChangeMobile() { code = code, mobile = mobile }.PostDataAsync();
            if (result.isFail)
            {
                btnOk.IsEnabled = true;
                AlertWindow.Show(result.msg, this);
                return;
            }
            YzmTimer.Stop();
            Config.LoginData = result.data;
            DialogResult = true;
        }
        #endregion

        /// <summary>
        /// 窗口：关闭
        /// </summary>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
