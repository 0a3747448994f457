/*
 * Runs the login screen and the startup checks in front of it. The constructor deletes files left
 * by an earlier update, loads settings, shows a loading window and starts a version check. That
 * check either forces an update, offers one, or goes on to an automatic login from a saved token.
 * There are three ways to log in: a phone number with a code the server sends, an account and
 * password with a code made locally, or a QR code that a background thread polls. All three finish
 * the same way: they save or clear the remembered credentials, set Config.LoginData, load the line
 * list, and open either the line picker or the main window. isPhoneLogin, wxsid, isWxLogin and
 * yzmTimerCount are the shared state that steers these paths.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using lorlatra.tools;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace lorlatra
{
    /// <summary>
	/// LoginWindow.xaml 的交互逻辑
	/// </summary>
	public partial class LoginWindow : Window
    {
        /// <summary>
        /// Chooses which branch LoginClick validates. Phone_login_Click and Zhanghao_login_Click
        /// keep it in step with the form that is visible.
        /// </summary>
        private bool isPhoneLogin = true;
        /// <summary>
        /// Drives the one-second resend countdown. Window_Loaded sets its interval and handler
        /// once, GetServerYzmAsync starts it, and YzmTimer_Tick stops it.
        /// </summary>
        private System.Windows.Forms.Timer YzmTimer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Stays open while this window is hidden. Every startup outcome must close it, either
        /// through CloseLoadingAndShow or directly before another window opens.
        /// </summary>
        private LoadingWindow loadingWindow = new LoadingWindow();
        /// <summary>
        /// Seconds left before the send-code button is enabled again. It is set to 60 only after a
        /// code has been sent.
        /// </summary>
        private int yzmTimerCount;
        /// <summary>
        /// The poller compares its own thread with this reference on every pass. Assigning a new
        /// thread therefore retires the old one.
        /// </summary>
        private volatile Thread wxCheck;
        /// <summary>
        /// Session id of the QR code currently shown. While it is empty the poller skips the server
        /// check. LoadWx sets it and Other_login_Click clears it.
        /// </summary>
        private string wxsid;
        /// <summary>
        /// Written on the UI thread and read by the poller loop on another thread. Clearing it ends
        /// the loop at its next check.
        /// </summary>
        private volatile bool isWxLogin;

        /// <summary>
        /// The order matters here. Settings load before the version check, and this window hides,
        /// so only the loading window shows until loadVersionAsync or AutoLogin decides what comes
        /// next.
        /// </summary>
        public LoginWindow()
        {
            InitializeComponent();

            // Removes files left over from a previous self-update. File.Delete does not throw when
            // the file is absent, so a normal start passes through quietly.
            File.Delete(AppDomain.CurrentDomain.BaseDirectory + "old.exe");
            File.Delete(AppDomain.CurrentDomain.BaseDirectory + "tmp_updata");

            //拖动窗口
            this.MouseDown += (x, y) =>
            {
                // DragMove throws unless the left button is down, so presses with other buttons
                // are ignored.
                if (y.LeftButton == MouseButtonState.Pressed)
                {
                    DragMove();
                }
            };

            //初始化窗口
            Config.LoadConfig();

            // Not awaited, so Config.ExeConfig can still be null for a while. The agreement links
            // guard against that.
            LoadExeConfig();

            loadingWindow.Show();
            this.Hide();

            // Not awaited. The constructor returns at once, and the method continues on the UI
            // thread when the server replies.
            loadVersionAsync();
        }

        private void CloseButtonDown(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Random.Next excludes its upper bound, so the code is always six digits, from 100000 to
        /// 999998.
        /// </summary>
        private void newYzm()
        {
            Random rd = new Random();
            tbShowYzm.Text = rd.Next(100000, 999999).ToString();
        }

        private void NewYzmClick(object sender, RoutedEventArgs e)
        {
            newYzm();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Restores the remembered account name and password only when remember-me was saved as
            // true.
            if (Config.InfoConfig.saveUser)
            {
                tbName.Text = Config.InfoConfig.username;
                tbPass.Password = Config.InfoConfig.password;
            }

            cbPassword.IsChecked = Config.InfoConfig.saveUser;
            cbAgree.IsChecked = Config.InfoConfig.checkXiyi;

            newYzm();

            tbVersion.Text = string.Format("V{0}", Application.ResourceAssembly.GetName().Version);

            YzmTimer.Interval = 1000;
            // Attached once here, so each later Start reuses the same single handler.
            YzmTimer.Tick += YzmTimer_Tick;
        }

        /// <summary>
        /// A failed request closes both windows. Otherwise the server version is compared with the
        /// local file version as an exact string, so any difference, even an older server version,
        /// counts as an update. A forced update that is declined or not completed closes this
        /// window. An optional update that is declined or not completed goes on to AutoLogin, just
        /// as matching versions do.
        /// </summary>
        private async Task loadVersionAsync()
        {
            var back = await new ExeVersion().PostDataAsync();

            if (back.isFail)
            {
                AlertWindow.Show(back.msg);
                loadingWindow.Close();
                this.Close();
                return;
            }

            // The FileVersion string is compared character by character with versioncode, with no
            // numeric ordering.
            string localVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;

            if (back.data.versioncode != localVersion)
            {
                loadingWindow.Close();
                if (back.data.forceupdate == 1)
                {
                    var result = AlertWindow.Show("升级提示", "本机当前版本：" + localVersion + "，\n服务器版本：" + back.data.versioncode + "。\n需要更新以后才能使用软件，点击确认更新，点击取消退出程序", null, true);
                    // AlertWindow.Show returns a nullable bool. Null, from closing the dialog,
                    // counts the same as cancel.
                    if (result == false || result == null)
                    {
                        this.Close();
                    }
                    else
                    {
                        var wnd = new UpdateWindows
                        {
                            downUrl = back.data.fileUrl
                        };
                        // The dialog result decides whether the app stays open. Anything but true
                        // closes this window under a forced update.
                        result = wnd.ShowDialog();
                        if (result == false || result == null)
                        {
                            this.Close();
                        }
                    }
                }
                else
                {
                    var result = AlertWindow.Show("升级提示", "有可用的更新，\n本机当前版本：" + localVersion + "，\n服务器版本：" + back.data.versioncode + "，\n点击确认更新，点击取消忽略更新", null, true);
                    if (result == false || result == null)
                    {
                        AutoLogin();
                    }
                    else
                    {
                        var wnd = new UpdateWindows
                        {
                            downUrl = back.data.fileUrl
                        };
                        // If the update window returns true, this method takes no further step
                        // here.
                        if (wnd.ShowDialog() != true)
                        {
                            AutoLogin();
                        }
                    }
                }
            }
            else
            {
                AutoLogin();
            }
        }

        /// <summary>
        /// This window is shown before the loading window closes.
        /// </summary>
        private void CloseLoadingAndShow()
        {
            this.Show();
            loadingWindow.Close();
        }

        /// <summary>
        /// Tries a silent login only when remember-me was saved. The stored token is decoded back
        /// into login data. An empty token, a null decode result or any exception shows the manual
        /// form instead. On success the loading window stays up while the lines load.
        /// </summary>
        private void AutoLogin()
        {
            if (Config.InfoConfig.saveUser)
            {
                try
                {
                    string tokenInfo = Config.InfoConfig.tokenInfo;

                    if (string.IsNullOrEmpty(tokenInfo))
                    {
                        CloseLoadingAndShow();
                    }
                    else
                    {
                        var loginData = LoginDataBack.Decode(tokenInfo);

                        if (loginData == null)
                        {
                            CloseLoadingAndShow();
                        }
                        else
                        {
                            Config.LoginData = loginData;
                            LoadIpListAsync();
                        }
                    }
                }
                catch (Exception)
                {
                    CloseLoadingAndShow();
                }
            }
            else
            {
                CloseLoadingAndShow();
            }
        }

        /// <summary>
        /// Opens as a modal, owned dialog, so this window is blocked until it closes.
        /// </summary>
        private void ForgetPassClick(object sender, MouseButtonEventArgs e)
        {
            ForgerPasswordWindow wnd = new ForgerPasswordWindow();
            wnd.ShowInTaskbar = false;
            wnd.Owner = this;
            wnd.ShowDialog();
        }

        private void RegestClick(object sender, MouseButtonEventArgs e)
        {
            RegistWindow wnd = new RegistWindow();
            wnd.ShowInTaskbar = false;
            wnd.Owner = this;
            wnd.ShowDialog();
        }

        /// <summary>
        /// Checks the fields of the active form in order and stops at the first failure with a
        /// prompt. The account branch checks agreement before the code, while the phone branch
        /// checks the code first. The login button stays disabled until the async login method
        /// enables it again.
        /// </summary>
        private void LoginClick(object sender, RoutedEventArgs e)
        {
            if (isPhoneLogin)
            {
                if (string.IsNullOrEmpty(tbPhone.Text))
                {
                    AlertWindow.Show("请输入手机号", this);
                    tbPhone.Focus();
                    return;
                }

                // Whether the number is well formed is left to Tools.ValidatePhoneNumber.
                if (!Tools.ValidatePhoneNumber(tbPhone.Text))
                {
                    AlertWindow.Show("请输入正确的手机号", this);
                    tbPhone.Focus();
                    return;
                }

                if (string.IsNullOrEmpty(tbServerYzm.Text))
                {
                    AlertWindow.Show("请输入验证码", this);
                    return;
                }

                if (cbAgree.IsChecked != true)
                {
                    AlertWindow.Show("请先同意《用户协议》和《隐私政策》", this);
                    return;
                }

                btnLogin.IsEnabled = false;
                // Not awaited. DoLoginMobileAsync always re-enables btnLogin when it finishes.
                DoLoginMobileAsync(tbPhone.Text, tbServerYzm.Text);
            }
            else
            {
                if (string.IsNullOrEmpty(tbName.Text))
                {
                    AlertWindow.Show("请输入帐号", this);
                    tbName.Focus();
                    return;
                }

                if (string.IsNullOrEmpty(tbPass.Password))
                {
                    AlertWindow.Show("请输入密码", this);
                    return;
                }

                if (cbAgree.IsChecked != true)
                {
                    AlertWindow.Show("请先同意《用户协议》和《隐私政策》", this);
                    return;
                }

                if (string.IsNullOrEmpty(tbYzm.Text))
                {
                    AlertWindow.Show("请输入验证码", this);
                    return;
                }
                // The account path checks its code locally: the typed text must exactly match the
                // code newYzm displayed.
                if (tbYzm.Text != tbShowYzm.Text)
                {
                    AlertWindow.Show("验证码不正确", this);
                    return;
                }

                btnLogin.IsEnabled = false;
                DoLoginAsync(tbName.Text, tbPass.Password);
            }
        }

        /// <summary>
        /// Any authStatus other than 1 shows the real-name prompt and stops without logging in.
        /// When authStatus is 1, the agreement flag is saved. Then either the account fields and
        /// the encoded login result are stored, or all four remembered values are blanked. Blanking
        /// leaves saveUser false, so AutoLogin skips the next start. The method then loads lines.
        /// </summary>
        private async Task DoLoginMobileAsync(string mobile, string code)
        {
            var data = new LoginMobile() { Mobile = mobile, Code = code };
            var back = await data.PostDataAsync();

            if (back.isFail)
            {
                AlertWindow.Show(back.msg, this);
            }
            else
            {
                if (back.data.authStatus != 1)
                {
                    if (AlertWindow.Show("请实名认证", "根据国家法律的实名制要求，用户需实名认证后才能使用虚拟网络。本平台严格对您的个人信息保密，认证需年满18岁！谢谢配合。", this, true) == true)
                    {
                        Tools.OpenWeb(back.data.webappUrl);
                    }
                }
                else
                {
                    Config.InfoConfig.checkXiyi = true;

                    if (cbPassword.IsChecked == true)
                    {
                        Config.InfoConfig.username = tbName.Text;
                        Config.InfoConfig.password = tbPass.Password;
                        Config.InfoConfig.saveUser = true;
                        Config.InfoConfig.tokenInfo = back.data.EnCode();
                        Config.SaveConfig();
                    }
                    else
                    {
                        Config.InfoConfig.username = "";
                        Config.InfoConfig.password = "";
                        Config.InfoConfig.saveUser = false;
                        Config.InfoConfig.tokenInfo = "";
                        Config.SaveConfig();
                    }

                    Config.LoginData = back.data;
                    LoadIpListAsync();
                }
            }

            // Runs on every path, including after LoadIpListAsync has started, so a failed line
            // load still leaves the button usable.
            btnLogin.IsEnabled = true;
        }

        /// <summary>
        /// Same flow as DoLoginMobileAsync, but for the account and password request.
        /// </summary>
        private async Task DoLoginAsync(string name, string pass)
        {
            var data = new LoginData() { UserName = name, Password = pass };
            var back = await data.PostDataAsync();

            if (back.isFail)
            {
                AlertWindow.Show(back.msg, this);
            }
            else
            {
                if (back.data.authStatus != 1)
                {
                    if (AlertWindow.Show("请实名认证", "根据国家法律的实名制要求，用户需实名认证后才能使用虚拟网络。本平台严格对您的个人信息保密，认证需年满18岁！谢谢配合。", this, true) == true)
                    {
                        Tools.OpenWeb(back.data.webappUrl);
                    }
                    btnLogin.IsEnabled = true;
                }
                else
                {
                    Config.InfoConfig.checkXiyi = true;

                    if (cbPassword.IsChecked == true)
                    {
                        Config.InfoConfig.username = tbName.Text;
                        Config.InfoConfig.password = tbPass.Password;
                        Config.InfoConfig.saveUser = true;
                        Config.InfoConfig.tokenInfo = back.data.EnCode();
                        Config.SaveConfig();
                    }
                    else
                    {
                        Config.InfoConfig.username = "";
                        Config.InfoConfig.password = "";
                        Config.InfoConfig.saveUser = false;
                        Config.InfoConfig.tokenInfo = "";
                        Config.SaveConfig();
                    }

                    Config.LoginData = back.data;
                    LoadIpListAsync();
                }
            }

            btnLogin.IsEnabled = true;
        }

        /// <summary>
        /// Does nothing until LoadExeConfig has filled Config.ExeConfig with the agreement texts.
        /// </summary>
        private void yingsi_Click(object sender, MouseButtonEventArgs e)
        {
            if (Config.ExeConfig != null)
            {
                TextWindow.Show("酷熊用户隐私协议", Config.ExeConfig.useSecret, this);
            }
        }

        private void yonghu_Click(object sender, MouseButtonEventArgs e)
        {
            if (Config.ExeConfig != null)
            {
                TextWindow.Show("酷熊用户使用协议", Config.ExeConfig.useAgree, this);
            }
        }

        /// <summary>
        /// Ends startup in one of three ways. A failed request shows the form and the message. An
        /// empty list also switches back to the non-QR form, which stops any poller. Otherwise the
        /// loading window closes, along with this one, and the next window opens.
        /// </summary>
        private async Task LoadIpListAsync()
        {
            var back = await Config.LoadIpListAsync();
            if (back.isFail)
            {
                CloseLoadingAndShow();
                AlertWindow.Show(back.msg, this);
                return;
            }

            if (back.data.Count == 0)
            {
                CloseLoadingAndShow();
                AlertWindow.Show("没有可用线路，请联系管理员", this); 
                // Null arguments are fine here because the handler never reads them.
                this.Other_login_Click(null, null);
                return;
            }

            // With no chosen line the user picks one in LinesWindow. With one chosen, the saved
            // city list is cleared and persisted before the main window opens.
            if (Config.SelectIpData == null)
            {
                loadingWindow.Close();
                LinesWindow wnd = new LinesWindow();
                wnd.Show();
                this.Close();
            }
            else
            {
                Config.InfoConfig.city.Clear();
                Config.SaveConfig();
                loadingWindow.Close();
                MainNewWindow wnd = new MainNewWindow();
                wnd.Show();
                this.Close();
            }
        }

        private void tbYzm_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // The Enter key triggers login. The null event args are fine because LoginClick
                // never reads them.
                LoginClick(btnLogin, null);
            }
        }

        /// <summary>
        /// Shows the phone number and server-code fields and hides the password and local-code
        /// ones. It swaps the two link styles to mark the active tab.
        /// </summary>
        private void Phone_login_Click(object sender, MouseButtonEventArgs e)
        {
            Style s1 = FindResource("textLinkLogin1") as Style;
            Style s2 = FindResource("textLinkLogin2") as Style;
            spPhone.Visibility = Visibility.Visible;
            spName.Visibility = Visibility.Collapsed;
            tbLoginTypePhone.Style = s1;
            tbLoginTypeZhanghao.Style = s2;

            spPassword.Visibility = Visibility.Collapsed;
            spYxmLocal.Visibility = Visibility.Collapsed;
            gridPassword.Visibility = Visibility.Collapsed;
            spYzmServer.Visibility = Visibility.Visible;
            isPhoneLogin = true;
        }

        private void Zhanghao_login_Click(object sender, MouseButtonEventArgs e)
        {
            Style s1 = FindResource("textLinkLogin1") as Style;
            Style s2 = FindResource("textLinkLogin2") as Style;
            spPhone.Visibility = Visibility.Collapsed;
            spName.Visibility = Visibility.Visible;
            tbLoginTypePhone.Style = s2;
            tbLoginTypeZhanghao.Style = s1;

            spPassword.Visibility = Visibility.Visible;
            spYxmLocal.Visibility = Visibility.Visible;
            gridPassword.Visibility = Visibility.Visible;
            spYzmServer.Visibility = Visibility.Collapsed;
            isPhoneLogin = false;
        }

        /// <summary>
        /// The button stays disabled until the send fails or the countdown runs out.
        /// </summary>
        private void ServerYzmClick(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(tbPhone.Text))
            {
                AlertWindow.Show("请输入帐号", this);
                return;
            }

            btnServerCode.IsEnabled = false;
            GetServerYzmAsync(tbPhone.Text);
        }

        /// <summary>
        /// On success the 60-second countdown starts. On failure the button comes back at once and
        /// the server message is shown.
        /// </summary>
        private async Task GetServerYzmAsync(string mobile)
        {
            var data = new SendMsg() { Mobile = mobile };
            var back = await data.PostDataAsync();

            if (back.isSucess)
            {
                yzmTimerCount = 60;
                YzmTimer.Start();
            }
            else
            {
                btnServerCode.IsEnabled = true;
                AlertWindow.Show(back.msg, this);
            }
        }

        /// <summary>
        /// The count is shown first and decremented after. Starting at 60, the first tick shows
        /// "60秒" and leaves 59. The sixtieth tick writes "1秒", drops to 0, and in the same tick
        /// restores the label, so "1秒" never stays on screen.
        /// </summary>
        private void YzmTimer_Tick(object sender, EventArgs e)
        {
            btnServerCode.Content = $"{yzmTimerCount--}秒";
            if (yzmTimerCount <= 0)
            {
                YzmTimer.Stop();
                btnServerCode.Content = "发送验证码";
                btnServerCode.IsEnabled = true;
            }
        }

        /// <summary>
        /// async void with no caller awaiting it. A failure only alerts, and Config.ExeConfig keeps
        /// whatever value it had.
        /// </summary>
        private async void LoadExeConfig()
        {
            var back = await new ExeConfig().PostDataAsync();
            if (back.isFail)
            {
                AlertWindow.Show(back.msg);
                return;
            }

            Config.ExeConfig = back.data;
        }

        /// <summary>
        /// The flag is set before the thread starts, so the loop condition holds on its first
        /// check. LoadWx is not awaited, and the poller waits while wxsid is still empty.
        /// </summary>
        private void Wx_login_Click(object sender, MouseButtonEventArgs e)
        {
            spWx.Visibility = Visibility.Collapsed;
            spWxUI.Visibility = Visibility.Visible;
            spOther.Visibility = Visibility.Visible;
            spOtherUI.Visibility = Visibility.Collapsed;
            LoadWx();
            isWxLogin = true;
            StartWxCheck();
        }

        /// <summary>
        /// The flag is cleared before endwxCheckDo, so the interrupted loop exits instead of
        /// polling again. Only then is the session id dropped.
        /// </summary>
        private void Other_login_Click(object sender, MouseButtonEventArgs e)
        {
            spWx.Visibility = Visibility.Visible;
            spWxUI.Visibility = Visibility.Collapsed;
            spOther.Visibility = Visibility.Collapsed;
            spOtherUI.Visibility = Visibility.Visible;
            isWxLogin = false;
            endwxCheckDo();
            wxsid = "";
        }

        /// <summary>
        /// The session id is stored before the image loads, so polling can go on even if the QR
        /// image fails to decode. The image is applied through the dispatcher on the UI thread.
        /// </summary>
        private async Task LoadWx()
        {
            var data = new WxLogin();
            var back = await data.PostDataAsync();
            if (back.isFail)
            {
                AlertWindow.Show(back.msg, this);
                return;
            }

            wxsid = back.data.sid;
            try
            {
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.UriSource = new Uri(back.data.url, UriKind.Absolute);
                bitmap.CacheOption = BitmapCacheOption.OnLoad; // 将图像缓存到内存中
                bitmap.EndInit();

                await Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    igWx.Source = bitmap;
                });
            }
            catch
            {
                AlertWindow.Show("二维码加载失败", this);
            }
        }

        /// <summary>
        /// Replacing the reference is what makes any earlier poller see the mismatch and exit.
        /// </summary>
        private void StartWxCheck()
        {
            wxCheck = new Thread(wxCheckDo);
            wxCheck.Start();
        }

        /// <summary>
        /// Polls about once a second while QR login is active. An expired code makes the UI thread
        /// fetch a new QR code and session id. Success is handed to the UI thread, which follows
        /// the same verification, remember-me and line-loading steps as the other login paths. Any
        /// other status, or a failed request, just keeps polling.
        /// </summary>
        private async void wxCheckDo()
        {
            // A poller replaced by a newer one stops, so only one polls at a time.
            var self = Thread.CurrentThread;
            while (isWxLogin && self == wxCheck)
            {
                try
                {
                    // Interrupt from endwxCheckDo wakes a sleeping thread with
                    // ThreadInterruptedException. The exception is swallowed here, and the loop
                    // then checks isWxLogin again.
                    Thread.Sleep(1000);
                } catch
                {

                }

                if (!string.IsNullOrEmpty(wxsid))
                {
                    var back = await new WxLoginCheck() { sid = wxsid }.PostDataAsync();

                    if (back.isSucess)
                    {
                        if (back.data.status == "expired")
                        {
                            // LoadWx touches controls and may show alerts, so it runs through the
                            // dispatcher rather than on the polling thread.
                            Application.Current.Dispatcher.InvokeAsync(() =>
                            {
                                LoadWx();
                            });
                        }
                        else if (back.data.status == "success")
                        {
                            Application.Current.Dispatcher.InvokeAsync(() =>
                            {
                                if (back.data.user.authStatus != 1)
                                {
                                    if (AlertWindow.Show("请实名认证", "根据国家法律的实名制要求，用户需实名认证后才能使用虚拟网络。本平台严格对您的个人信息保密，认证需年满18岁！谢谢配合。", this, true) == true)
                                    {
                                        Tools.OpenWeb(back.data.user.webappUrl);
                                    }
                                }
                                else
                                {
                                    Config.InfoConfig.checkXiyi = true;

                                    if (cbPassword.IsChecked == true)
                                    {
                                        Config.InfoConfig.username = tbName.Text;
                                        Config.InfoConfig.password = tbPass.Password;
                                        Config.InfoConfig.saveUser = true;
                                        Config.InfoConfig.tokenInfo = back.data.user.EnCode();
                                        Config.SaveConfig();
                                    }
                                    else
                                    {
                                        Config.InfoConfig.username = "";
                                        Config.InfoConfig.password = "";
                                        Config.InfoConfig.saveUser = false;
                                        Config.InfoConfig.tokenInfo = "";
                                        Config.SaveConfig();
                                    }

                                    Config.LoginData = back.data.user;
                                    LoadIpListAsync();
                                }
                            });
                            // Ends polling after one success, even when the account still needs
                            // real-name verification, so the result is processed only once.
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Interrupt wakes a poller blocked in Sleep, and Join waits for that thread to finish.
        /// Exceptions from Join are ignored.
        /// </summary>
        private void endwxCheckDo()
        {
            if (null != wxCheck)
            {
                wxCheck.Interrupt();
                try
                {
                    wxCheck.Join();
                }
                catch
                {
                    
                }
            }
        }

        /// <summary>
        /// Stops the poller so it cannot dispatch login work after the window has closed.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            isWxLogin = false;
            endwxCheckDo();
        }
    }
}
