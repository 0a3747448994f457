/*
 * Main window of a VPN line client. It shows the logged-in account and the chosen line, runs four
 * WinForms timers, and drives connecting, IP changing and disconnecting through request objects
 * whose PostDataAsync results carry isFail, msg and data. Choosing a line fetches the server list.
 * Connect then checks the city, server, expiry and protocol, and CheckOneLineAsync asks whether
 * the line is free, may force another session off, and hands over to ChangeIPDo with needConnect
 * set. A successful IP change leads to connectVpn, which writes a config file and adds the tunnel
 * service, and vpnStartTime marks the connected state that the counting, heartbeat and disconnect
 * code read. Closing the window hides it to the tray unless CloseByUser is set.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using lorlatra.pages;
using lorlatra.Tunnel;
using lorlatra.tools;
using lorlatra.uc;
using Newtonsoft.Json;
using static lorlatra.tools.Config;
using Application = System.Windows.Application;
using Timer = System.Windows.Forms.Timer;

namespace lorlatra
{
    public partial class MainWindow : Window
    {
        MainWindowMode mode = new MainWindowMode(); //数据整体
        IpListBack SelectLine; // 选择的线路
        /// <summary>
        /// This holds the lowest-sort server returned by GetConnectServerInfoAsync. ConnectClick
        /// refuses to proceed while it is null.
        /// </summary>
        ServerListBack ServerConnectInfo;
        /// <summary>
        /// Set by the tray menu's close item; while false, Window_Closing cancels the close and
        /// hides the window instead.
        /// </summary>
        public bool CloseByUser = false;
        NotifyIcon notifyIcon;
        /// <summary>
        /// Ticks every 15 seconds from window load until close, posting a heartbeat for the
        /// selected line.
        /// </summary>
        Timer HeartBeatTimer = new Timer();
        /// <summary>
        /// Started by StartTimer on connect and stopped by EndTimer; refreshes the connected-time
        /// text each second.
        /// </summary>
        Timer CountBeatTimer = new Timer();
        Timer LineLeftTimer = new Timer();
        /// <summary>
        /// Its interval is set in StartTimer from autoChangeIpTime in seconds, and it only runs
        /// while connected with auto change switched on.
        /// </summary>
        Timer AutoChangeIpTimer = new Timer();



        public MainWindow()
        {
            InitializeComponent();

            // 拖动窗口
            MouseDown += (x, y) =>
            {
                if (y.LeftButton == MouseButtonState.Pressed)
                {
                    DragMove();
                }
            };
            // The XAML bindings read from mode.
            DataContext = mode;

        }

        /// <summary>
        /// Pulls the current line from Config; a null line leaves the UI and Connect button as they
        /// are. With a line, the server list is requested without awaiting, so btnConnect is
        /// enabled before ServerConnectInfo is filled, and ConnectClick rejects a click that comes
        /// before it is.
        /// </summary>
        public void setSelectLine()
        {
            SelectLine = Config.SelectIpData;
            if (SelectLine != null)
            {
                runLineName.Text = SelectLine.username;
                tbTime.Text = TimeStrFun();
                tbTime.ToolTip = SelectLine.endTime;
                GetConnectServerInfoAsync();
                btnConnect.IsEnabled = true;
            }
        }


        // 窗口加载显示后
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Order matters: the leftover tunnel is removed, initData disables Connect and fills
            // the account fields, the timers and tray icon start, and only then does setSelectLine
            // re-enable Connect if a line is already chosen.
            InitVPN();

            initData();
            InitTimer();
            InitIcon();



            tbVersion.Text = Application.ResourceAssembly.GetName().Version.ToString();

            setSelectLine();

            frame.Navigate(new PageMain());

            // 加载IP
            LoadIpAsync();

        }

        /// <summary>
        /// 加载IP
        /// </summary>
        /// <returns></returns>
        private async Task LoadIpAsync()
        {
            // Empty fields in the lookup result keep the text already shown.
            var ipResult = await Tools.GetIPAsync();
            if (!string.IsNullOrEmpty(ipResult.ip)) runIp.Text = ipResult.ip;
            if (!string.IsNullOrEmpty(ipResult.address)) runCity.Text = ipResult.address;
        }



        // 启动计时器
        private void InitTimer()
        {
            // The heartbeat starts at once even with no line; its tick returns early until
            // SelectLine is set.
            HeartBeatTimer.Interval = 1000 * 15;// 15秒
            HeartBeatTimer.Tick += HeartBeatTimer_Tick;
            HeartBeatTimer.Start();

            // Only configured here; StartTimer starts it after a connection.
            CountBeatTimer.Interval = 1000 * 1;
            CountBeatTimer.Tick += CountBeatTimer_Tick;

            // No interval is set here; StartTimer assigns it from config before each start.
            AutoChangeIpTimer.Tick += AutoChangeIpTimer_Tick;

            LineLeftTimer.Interval = 1000 * 1;
            LineLeftTimer.Tick += LineLeftTimer_Tick;
            LineLeftTimer.Start();
        }

        /// <summary>
        /// Non-null while a tunnel is treated as up: set in connectVpn after the service is added,
        /// cleared in Not_Connect_Click.
        /// </summary>
        DateTime? vpnStartTime = null;
        /// <summary>
        /// Lets the tray balloon show only on the first hide through the window's close button.
        /// </summary>
        private bool isFirstClose = true;

        private void LineLeftTimer_Tick(object sender, EventArgs e)
        {
            if (SelectLine == null) return;
            tbTime.Text = TimeStrFun();
        }
        /// <summary>
        /// Formats the time left until endTime, dropping seconds. E.g. 1 day 2 hours 30 minutes 40
        /// seconds ahead gives days 1, hours 2, minutes 30. An unparseable endTime gives an empty
        /// string and a past one the expired text.
        /// </summary>
        private string TimeStrFun()
        {
            DateTime end;
            if (DateTime.TryParse(SelectLine.endTime, out end))
            {
                var left = end - DateTime.Now;
                if (left.TotalSeconds > 0)
                {
                    return $"剩余{left.Days}天{left.Hours}小时{left.Minutes}分";
                }
                else
                {
                    return "已过期";
                }
            }
            return "";
        }



        private void CountBeatTimer_Tick(object sender, EventArgs e)
        {
            if (!vpnStartTime.HasValue)
            {
                return;
            }
            // E.g. started at 10:00:00 and now 11:05:07 the same day gives 0 days, 1 hour, 5
            // minutes, 7 seconds.
            var timeSpan = DateTime.Now.Subtract(vpnStartTime.Value);
            tbState.Text = string.Format("已连接时间 {0}天 {1}小时 {2}分 {3}秒", timeSpan.Days, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);


        }

        private void AutoChangeIpTimer_Tick(object sender, EventArgs e)
        {
            // Each tick asks for a new IP, unless auto change was switched off after start, no
            // line is selected, or city mode (lineCityType 1) has no city chosen.
            if (!Config.InfoConfig.autoChangeIp)
            {
                return;
            }
            if (SelectLine == null)
            {
                return;
            }
            if (Config.InfoConfig.lineCityType == 1 && !Config.InfoConfig.cityId.HasValue)
            {
                return;
            }
            ChangeIPDo();
        }



        // 心跳逻辑
        private void HeartBeatTimer_Tick(object sender, EventArgs e)
        {
            if (SelectLine == null) return;
            var heart = new HeartBeat();
            // Seconds connected, or 0 while disconnected; a 90-second-old connection reports 90.
            if (!vpnStartTime.HasValue)
            {
                heart.seconds = 0;
            }
            else
            {
                heart.seconds = (int)DateTime.Now.Subtract(vpnStartTime.Value).TotalSeconds;
            }
            heart.lineid = SelectLine.id;
            // Not awaited, and its result is not read.
            heart.PostDataAsync();
        }


        // 启动托盘
        private void InitIcon()
        {
            // The guard keeps a second call from making a duplicate tray icon.
            if (this.notifyIcon == null)
            {
                this.notifyIcon = new NotifyIcon()
                {
                    BalloonTipText = "我在这里！",
                    Text = "renlator",
                    Icon = lorlatra.Properties.Resources.icon,
                    Visible = true
                };
                this.notifyIcon.MouseClick += new System.Windows.Forms.MouseEventHandler(OnNotifyIconClick);
                this.notifyIcon.ContextMenu = new System.Windows.Forms.ContextMenu();
                // This item sets CloseByUser, so its close goes through instead of hiding.
                this.notifyIcon.ContextMenu.MenuItems.Add("关闭", new EventHandler(close_Click));
            }
        }

        /// <summary>
        /// Needs InitIcon to have run; after CloseIcon the field is null.
        /// </summary>
        private void ShowIconTip(string msg)
        {
            notifyIcon.BalloonTipText = msg;
            notifyIcon.ShowBalloonTip(1000);
        }

        private void close_Click(object sender, EventArgs e)
        {
            CloseByUser = true;
            this.Close();
        }

        /// <summary>
        /// Disposing removes the icon from the tray; the field is cleared so a repeat call does
        /// nothing.
        /// </summary>
        public void CloseIcon()
        {
            if (notifyIcon != null)
            {
                this.notifyIcon.Dispose();
                notifyIcon = null;
            }
        }

        private void OnNotifyIconClick(object sender, EventArgs e)
        {
            this.Show();
            this.Activate();
            this.WindowState = WindowState.Normal;
        }

        /// <summary>
        /// Fills the account fields from Config.LoginData. serviceCode must be an absolute URI, or
        /// the Uri constructor throws.
        /// </summary>
        private void initData()
        {
            btnConnect.IsEnabled = false;
            tbInfo.Text = "";
            tbState.Text = "";
            tbManagePhone.Text = Config.LoginData.serviceMobile;
            this.userName.Text = Config.LoginData.username;
            this.userPhone.Text = "(" + Config.LoginData.mobile + ")";
            imageQRcode.Source = new BitmapImage(new Uri(Config.LoginData.serviceCode));
        }
        private void Min_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // Window_Closing turns this into a hide unless CloseByUser is set, so the balloon
            // below tells the user the app is still in the tray.
            this.Close();

            if (isFirstClose)
            {
                isFirstClose = false;
                ShowIconTip("我在这里！");
            }
        }

        /// <summary>
        /// Does nothing without a line; navigation is skipped when this page is already shown, so
        /// it is not made again.
        /// </summary>
        private void Link_Set_Click(object sender, MouseButtonEventArgs e)
        {
            if (SelectLine == null) return;
            if (frame.Content.GetType() != typeof(PageConnectSet))
            {
                frame.Navigate(new PageConnectSet());
            }
        }

        private void Choose_Line_Click(object sender, MouseButtonEventArgs e)
        {
            if (frame.Content.GetType() != typeof(PageChooseLine))
            {
                frame.Navigate(new PageChooseLine());
            }
        }

        private void Using_Tutorials_Click(object sender, MouseButtonEventArgs e)
        {
            Tools.OpenWeb(Config.ExeConfig.helpUrl);
        }

        private void Buy_Click(object sender, MouseButtonEventArgs e)
        {
            Tools.OpenWeb(Config.LoginData.webappUrl);
        }

        private void Renew_Click(object sender, MouseButtonEventArgs e)
        {
            Tools.OpenWeb(Config.LoginData.webappUrl);
        }

        /// <summary>
        /// Requests servers of the type given by InfoConfig.isHigh. On failure or an empty list an
        /// alert is shown and ServerConnectInfo keeps its old value; otherwise the entry with the
        /// smallest sort wins, e.g. sorts 3, 1, 2 pick the one with 1.
        /// </summary>
        private async Task GetConnectServerInfoAsync()
        {
            var serverList = new ServerList();
            serverList.ServerType = InfoConfig.isHigh;
            var result = await serverList.PostDataAsync();
            if (result.isFail)
            {
                AlertWindow.Show(result.msg, this);
                return;
            }
            if (result.data.Count == 0)
            {
                AlertWindow.Show("无法获取服务器数据，请联系供应商", this);
                return;
            }
            ServerConnectInfo = result.data.OrderBy(t => t.sort).First();
        }
        // 连接
        private void ConnectClick(object sender, RoutedEventArgs e)
        {
            // Each check returns with an alert and leaves Connect enabled.
            if (Config.InfoConfig.lineCityType == 1 && !Config.InfoConfig.cityId.HasValue)
            {
                AlertWindow.Show("请先选择城市，再拨号", this);
                return;
            }

            if (SelectLine == null || ServerConnectInfo == null)
            {
                AlertWindow.Show("服务器数据错误，请联系供应商", this);
                return;
            }
            if (Tools.TimeExpire(SelectLine.endTime))
            {
                AlertWindow.Show("提示", "时间不足，连接失败", this, false);
                return;
            }

            // Per the alerts, vpnType 1 (L2TP) needs keytype 2 or more and vpnType 2 (SSTP) needs
            // 3 or more; any other vpnType passes with no check.
            switch (InfoConfig.vpnType)
            {
                case 1:
                    if (ServerConnectInfo.keytype < 2)
                    {
                        AlertWindow.Show("当前线路不支持L2TP", this);
                        return;
                    }
                    break;
                case 2:
                    if (ServerConnectInfo.keytype < 3)
                    {
                        AlertWindow.Show("当前线路不支持SSTP", this);
                        return;
                    }
                    break;
            }

            // Stays disabled until the connect chain connects or re-enables it on failure.
            btnConnect.IsEnabled = false;
            CheckOneLineAsync();
        }

        /// <summary>
        /// A check result of 1 means the line is free, and it goes straight to changing the IP and
        /// connecting. Otherwise the user may force the other session off, and only a disconnect
        /// result of 1 goes on. Each failure path re-enables Connect.
        /// </summary>
        private async Task CheckOneLineAsync()
        {
            var checkLine = new CheckLine() { lineid = SelectLine.id };
            var result = await checkLine.PostDataAsync();
            if (result.isFail)
            {
                btnConnect.IsEnabled = true;
                return;
            }
            if (result.data == 1)
            {
                ChangeIPDo(true);
                return;
            }
            var confirm = AlertWindow.Show("提示", "当前线路已被占用在线，是否强制下线后连接？", this, true);
            if (confirm != true)
            {
                btnConnect.IsEnabled = true;
                return;
            }
            var disline = new DisConnectLine { lineid = SelectLine.id };
            var disResult = await disline.PostDataAsync();
            if (disResult.isFail)
            {
                btnConnect.IsEnabled = true;
                return;
            }
            if (disResult.data != 1)
            {
                AlertWindow.Show("强制下线失败，请重试！或者切换线路/联系售后处理", this);
                btnConnect.IsEnabled = true;
                return;
            }
            ChangeIPDo(true);
        }

        /// <summary>
        /// A manual IP change; with needConnect false, errors are reported by alert and tray
        /// balloon.
        /// </summary>
        private void Change_IP_Click(object sender, RoutedEventArgs e)
        {
            if (SelectLine == null)
            {
                AlertWindow.Show("请先选择线路，再切换IP", this);
                return;
            }
            if (Config.InfoConfig.lineCityType == 1 && Config.InfoConfig.city == null)
            {
                AlertWindow.Show("请先选择城市，再切换IP", this);
                return;
            }
            ChangeIPDo();
        }

        private void ChangeIPDo(bool needConnect = false)
        {
            // The node saved in Config is asked for again; -1 means none chosen.
            var change = new ChangeIP
            {
                lineid = SelectLine.id,
                provinceid = Config.InfoConfig.provinceId ?? -1,
                cityid = Config.InfoConfig.cityId ?? -1,
                lineSpeed = Config.InfoConfig.lineType ?? 1,
                nodecode = Config.InfoConfig.nodecode
            };
            // Not awaited. ChangeTheIpAsync reports its own failures.
            ChangeTheIpAsync(change, needConnect);
        }

        /// <summary>
        /// needConnect tells the two kinds of caller apart. From the connect chain, failures
        /// quietly re-enable Connect and success calls connectVpn. From a manual or timed change,
        /// failures alert and success only shows a balloon. On success the new city and IP are
        /// stored on SelectLine and shown.
        /// </summary>
        private async Task ChangeTheIpAsync(ChangeIP change, bool needConnect = false)
        {
            var result = await change.PostDataAsync();
            if (result.isFail)
            {
                if (needConnect)
                {
                    btnConnect.IsEnabled = true;
                }
                else
                {
                    AlertWindow.Show("网络异常，请断开-重连后再尝试切换！", this);
                    ShowIconTip(SelectLine.cityname + "连接失败");
                }
                return;
            }
            if (result.data.result != 1)
            {
                if (needConnect)
                {
                    btnConnect.IsEnabled = true;
                }
                else
                {
                    AlertWindow.Show("切换IP失败：" + result.data.message, this);
                    ShowIconTip(SelectLine.cityname + "连接失败");
                }
                return;
            }
            if (SelectLine != null)
            {
                SelectLine.cityid = result.data.cityid;
                // E.g. province A and city B give the name A-B.
                SelectLine.cityname = result.data.provincename + "-" + result.data.cityname;
                SelectLine.ip = result.data.ip;
                runCity.Text = SelectLine.cityname;
                runIp.Text = SelectLine.ip;
                if (needConnect)
                {
                    connectVpn();
                }
                else
                {
                    ShowIconTip(SelectLine.cityname + "连接成功");
                }
            }

        }

        /// <summary>
        /// Only acts while connected. It removes the tunnel service, stops the counters, reports
        /// the disconnect without awaiting, and deletes the config file written by connectVpn.
        /// </summary>
        private void Not_Connect_Click(object sender, RoutedEventArgs e)
        {
            if (!vpnStartTime.HasValue) return;
            Service.Remove(MainNewWindow.configFile, true);
            vpnStartTime = null;
            EndTimer();
            CallVpnDisconnect();
            btnConnect.IsEnabled = true;
            System.IO.File.Delete(MainNewWindow.configFile);
        }


        private void InitVPN()
        {
            // A tunnel left up by an earlier run is taken down, so connecting starts clean.
            Service.Remove(MainNewWindow.configFile, true);
        }

        private void setSelectLineInfoToUI()
        {
            if (SelectLine == null) return;
            this.runIp.Text = SelectLine.ip;
            runCity.Text = SelectLine.cityname;
        }

        /// <summary>
        /// Stopping and restarting AutoChangeIpTimer applies a changed interval; e.g.
        /// autoChangeIpTime 300 gives 300000 ms, a new IP every five minutes.
        /// </summary>
        private void StartTimer()
        {
            if (!CountBeatTimer.Enabled)
            {
                CountBeatTimer.Start();
            }
            if (AutoChangeIpTimer.Enabled)
            {
                AutoChangeIpTimer.Stop();
            }
            if (Config.InfoConfig.autoChangeIp)
            {
                AutoChangeIpTimer.Interval = Config.InfoConfig.autoChangeIpTime * 1000;
                AutoChangeIpTimer.Start();
            }
        }
        /// <summary>
        /// HeartBeatTimer and LineLeftTimer keep running; the heartbeat reports 0 seconds once
        /// vpnStartTime is cleared.
        /// </summary>
        private void EndTimer()
        {
            tbState.Text = "";
            CountBeatTimer.Stop();
            AutoChangeIpTimer.Stop();
        }

        /// <summary>
        /// Reports the outcome under the line's username: result 1 here, and 0 with the error text
        /// in CallVpnFail.
        /// </summary>
        private async Task CallVpnSuccess()
        {
            var cmd = new ConnectResult()
            {
                linename = SelectLine.username,
                result = 1,
                message = ""
            };
            await cmd.PostDataAsync();
        }

        private async Task CallVpnFail(string msg)
        {
            var cmd = new ConnectResult()
            {
                linename = SelectLine.username,
                result = 0,
                message = msg
            };
            await cmd.PostDataAsync();
        }

        private async Task CallVpnDisconnect()
        {
            var cmd = new DisconnectResult()
            {
                linename = SelectLine.username,
            };
            await cmd.PostDataAsync();
        }

        /// <summary>
        /// Writes the generated config and adds the tunnel service. On any exception the failure is
        /// reported and shown, Connect is re-enabled and the file deleted. vpnStartTime is set and
        /// counting starts only after the add succeeds.
        /// </summary>
        private void connectVpn()
        {
            try
            {
                System.IO.File.WriteAllText(MainNewWindow.configFile, MainNewWindow.generateNewConfig());
                Service.Add(MainNewWindow.configFile, true);
            }
            catch (Exception x)
            {
                CallVpnFail(x.Message);
                AlertWindow.Show(x.Message, this);
                btnConnect.IsEnabled = true;
                System.IO.File.Delete(MainNewWindow.configFile);
                return;
            }
            vpnStartTime = DateTime.Now;
            StartTimer();
            CallVpnSuccess();
        }

        private IpListBack SelectLineInfo()
        {
            return Config.SelectIpData;
        }

        /// <summary>
        /// Runs cmd on a worker thread in a hidden cmd.exe and completes when the shell exits.
        /// </summary>
        private async Task RunCmd(string cmd)
        {
            await Task.Run(() =>
            {
                using var process = new Process()
                {
                    StartInfo =
                    {
                        FileName = "cmd.exe",
                        UseShellExecute = false,
                        RedirectStandardInput = true,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true,
                        CreateNoWindow = true
                    }
                };
                process.Start();
                // The command runs through cmd.exe's standard input, followed by "exit" so the
                // shell terminates. Its output is read and dropped, so a full pipe can't block it.
                process.BeginErrorReadLine();
                process.StandardInput.WriteLine(cmd);
                process.StandardInput.WriteLine("exit");
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
            });
        }

        /// <summary>
        /// Stops all four timers and removes the tray icon, so no tick or balloon fires after the
        /// window closes.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            HeartBeatTimer.Stop();
            CountBeatTimer.Stop();
            LineLeftTimer.Stop();
            AutoChangeIpTimer.Stop();
            CloseIcon();
        }

        /// <summary>
        /// Unless the close came from the tray menu, it only hides the window, so timers and the
        /// tunnel keep running.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (!CloseByUser)
            {
                e.Cancel = true;
                this.Hide();
            }

        }

        /// <summary>
        /// The sender is cast directly, so this handler must be attached to a TextBlock.
        /// </summary>
        private void Name_Clipboard_Click(object sender, MouseButtonEventArgs e)
        {
            Tools.CopyToClipboard(((TextBlock)sender).Text);
        }

        private void Line_Clipboard_Click(object sender, MouseButtonEventArgs e)
        {
            // Likewise, this handler must sit on a Run.
            Tools.CopyToClipboard(((Run)sender).Text);
        }
    }
}
