/*
 * Lists the sub-account lines from Config.IpListData in the `ic` control when the page loads,
 * marking the entry that is the very object held in Config.SelectIpData. A click on an entry's
 * button is refused while the main window reports a connection. Otherwise it posts SelectAccount
 * with that entry's LineId, and only on success moves the selection flag to the entry and updates
 * Config by name.
 */
using lorlatra.tools;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace lorlatra.newPage
{
    /// <summary>
    /// PageSelectAccount.xaml 的交互逻辑
    /// </summary>
    public partial class PageSelectAccount : Page
    {
        public PageSelectAccount()
        {
            InitializeComponent();
        }

        public System.Collections.ObjectModel.ObservableCollection<IpLineShow> lineShow = new System.Collections.ObjectModel.ObservableCollection<IpLineShow>();

        private void initData()
        {
            // Clearing first means a later Loaded event rebuilds the list instead of appending a
            // second copy of every line.
            lineShow.Clear();
            foreach (var item in Config.IpListData)
            {
                IpLineShow lineItem = new IpLineShow { Name = item.username, EndTime = item.endTime, LineId = item.id };
                // This is a reference comparison, so only the stored object itself is marked, not
                // a different object with the same fields.
                if (item == Config.SelectIpData)
                {
                    lineItem.IsSelect = true;
                }
                lineShow.Add(lineItem);
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            initData();
            ic.ItemsSource = lineShow;
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.GoBack();
        }

        private void Create_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.Navigate(new PageCreateAccount());
        }
        private void SetSelectLine(IpLineShow line)
        {
            // Every flag is reset before the chosen one is set, so at most one entry is marked;
            // Config is then told the Name, not the LineId.
            foreach (var item in lineShow)
            {
                item.IsSelect = false;
            }
            line.IsSelect = true;
            Config.SelectIpDataByName(line.Name);
        }
        private void Change_Click(object sender, RoutedEventArgs e)
        {
            //判断是否已连接
            MainNewWindow mainWindow = (MainNewWindow)Window.GetWindow(this);
            // While connected, the server is never called and the current selection stays as it
            // is.
            if (mainWindow.connectState == ConnectState.connected)
            {
                AlertWindow.Show("请先断开连接", Window.GetWindow(this));
                return;

            }
            // The button's DataContext is the IpLineShow item it was generated for inside `ic`.
            IpLineShow line = (IpLineShow)((System.Windows.Controls.Button)sender).DataContext;
            // This call is not awaited, so the handler returns at once and the selection changes
            // only when the response arrives.
            CallServerAsync(line);


        }

        private async Task CallServerAsync(IpLineShow line)
        {

            DataBase<object> result = await new SelectAccount { lineid = line.LineId }.PostDataAsync();
            if (result.isSucess)
            {
                SetSelectLine(line);
            }
            else
            {
                // On failure the previous selection is left untouched and the server's message is
                // shown.
                AlertWindow.Show(result.msg, Window.GetWindow(this));
            }
        }
    }
}
