/*
 * Resets a password by phone number: one button requests a verification code, and another submits
 * the phone, code and new password. Both paths check input locally, report problems through
 * AlertWindow and disable their button while the request runs. A Windows Forms timer, wired up on
 * Loaded, counts down on the code button for 60 seconds after a code is sent, so it can't be
 * pressed again until then.
 */
using lorlatra.tools;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.TextFormatting;


namespace lorlatra
{
    /// <summary>
    /// ForgerPasswordWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ForgerPasswordWindow : Window
    {
        private System.Windows.Forms.Timer YzmTimer = new System.Windows.Forms.Timer();
        private int yzmTimerCount;
        public ForgerPasswordWindow()
        {
			InitializeComponent();
			this.MouseDown += (x, y) =>
			{
				if(y.LeftButton==System.Windows.Input.MouseButtonState.Pressed)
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

        private void YzmTimer_Tick(object sender, EventArgs e)
        {
            // The handler shows the count and then decrements it. Starting at 60, ticks show 60
            // down to 1, and the tick that shows 1 leaves the count at 0 and resets the button.
            btnServerCode.Content = string.Format("{0}秒", yzmTimerCount--);
            // At zero the timer stops, and the next successful send starts it again.
            if (yzmTimerCount <= 0)
            {
                YzmTimer.Stop();
                btnServerCode.Content ="发送验证码";
                btnServerCode.IsEnabled = true;

            }
        }

        private void CloseButtonDown(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
		private void ServerYzmClick(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(tbPhone.Text))
            {
                AlertWindow.Show("请输入手机号", this);
                tbPhone.Focus();
				return;
            }
            if (!Tools.ValidatePhoneNumber(tbPhone.Text))
            {
                AlertWindow.Show("请输入正确的手机号", this);
                tbPhone.Focus();
                return;
            }
            // The button is disabled here and enabled again either after a failed request or when
            // the countdown ends.
            this.btnServerCode.IsEnabled = false;
            // This call is not awaited, so the click handler returns at once and the result is
            // handled when the request completes.
            GetServerYzmAsync(tbPhone.Text);   
		}

        private async Task GetServerYzmAsync(string mobile)
        {
            var result =await new SendMsg { Mobile = mobile }.PostDataAsync();
            if (result.isSucess)
            {
                // The countdown starts only after the server reports success; until then the
                // button stays disabled.
                yzmTimerCount = 60;
                YzmTimer.Start();
            }
            else
            {
                
                this.btnServerCode.IsEnabled = true;
				AlertWindow.Show(result.msg, this);
			}
        }


		private void QueRenClick(object sender, RoutedEventArgs e)
		{
			if (string.IsNullOrEmpty(tbPhone.Text))
			{
				AlertWindow.Show("请输入手机号", this);
				tbPhone.Focus();
				return;
			}
			if (!Tools.ValidatePhoneNumber(tbPhone.Text))
			{
				AlertWindow.Show("请输入正确的手机号", this);
				tbPhone.Focus();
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

            // The two password boxes must match exactly, so an empty confirmation against a filled
            // first box also stops here.
            if (tbPwd1.Password!= tbPwd2.Password)
            {
                AlertWindow.Show("两次输入的密码不一致", this);
                tbPwd1.Focus();
                return;
            }
            this.btnOk.IsEnabled = false;

            ResetPassword(tbPhone.Text, tbPwd1.Password, tbServerYzm.Text);
        }

        private async void ResetPassword(string phone,string pwd,string code)
        {
            var result = await new ForgetPassword { Mobile = phone, Password = pwd, Code = code }.PostDataAsync();
            // The button is enabled again whatever the outcome, so the user can retry after a
            // failure.
            this.btnOk.IsEnabled = true;
			if (result.isFail)
			{
				AlertWindow.Show(result.msg, this);
				return;
			}
            // The success alert is modal, so the window closes only after the user dismisses it.
            AlertWindow.Show("密码修改成功，请重新登录",this);
            this.Close();
        }
	}
}
