/*
 * Main window shown after login: it displays the user and the selected line, hosts the node-list
 * page in a frame, and turns a tunnel on and off. Connect moves connectState through connecting,
 * connected, disconnecting and disconnect. On connect it checks expiry, asks the server through
 * BeforeConnect, switches IP to the chosen node if needed, writes the tunnel config to tmp.conf
 * beside the exe and installs it with Service.Add. A background thread reads the adapter's byte
 * counters every second and runs any pending network test. A 15-second timer posts heartbeats and
 * calls Connect once the line's end time passes, which disconnects. Closing from the window only
 * hides it to the tray; CloseMainWindow does the real close and tears everything down.
 */
using lorlatra.newPage;
using lorlatra.page;
using lorlatra.Properties;
using lorlatra.Tunnel;
using lorlatra.Tunnel.Driver;
using lorlatra.tools;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Threading;
using DialogResult = System.Windows.Forms.DialogResult;
using Timer = System.Windows.Forms.Timer;
using Application = System.Windows.Application;
using System.IO;
using System.Diagnostics;
using System.Net.Http;
using System.Security.Cryptography;

namespace lorlatra
{
    /// <summary>
    /// MainNewWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainNewWindow : Window
    {
        /// <summary>
        /// Only CloseMainWindow sets this. While it is false, Window_Closing cancels every close
        /// and hides the window instead, so the process stays in the tray.
        /// </summary>
        private bool CloseByUser = false;
        /// <summary>
        /// Created once by InitIcon and disposed and nulled by CloseIcon. ShowIconTip dereferences
        /// it without a check, so it must not run after CloseIcon.
        /// </summary>
        private NotifyIcon notifyIcon = null;

        /// <summary>
        /// Keeps its initial value until the node page finishes loading and calls SetLoaded;
        /// Connect refuses to act before then. Written on the UI thread and also read by the
        /// tailTransfer thread.
        /// </summary>
        public ConnectState connectState;
        private Thread transferUpdateThread;
        /// <summary>
        /// Volatile because tailTransfer's loop polls it from another thread. Window_Closing clears
        /// it to end that loop.
        /// </summary>
        private volatile bool threadsRunning = false;
        /// <summary>
        /// Holds a clone of the node picked on the page, not the list item itself. Window_Closed
        /// saves its ids to InfoConfig, and Connect compares it with InfoConfig to decide whether
        /// to switch IP first.
        /// </summary>
        private ProvinceNodeListBack selectCityNode = null;

        /// <summary>
        /// Makes the tray balloon appear only on the first close-button click.
        /// </summary>
        private bool isFirstClose = true;

        static readonly string exeDirectory = System.IO.Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
        /// <summary>
        /// The same path is written on connect, deleted on disconnect and close, and passed to
        /// Service.Add, Service.Remove and Service.GetAdapter, so these calls act on the same
        /// tunnel.
        /// </summary>
        internal static readonly string configFile = System.IO.Path.Combine(exeDirectory, "tmp.conf");

        /// <summary>
        /// Set from Config.SelectIpData when the window is built and replaced whenever
        /// SelectIpDataChanged fires. InitShow and UpdateInfoShow read it.
        /// </summary>
        IpListBack lineInfo = Config.SelectIpData;

        /// <summary>
        /// A WinForms timer, so its Tick runs on the UI thread and can touch controls and
        /// connectState directly.
        /// </summary>
        private Timer HeartBeatTimer = new Timer();
        /// <summary>
        /// Set on the UI thread by NeedTestNetwork and consumed by tailTransfer. The test therefore
        /// runs only on a pass that is connected and has read the adapter.
        /// </summary>
        private bool isNeedTestNetwork = false;

        /// <summary>
        /// Reset on each successful connect. Heartbeats report the whole seconds elapsed since this
        /// time.
        /// </summary>
        private DateTime vpnStartTime = DateTime.Now;


        public MainNewWindow()
        {
            InitializeComponent();

            this.MouseDown += (x, y) =>
            {
                // A left press anywhere on the window's surface starts DragMove, so the window can
                // be dragged from any point.
                if (y.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                {
                    this.DragMove();
                }
            };

            // Static event: the subscription keeps this window reachable, so Window_Closed removes
            // it.
            Config.SelectIpDataChanged += Config_SelectIpDataChanged;
        }

        ~MainNewWindow()
        {
            Config.SelectIpDataChanged -= Config_SelectIpDataChanged;
        }

        /// <summary>
        /// Fires when Config.SelectIpData is replaced. It refreshes the name, time labels and
        /// spConnect from the new value, and InitShow dereferences that value.
        /// </summary>
        private void Config_SelectIpDataChanged(object? sender, Config.IpDataChangedEventArgs e)
        {
            lineInfo = e.NewValue;

            InitShow();
        }

        private void Min_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // Close goes through Window_Closing. Unless CloseByUser is set, this only hides the
            // window, so the balloon can still be shown afterwards.
            this.Close();
            if (this.isFirstClose)
            {
                this.isFirstClose = false;
                ShowIconTip("我在这里！");
            }
        }


        private void ShowIconTip(string msg)
        {
            notifyIcon.BalloonTipText = msg; // 设置气泡的文本 
            notifyIcon.ShowBalloonTip(1000); // 显示气泡，1000表示显示时间1秒
        }


        // 初始化图标和菜单
        private void InitIcon()
        {
            // Guarded so that repeated calls do not create a second tray icon.
            if (notifyIcon == null)
            {
                notifyIcon = new NotifyIcon()
                {
                    BalloonTipText = "我在这里！", // 设置气泡的文本 
                    Text = "renlator",
                    Icon = Properties.Resources.icon,
                    Visible = true
                };

                // 当用户点击图标时显示窗口
                notifyIcon.MouseClick += OnNotifyIconClick;
                notifyIcon.ContextMenu = new System.Windows.Forms.ContextMenu();

                var mis = notifyIcon.ContextMenu.MenuItems;

                mis.Add("登出", new EventHandler(logout_Click));

                mis.Add("关闭", new EventHandler(close_Click));
            }
        }

        // 点击图标后显示窗口
        private void OnNotifyIconClick(object? sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Show undoes Hide from Window_Closing, and setting WindowState to Normal undoes a
            // minimize, so a tray click restores the window from either state.
            this.Show();
            this.Activate();
            this.WindowState = WindowState.Normal;
        }

        private void close_Click(object? sender, EventArgs e)
        {
            CloseMainWindow();
        }

        private void logout_Click(object? sender, EventArgs e)
        {
            // On confirmation it clears the login and the selected line, blanks the saved token
            // and saves the config. It then opens a new login window before closing this one
            // through CloseMainWindow, which tears the tunnel down instead of hiding.
            bool? result = AlertWindow.Show("是否关闭酷熊代理？", "点击“确定”：关闭代理且代理中的程序将走本地；点击“取消”：取消，并继续使用代理。", this, true);

            if (result == true)
            {
                // 点击了确定
                Config.LoginData = null;
                Config.SelectIpData = null;

                Config.InfoConfig.tokenInfo = "";
                Config.SaveConfig();

                var win = new LoginWindow();
                win.Show();

                CloseMainWindow();
            }
        }

        public void CloseMainWindow()
        {
            CloseByUser = true;

            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs in this order: labels, tray icon, version, then the node page. The page later
            // calls SetLoaded and SetSelectCity back on this window. The transfer thread and
            // heartbeat start only after that.
            InitShow();
            InitIcon();
            SetVersionShow();

            frame.Navigate(new PageMainNew());

            threadsRunning = true;
            transferUpdateThread = new Thread(tailTransfer);
            transferUpdateThread.Start();

            InitTimer();
        }

        private void InitTimer()
        {
            // 15000 ms, so one heartbeat every 15 seconds.
            HeartBeatTimer.Interval = 15000;

            HeartBeatTimer.Tick += HeartBeatTimer_Tick;
            HeartBeatTimer.Start();
        }

        private void HeartBeatTimer_Tick(object? sender, EventArgs e)
        {
            // Heartbeats are sent only while connected. Example: connected at 10:00:00 and ticking
            // at 10:00:45 sends seconds = 45.
            if (this.connectState == ConnectState.connected)
            {
                var heart = new HeartBeat();
                heart.seconds = (int)DateTime.Now.Subtract(vpnStartTime).TotalSeconds;

                heart.lineid = Config.SelectIpData.id;

                // The post is started but not awaited, so a slow server never delays the tick.
                heart.PostDataAsync();

                // 判断是否过期

                DateTime et;
                // An end time that has passed, or one that does not parse, counts as expired.
                // Because the state is connected, Connect then takes its disconnect branch.
                if (DateTime.TryParse(Config.SelectIpData.endTime, out et))
                {
                    if (et.CompareTo(DateTime.Now) < 0)
                    {
                        Connect();
                    }
                }
                else
                {
                    Connect();
                }
            }
        }


        private void InitShow()
        {
            // Config.LoginData and lineInfo must be non-null here, or this throws.
            runName.Text = Config.LoginData.username;
            tbLeftTime.Text = lineInfo.leftTimeStr();
            tbEndTime.Text = lineInfo.endTime;
            spConnect.Visibility = Visibility.Hidden;
        }

        private void SetVersionShow()
        {
            var version = Assembly.GetExecutingAssembly().GetName().Version;

            runVersion.Text = version.ToString();
        }

        private void Window_Closed(object? sender, EventArgs e)
        {
            // Saves the chosen node's ids so the next PageMainNew load can find and reselect it,
            // and so a later Connect sees no change and does not switch IP again.
            if (selectCityNode != null)
            {
                Config.InfoConfig.cityId = selectCityNode.cityid;
                Config.InfoConfig.provinceId = selectCityNode.provinceid;
                Config.InfoConfig.nodecode = selectCityNode.nodecode;
                Config.InfoConfig.lineType = selectCityNode.lineType;

                Config.SaveConfig();
            }

            Config.SelectIpDataChanged -= Config_SelectIpDataChanged;
            CloseIcon();
        }


        private void Window_Closing(object? sender, CancelEventArgs e)
        {
            // Any close not started by CloseMainWindow is cancelled and turned into Hide, keeping
            // the tunnel and threads alive.
            if (!CloseByUser)
            {
                e.Cancel = true;

                Hide();
                return;
            }


            // Teardown order: stop the heartbeat, stop the transfer thread, stop auto IP
            // switching, and only then remove the tunnel and delete its config file.
            HeartBeatTimer.Stop();

            threadsRunning = false;
            // Interrupt wakes tailTransfer from Thread.Sleep with ThreadInterruptedException. Its
            // catch blocks swallow that, and the loop then sees threadsRunning is false and ends,
            // so Join returns promptly.
            transferUpdateThread.Interrupt();

            StopAutoChangeIp();

            try
            {
                transferUpdateThread.Join();
            }
            catch { }

            Service.Remove(configFile, true);
            try
            {
                // Deletion failures are ignored so the window still finishes closing.
                File.Delete(configFile);
            }
            catch (Exception ee)
            {

            }
        }

        /// <summary>
        /// Called by PageMainNew once its node list has loaded. It moves out of the initial state
        /// so Connect accepts clicks and the UI shows the disconnected look.
        /// </summary>
        public void SetLoaded()
        {
            this.connectState = ConnectState.disconnect;
            ConnectSet();
        }

        /// <summary>
        /// Null clears the selection. Otherwise a clone is stored, so later IsSelect or IsFavorite
        /// changes on the page's item do not affect it.
        /// </summary>
        public void SetSelectCity(ProvinceNodeListBack node)
        {
            if (node == null)
            {
                this.selectCityNode = null;
            }
            else
            {
                this.selectCityNode = node.Clone();
            }

            SetSelectCityShow();
        }

        public void SetSelectCityShow()
        {
            // With nothing selected the label keeps whatever text it had before.
            if (this.selectCityNode == null)
            {
                return;
            }

            string msg = "";
            // The prefix test avoids repeating the province. Example: province "P" with city "P
            // random" shows "P random", while city "East n1" shows "PEast n1", joined with no
            // separator.
            if (this.selectCityNode.cityname.StartsWith(this.selectCityNode.provincename))
            {
                msg = this.selectCityNode.cityname;
            }
            else
            {
                msg = this.selectCityNode.provincename + this.selectCityNode.cityname;
            }

            tbAreaShow.Text = "当前选中区域：" + msg;
        }

        public void CloseIcon()
        {
            if (notifyIcon != null)
            {
                // Disposing removes the icon from the tray, and nulling it lets InitIcon build a
                // fresh one.
                notifyIcon.Dispose();
                notifyIcon = null;
            }
        }

        // 点火、断开
        static readonly TimeSpan ThrottleInterval = TimeSpan.FromMilliseconds(1000);
        /// <summary>
        /// Identifies the current Connect click. TestNetwork tags its result with the value it had
        /// at the start and acts on a failure only if the value is unchanged.
        /// </summary>
        private string runGuid;
        /// <summary>
        /// Starts at construction time, so clicks within the first second after the window is built
        /// are dropped.
        /// </summary>
        private DateTime _lastClickTime = DateTime.Now;
        private void Connect_Click(object sender, MouseButtonEventArgs e)
        {
            // Changed on every click, including throttled ones, so any network test already in
            // flight becomes stale.
            runGuid = Guid.NewGuid().ToString();

            var now = DateTime.Now;

            // Example: accepted clicks at 0 ms, then clicks at 600 ms and 1200 ms. The 600 ms
            // click is dropped because less than 1000 ms has passed, and the 1200 ms click is
            // accepted. Only accepted clicks move _lastClickTime.
            if (now - _lastClickTime < ThrottleInterval)
            {
                return;
            }
            _lastClickTime = now;

            Connect();
        }

        /// <summary>
        /// Works as a state machine. It shows an alert while loading, ignores clicks while
        /// connecting or disconnecting (the awaits below yield the UI thread, so re-entry is
        /// possible), disconnects when connected, and otherwise runs the connect sequence.
        /// </summary>
        private async Task Connect()
        {
            if (this.connectState == ConnectState.loadding)
            {
                AlertWindow.Show("正在初始化，请稍后", this);

                return;
            }

            if (this.connectState == ConnectState.connecting || this.connectState == ConnectState.disconnecting)
            {
                return;
            }
            else if (this.connectState == ConnectState.connected)
            {
                // Set before the background removal so that clicks during it hit the ignore
                // branch.
                this.connectState = ConnectState.disconnecting;

                ConnectSet();

                await Task.Run(() =>
                {
                    // Runs on a pool thread so the UI stays responsive while the tunnel is
                    // removed. A failed file delete is ignored.
                    Service.Remove(configFile, true);
                    try
                    {
                        File.Delete(configFile);
                    }
                    catch (Exception x)
                    {

                    }
                });

                this.connectState = ConnectState.disconnect;

                ConnectSet();

                // 调用代理关闭统计接口
                CallVpnDisconnect();
            } // 断开
            else
            {
                // 判断线路

                if (Config.SelectIpData.lefttime < 0)
                {
                    // A negative lefttime, a past endTime or an unparseable endTime all refuse to
                    // connect, with the same alert.
                    AlertWindow.Show("线路过期，请购买线路！", this);
                    return;
                }
                else
                {
                    DateTime et;
                    if (DateTime.TryParse(Config.SelectIpData.endTime, out et))
                    {
                        if (et.CompareTo(DateTime.Now) < 0)
                        {
                            AlertWindow.Show("线路过期，请购买线路！", this);
                            return;
                        }
                    }
                    else
                    {
                        AlertWindow.Show("线路过期，请购买线路！", this);
                        return;
                    }
                }

                // Set before the first await so re-entry is blocked. The visible state is updated
                // only at ConnectSet below, after the server allows the connection.
                this.connectState = ConnectState.connecting;

                // 调用开始接口
                var startR = await new BeforeConnect() { linename = Config.SelectIpData.username }.PostDataAsync();
                // A transport failure shows the helper's message, and a reply whose is_available
                // is not 1 shows the server's message. Either way the state returns to disconnect.
                if (startR.isFail)
                {
                    this.connectState = ConnectState.disconnect;

                    ConnectSet();
                    // 提示错误

                    AlertWindow.Show(startR.msg, this);

                    return;
                }
                else if (startR.data.is_available != 1)
                {
                    this.connectState = ConnectState.disconnect;

                    ConnectSet();

                    AlertWindow.Show(startR.data.message, this);

                    return;
                }

                ConnectSet();

                // 开始连接前，先做下切换线路，如果不用做一次，按照列表的默认线路连接
                var info = Config.InfoConfig;
                // The IP is switched only when the picked node differs from the one saved in
                // InfoConfig. Otherwise the line's current server assignment is used.
                // ChangeTheIpAsync is called without a network test and shows its own alert on
                // failure.
                if (selectCityNode != null)
                {
                    // 判断是否切换IP
                    if (info.cityId != selectCityNode.cityid ||
                        info.provinceId != selectCityNode.provinceid ||
                        info.lineType != selectCityNode.lineType ||
                        info.nodecode != selectCityNode.nodecode
                       )
                    {
                        if (!await ChangeTheIpAsync(false, selectCityNode.cityid, selectCityNode.provinceid, selectCityNode.lineType, selectCityNode.nodecode))
                        {
                            // 切换线路失败， 错误提示已经在上面写了。
                            this.connectState = ConnectState.disconnect;
                            ConnectSet();
                            return;
                        }
                    }
                }

                try
                {
                    // Built after any IP switch, so it reflects the updated Config.SelectIpData.
                    string conString = generateNewConfig();

                    // Encoding.GetBytes emits no byte-order mark, so the file starts directly with
                    // the [Interface] text.
                    File.WriteAllBytes(configFile, Encoding.UTF8.GetBytes(conString));

                    await Task.Run(() =>
                    {
                        // Installing the tunnel runs off the UI thread. Exceptions from it surface
                        // at the await and land in the catch below.
                        Service.Add(configFile, true);
                    });

                    this.connectState = ConnectState.connected;

                    // Auto IP switching is armed only once the tunnel is up. ConnectSet stops it
                    // again in every other state.
                    if (Config.InfoConfig.autoChangeIp)
                    {
                        StartAutoChangeIp();
                    }

                    vpnStartTime = DateTime.Now;

                    // 调用代理成功接口
                    CallVpnSuccess();

                    // Only sets a flag. The actual test runs from tailTransfer once the adapter is
                    // readable.
                    NeedTestNetwork();
                }
                catch (Exception x)
                {
                    // Any failure writing the file or adding the service shows the message,
                    // returns to disconnect and tries to delete the config file.
                    AlertWindow.Show(x.Message, this);
                    this.connectState = ConnectState.disconnect;
                    try
                    {
                        File.Delete(configFile);
                    }
                    catch (Exception xx)
                    {

                    }
                }
            }

            // Reached only after a disconnect or a finished connect attempt. The early returns
            // above have already called ConnectSet themselves, or never changed the visible state.
            ConnectSet();
        }

        private async Task CallVpnSuccess()
        {
            await new ConnectResult() { linename = Config.SelectIpData.username, result = 1, message = "" }.PostDataAsync();
        }

        private async Task CallVpnDisconnect()
        {
            await new DisconnectResult() { linename = Config.SelectIpData.username }.PostDataAsync();
        }

        internal static string generateNewConfig()
        {
            var s = Config.SelectIpData;

            return string.Format("[Interface]\r\nPrivateKey = {0}\r\nAddress = {1}/24\r\nDNS = 223.5.5.5, 223.6.6.6\r\n\r\n[Peer]\r\nPublicKey = {2}\r\nEndpoint = {3}:{4}\r\nAllowedIPs = {5}\r\n",
                s.clientPrivatekey, s.lanIp, s.serverPublickey, s.serverName, s.serverPort, s.allowsIps
                );
        }

        /// <summary>
        /// Maps connectState to the icon, status texts and spConnect visibility, and touches
        /// controls, so it must run on the UI thread. Any state other than connected stops auto IP
        /// switching, so that timer only runs while connected.
        /// </summary>
        private void ConnectSet()
        {
            switch (this.connectState)
            {
                case ConnectState.loadding:
                    tbState.Text = "正在初始化...";
                    break;
                case ConnectState.disconnect:
                    imgConnect.Source = new BitmapImage(new Uri("pack://application:,,,/image/main_link_1.png"));

                    tbConnectState.Text = "已关闭";
                    tbState.Text = "未连接";

                    // Passing two zeros blanks the transfer text; see updateTransferTitle.
                    updateTransferTitle(0, 0);

                    spConnect.Visibility = Visibility.Hidden;
                    break;
                case ConnectState.disconnecting:
                    imgConnect.Source = new BitmapImage(new Uri("pack://application:,,,/image/main_link_2.png"));

                    tbConnectState.Text = "关闭中";
                    tbState.Text = "正在断开连接";

                    spConnect.Visibility = Visibility.Hidden;
                    break;
                case ConnectState.connecting:
                    imgConnect.Source = new BitmapImage(new Uri("pack://application:,,,/image/main_link_2.png"));

                    tbConnectState.Text = "正在连接";
                    tbState.Text = "正在连接";

                    spConnect.Visibility = Visibility.Hidden;
                    break;
                case ConnectState.connected:
                    imgConnect.Source = new BitmapImage(new Uri("pack://application:,,,/image/main_link_3.png"));

                    spConnect.Visibility = Visibility.Visible;

                    tbConnectState.Text = "已开启";
                    tbState.Text = "已连接";

                    updateTransferTitle(0, 0);

                    UpdateInfoShow();
                    break;
            }

            if (this.connectState != ConnectState.connected)
            {
                // 如果不是链接状态，就需要关闭定时切换IP的功能
                StopAutoChangeIp();
            }
        }

        private void UpdateInfoShow()
        {
            // Dispatches to the UI thread, so callers on other threads can use it.
            Application.Current.Dispatcher.Invoke(() =>
            {
                runIp.Text = lineInfo.ip;

                // Example: province "P" and city "P" shows "P", while province "P" and city "C"
                // shows "P C".
                if (lineInfo.provincename == lineInfo.cityname)
                {
                    runCity.Text = lineInfo.cityname;
                }
                else
                {
                    runCity.Text = lineInfo.provincename + " " + lineInfo.cityname;
                }

            });
        }
        /// <summary>
        /// Body of the transfer thread. While not connected it idles for a second. Once connected
        /// it looks up the adapter for configFile, retrying each second if that throws, sums the
        /// byte counters of all peers, runs any pending network test, and hands the totals to the
        /// UI. Any exception drops the cached adapter so the next pass looks it up again.
        /// </summary>
        private void tailTransfer()
        {
            Adapter? adapter = null;
            while (threadsRunning)
            {
                if (this.connectState != ConnectState.connected)
                {
                    try
                    {
                        Thread.Sleep(1000);
                    }
                    catch
                    {
                    }
                    continue;
                }

                if (adapter == null)
                {
                    try
                    {
                        adapter = Service.GetAdapter(configFile);
                    }
                    catch
                    {
                        try
                        {
                            Thread.Sleep(1000);
                        }
                        catch
                        {
                        }
                        continue;
                    }
                }

                if (adapter == null)
                {
                    continue;
                }

                try
                {
                    ulong rx = 0;
                    ulong tx = 0;
                    // The counters are totals since the tunnel came up, so the display shows
                    // cumulative traffic, not a rate.
                    foreach (var peer in adapter.GetConfiguration().Peers)
                    {
                        rx += peer.RxBytes;
                        tx += peer.TxBytes;
                    }

                    if (isNeedTestNetwork)
                    {
                        isNeedTestNetwork = false;
                        TestNetwork();
                    }

                    // Dispatcher.Invoke blocks this thread until the UI thread has applied the
                    // text.
                    Application.Current.Dispatcher.Invoke(new Action<ulong, ulong>(updateTransferTitle), rx, tx);
                    Thread.Sleep(1000);

                }
                catch
                {
                    adapter = null;
                    continue;
                }
            }
        }

        private void updateTransferTitle(ulong rx, ulong tx)
        {
            // Both zero blanks the text. A tunnel that has not yet moved any bytes therefore shows
            // nothing rather than "0 B".
            if (rx == 0 && tx == 0)
            {
                tbInfo.Text = "";
                return;
            }

            tbInfo.Text = "接收：" + formatBytes(rx) + "  发送：" + formatBytes(tx);
        }

        /// <summary>
        /// Divides by 1024 until the value drops below 1024 or TiB is reached, then prints up to
        /// two decimals. Example: 1536 becomes "1.5 KiB", and 5,000,000 becomes 4882.8 KiB and then
        /// "4.77 MiB". Values beyond 1024 TiB stay in TiB. Decimal keeps the division exact.
        /// </summary>
        private static string formatBytes(ulong bytes)
        {
            decimal value = bytes;
            string unit = null;
            foreach (var v in new[] { "B", "KiB", "MiB", "GiB", "TiB" })
            {
                unit = v;

                if (value < 1024)
                {
                    break;
                }

                value /= 1024;
            }

            return string.Format("{0:0.##} {1}", value, unit);
        }

        private void Change_IP_Click(object sender, RoutedEventArgs e)
        {
            if (selectCityNode == null)
            {
                AlertWindow.Show("请先选择线路节点", this);
                return;
            }

            // The button stays disabled until ChangeTheIpAsync's request returns, where it is
            // re-enabled whatever the outcome. The task is not awaited.
            btChange.IsEnabled = false;
            ChangeTheIpAsync(true, selectCityNode.cityid, selectCityNode.provinceid, selectCityNode.lineType, selectCityNode.nodecode);


        }

        public void Change_IP_By_DoubleClick()
        {
            if (selectCityNode == null)
            {
                return;
            }

            // A double click switches IP only while connected. When disconnected it does nothing.
            if (connectState == ConnectState.connected)
            {
                ChangeTheIpAsync(true, selectCityNode.cityid, selectCityNode.provinceid, selectCityNode.lineType, selectCityNode.nodecode);
            }
        }


        /// <summary>
        /// Posts a switch request for the given node on the current line. With isOneCity the saved
        /// city and province are sent instead and nodecode is blanked. On success it copies the
        /// returned IP and location into SelectIpData, stores the requested ids in InfoConfig,
        /// saves, refreshes the labels and optionally queues a network test. It returns false after
        /// showing an alert for a transport failure or a result other than 1.
        /// </summary>
        private async Task<bool> ChangeTheIpAsync(bool needTestNet, int cityid, int provinceId, int lineType, string nodecode, bool isOneCity = false)
        {
            var changeR = new ChangeIP();
            changeR.cityid = cityid;
            changeR.provinceid = provinceId;
            changeR.lineSpeed = lineType;
            changeR.nodecode = nodecode;
            changeR.lineid = Config.SelectIpData.id;

            // 如果是网络断开，重新连接，需要用原来区域重新连接
            if (isOneCity)
            {
                // The ! only quiets nullability warnings. .Value still throws if nothing is saved.
                changeR.cityid = Config.InfoConfig.cityId!.Value;
                changeR.provinceid = Config.InfoConfig.provinceId!.Value;
                changeR.nodecode = "";
            }

            var result = await changeR.PostDataAsync();

            // Re-enabled before the result is checked, so the button comes back after failures
            // too.
            Application.Current.Dispatcher.Invoke(() => btChange.IsEnabled = true);

            if (result.isFail)
            {
                AlertWindow.Show(result.msg, this);
                return false;
            }
            else if (result.data.result != 1)
            {
                // 切换线路有错误


                AlertWindow.Show("切换IP失败：" + result.data.message, this);

                return false;
            }
            else
            {
                var re = result.data;

                Config.SelectIpData.ip = re.ip;
                Config.SelectIpData.provinceid = re.provinceid;
                Config.SelectIpData.provincename = re.provincename;
                Config.SelectIpData.cityid = re.cityid;
                Config.SelectIpData.cityname = re.cityname;

                // Stores the requested arguments rather than the reply's ids, so the saved
                // selection matches what Connect later compares with selectCityNode.
                Config.InfoConfig.cityId = cityid;
                Config.InfoConfig.provinceId = provinceId;
                Config.InfoConfig.nodecode = nodecode;
                Config.InfoConfig.lineType = lineType;


                Config.SaveConfig();

                UpdateInfoShow();

                if (needTestNet)
                {
                    NeedTestNetwork();
                }

                return true;
            }
        }

        private void NeedTestNetwork()
        {
            isNeedTestNetwork = true;
        }

        private void TestNetwork()
        {
            // Runs the check off the UI thread. networkTestTaskAsync turns exceptions into a
            // failed result, so t.Result is read directly. Every UI change goes through the
            // dispatcher.
            Task.Run(() =>
                NetHelper.TestNetWork(this.runGuid).ContinueWith((t) =>
                {
                    if (!t.Result.isOK)
                    {
                        //网络不正常， 切换IP

                        if (t.Result.runGuid == runGuid && connectState == ConnectState.connected)
                        {
                            if (Config.InfoConfig.reConnct)
                            {
                                var info = Config.InfoConfig;
                                // These casts throw if InfoConfig has no saved node.
                                var cityId = (int)info.cityId!;
                                var provinceId = (int)info.provinceId!;
                                var lineType = (int)info.lineType!;
                                var nodecode = info.nodecode!;

                                Application.Current.Dispatcher.Invoke(() => ChangeTheIpAsync(true, cityId, provinceId, lineType, nodecode, true));
                            }
                            else
                            {
                                Application.Current.Dispatcher.Invoke(() => AlertWindow.Show("当前节点无网络，请切换后重试。", this));
                            }
                        }
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            // On success the round-trip time, for example "123 ms", is shown in
                            // the latency label.
                            TbYanShiShow.Text = t.Result.timeUsed;
                        });
                    }
                }));
        }

        private void Hui_Yuan_Click(object sender, MouseButtonEventArgs e)
        {
            if (Config.LoginData != null)
            {
                Tools.OpenWeb(Config.LoginData.storeUrl);
            }
        }

        private void Setting_Click(object sender, MouseButtonEventArgs e)
        {
            if (this.connectState == ConnectState.loadding)
            {
                return;
            }

            // Settings open only from the node page and never while loading.
            if (frame.Content.GetType() == typeof(PageMainNew))
            {
                frame.Navigate(new PageSetting());
            }
        }

        /// <summary>
        /// Called after settings are saved. It re-reads autoChangeIp so a new interval takes effect
        /// at once. When not connected it does nothing, since the timer only runs while connected.
        /// </summary>
        public void ChangeSaveData()
        {
            if (connectState != ConnectState.connected)
            {
                return;
            }

            // 如果打开了自动切换IP，保存自动切换时间
            if (Config.InfoConfig.autoChangeIp)
            {
                StartAutoChangeIp();
            }
            else
            {
                StopAutoChangeIp();
            }
        }

        /// <summary>
        /// Non-null only between StartAutoChangeIp and StopAutoChangeIp.
        /// </summary>
        private Timer? timerAutoChangeIp = null;

        public void StartAutoChangeIp()
        {
            // Stopping first ensures only one switching timer ticks at a time.
            if (timerAutoChangeIp != null)
            {
                StopAutoChangeIp();
            }

            timerAutoChangeIp = new Timer();

            // autoChangeIpTime is in minutes. Example: 60 gives 60 × 1000 × 60 = 3,600,000 ms. A
            // value below 1 makes the Interval setter throw.
            timerAutoChangeIp.Interval = Config.InfoConfig.autoChangeIpTime * 1000 * 60;//单位毫秒 1000*60*60毫秒表示每次1小时执行

            timerAutoChangeIp.Tick += TimerAutoChangeIp_Tick;//绑定事件

            timerAutoChangeIp.Start();//开始
        }

        public void StopAutoChangeIp()
        {
            if (timerAutoChangeIp != null)
            {
                timerAutoChangeIp.Stop();

                timerAutoChangeIp = null;
            }
        }

        private void TimerAutoChangeIp_Tick(object? sender, EventArgs e)
        {
            // Always switches to the saved selection in InfoConfig, not the node currently
            // highlighted on the page.
            var info = Config.InfoConfig;

            ChangeTheIpAsync(true, (int)info.cityId!, (int)info.provinceId!, (int)info.lineType!, info.nodecode!);
        }

        private void KeFu_Click(object sender, MouseButtonEventArgs e)
        {
            // Opens as a modal dialog owned by this window, kept off the taskbar.
            var win = new KeFuWindow();
            win.Owner = this;
            win.ShowInTaskbar = false;
            win.ShowDialog();
        }

        private void YanShiReDo_Click(object sender, MouseButtonEventArgs e)
        {
            // Runs a new test right away under the current runGuid, so a failure can still trigger
            // a switch or an alert.
            TestNetwork();
        }
    }
}
