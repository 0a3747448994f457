using lorlatra.tools;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace lorlatra
{
    /// <summary>
    /// RegistWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RegistWindow : Window
    {
        /// <summary>
        /// A WinForms timer; it fires on the thread that started it, so Tick can update WPF
        /// controls directly.
        /// </summary>
        private System.Windows.Forms.Timer YzmTimer = new System.Windows.Forms.Timer();
        private int yzmTimerCount;
        public RegistWindow()
        {
            InitializeComponent();
            this.MouseDown += (x, y) =>
            {
                if (y.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                {
                    this.DragMove();
                }
            };
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.YzmTimer.Interval = 1000; //设置刷新的时间间隔为1000毫秒
            this.YzmTimer.Tick += YzmTimer_Tick;
        }

        /// <summary>
        /// Counts down one second per tick, from 60秒 to 1秒, then stops and shows the send text
        /// again.
        /// </summary>
        private void YzmTimer_Tick(object sender, EventArgs e)
        {
            btnServerCode.Content = string.Format("{0}秒", yzmTimerCount--);
            if (yzmTimerCount <= 0)
            {
                YzmTimer.Stop();
                btnServerCode.Content = "发送验证码";
                btnServerCode.IsEnabled = true;
            }
        }

        private void CloseButtonDown(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// An empty or invalid number is refused with a prompt, and its box gets focus.
        /// </summary>
        private bool CheckPhone()
        {
            if (string.IsNullOrEmpty(tbPhone.Text))
            {
                AlertWindow.Show("请输入手机号", this);
            }
            else if (!Tools.ValidatePhoneNumber(tbPhone.Text))
            {
                AlertWindow.Show("请输入正确的手机号", this);
            }
            else
            {
                return true;
            }
            tbPhone.Focus();
            return false;
        }

        /// <summary>
        /// Checks the number locally first, so nothing is sent when the input is empty or invalid.
        /// </summary>
        private void ServerYzmClick(object sender, RoutedEventArgs e)
        {
            if (!CheckPhone())
            {
                return;
            }
            this.btnServerCode.IsEnabled = false;
            // Not awaited; the button stays disabled until the request returns.
            GetServerYzmAsync(tbPhone.Text);
        }

        private async Task GetServerYzmAsync(string mobile)
        {
            var result = await new SendMsg { Mobile = mobile }.PostDataAsync();
            if (result.isSucess)
            {
                // Must be set before Start so the first tick shows 60秒.
                yzmTimerCount = 60;
                YzmTimer.Start();
            }
            else
            {
                this.btnServerCode.IsEnabled = true;
                AlertWindow.Show(result.msg, this);
            }
        }

        /// <summary>
        /// Checks run in form order and stop at the first empty or wrong field, which then gets
        /// focus.
        /// </summary>
        private void RegistClick(object sender, RoutedEventArgs e)
        {
            if (!CheckPhone())
            {
                return;
            }
            if (string.IsNullOrEmpty(tbServerYzm.Text))
            {
                AlertWindow.Show("请输入验证码", this);
                tbServerYzm.Focus();
                return;
            }
            if (string.IsNullOrEmpty(tbPwd1.Password))
            {
                AlertWindow.Show("请输入密码", this);
                tbPwd1.Focus();
                return;
            }
            if (tbPwd1.Password != tbPwd2.Password)
            {
                AlertWindow.Show("两次输入的密码不一致", this);
                tbPwd1.Focus();
                return;
            }
            // Disabled to prevent double submission; re-enabled once the reply arrives.
            this.btnRegist.IsEnabled = false;

            RegistAsync(tbPhone.Text, tbPwd1.Password, tbServerYzm.Text);
        }

        private async Task RegistAsync(string phone, string pwd, string code)
        {
            var result = await new Regist { Mobile = phone, Code = code, Password = pwd }.PostDataAsync();
            this.btnRegist.IsEnabled = true;
            if (result.isFail)
            {
                AlertWindow.Show(result.msg, this);
                return;
            }
            AlertWindow.Show("注册成功，请登录", this);
            this.Close();
        }
    }
}
