/*
 * Lists the lines in Config.IpListData and lets the user pick one; once the server accepts the
 * choice, the main window opens and this one closes. The list is bound once on Loaded to an
 * ObservableCollection, so rebuilding it in InitData updates the view. Closing signs the user out:
 * the login data and token are cleared and saved before the login window returns.
 */
using lorlatra.tools;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.TextFormatting;
using System.Collections.ObjectModel;

namespace lorlatra
{
    /// <summary>
    /// LinesWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LinesWindow : Window
    {
        public int lineType = 1;
        public LinesWindow()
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

        private async Task loadNodeListAsync(int lineid)
        {
            await Config.LoadProvinceNodeListAsync(lineid);
            // WPF allows DialogResult to be set only on a window that was opened with ShowDialog.
            this.DialogResult = true;
			this.Close();
		}

		private ObservableCollection<IpLineShow> lineShow = new ObservableCollection<IpLineShow>();
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            this.lv.ItemsSource = lineShow;

            InitData();
        }


        private void InitData()
        {
            // The collection is cleared first so that repeated calls don't duplicate rows.
            lineShow.Clear();
            foreach (var item in Config.IpListData)
            {
                lineShow.Add(new IpLineShow
                {
                    Name=item.username,
                    EndTime=item.endTime,
                    LineId=item.id
                });
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Each row's button carries that row's IpLineShow as its DataContext.
            var item = (IpLineShow)((Button)sender).DataContext;
            // Not awaited; the list stays disabled until the request fails, so only one line is
            // selected.
            lv.IsEnabled = false;
            CallServerAsync(item);   
        }

        private async Task CallServerAsync(IpLineShow line)
        {
            var result = await new SelectAccount { lineid = line.LineId }.PostDataAsync();
            if (result.isSucess)
            {
                // The selection and the window switch run through the application dispatcher,
                // which owns the windows.
                Application.Current.Dispatcher.Invoke(new Action(() => {
                    Config.SelectIpDataByName(line.Name);

                    MainNewWindow main = new MainNewWindow();
                    main.Show();
                    this.Close();

                }));
            }
            else
            {
                // The list is enabled again only on failure; on success this window closes
                // instead.
                lv.IsEnabled = true;
                AlertWindow.Show(result.msg, this);
            }
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Config.LoginData = null;
            Config.SelectIpData = null;
            Config.InfoConfig.tokenInfo = "";
            // Saving happens before the login window opens, so the stored token is already empty
            // by then.
            Config.SaveConfig();

            LoginWindow login = new LoginWindow();
            login.Show();
            this.Close();
        }

        private void Name_Clipboard_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The sender is the clicked TextBlock, and its displayed text is what gets copied.
            var tb = (TextBlock)sender;
            Tools.CopyToClipboard(tb.Text);
        }
    }
}
