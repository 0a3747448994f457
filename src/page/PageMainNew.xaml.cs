/*
 * Node picker shown in the main window's frame. It fetches the line's nodes, adds a random entry
 * for each province and line type plus nationwide random entries, marks favourites, reselects the
 * saved node and shows everything through one CollectionViewSource. The view is grouped by
 * province and filtered by line type, search text and favourites mode. Clicks report the node to
 * the hosting MainNewWindow via SetSelectCity, and double clicks ask it to switch IP. Switching
 * between line types asks the server through TestUpgrade and reloads the list. It also loads
 * category titles, an ad and notices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using lorlatra.tools;
using lorlatra.uc;
using Path = System.IO.Path;
using File = System.IO.File;
using Newtonsoft.Json;
using lorlatra.newPage;
using Image = System.Windows.Controls.Image;
using static lorlatra.tools.Tools;
using Window = System.Windows.Window;
using System.Collections;

namespace lorlatra.page
{
    /// <summary>
    /// PageMainNew.xaml 的交互逻辑
    /// </summary>
    public partial class PageMainNew : Page
    {
        /// <summary>
        /// The last selected item in each view (standard, high-speed, favourites) is kept so
        /// ResetSelectCity can re-highlight it when the view changes.
        /// </summary>
        ProvinceNodeListBack selectPutong;
        ProvinceNodeListBack selectGaosu;
        ProvinceNodeListBack selectFavorite;
        /// <summary>
        /// True while only favourites are shown. It changes both the filter and whether rows are
        /// grouped.
        /// </summary>
        bool isFavorite = false;
        // 添加一个属性来跟踪分组的展开状态
        public ObservableDictionary<string, bool> GroupExpansionStates { get; } = new ObservableDictionary<string, bool>();
        /// <summary>
        /// Filled once by LoadGongGao and handed to the notice page.
        /// </summary>
        List<MsgListBack> MsgList;
        /// <summary>
        /// Holds every row, including the synthetic random entries. Filtering happens only in
        /// cityViewSource.
        /// </summary>
        List<ProvinceNodeListBack> nodeList = new List<ProvinceNodeListBack>();
        CollectionViewSource cityViewSource = new CollectionViewSource();
        /// <summary>
        /// Applied only by the search button or Enter, not while typing.
        /// </summary>
        string searchText = "";
        /// <summary>
        /// The line type currently shown, 1 or 2. Rows of the other type are filtered out.
        /// </summary>
        int lineType = 1;
        public PageMainNew()
        {
            InitializeComponent();
            DataContext = this;
            // Both loads are started without awaiting. LoadProvinceNodeList(true) later calls
            // SetLoaded and SetSelectCity on the host window.
            LoadNodeCategoryList();
            LoadProvinceNodeList(true);
            cityViewSource.IsLiveGroupingRequested = true;
            cityViewSource.Filter += ViewSource_Filter;
            cityViewSource.GroupDescriptions.Add(new PropertyGroupDescription("provincename"));
            // The initial option follows the line's speed. For speed 2 the standard option stays
            // enabled only when isTestLine is 1. Any other speed keeps lineType at 1 and leaves
            // the options untouched.
            if (Config.SelectIpData.lineSpeed == 1)
            {
                cb1.IsChecked = true;
                cb2.IsChecked = false;
                lineType = 1;
            }
            else if (Config.SelectIpData.lineSpeed == 2)
            {
                cb1.IsEnabled = Config.SelectIpData.isTestLine == 1;
                cb1.IsChecked = false;
                cb2.IsChecked = true;
                lineType = 2;
            }
        }

        /// <summary>
        /// A row is shown only if the search text, when not blank, is contained in its city or
        /// province name, it is a favourite when in favourites mode, and its lineType equals the
        /// current lineType. Example: search "An" with lineType 1 keeps a type-1 row from province
        /// "Anhui" and drops the same row with type 2.
        /// </summary>
        private void ViewSource_Filter(object sender, FilterEventArgs e)
        {
            if (e.Item is ProvinceNodeListBack city)
            {
                    if (!string.IsNullOrWhiteSpace(searchText))
                    {
                        // cityname already holds the node name (see LoadProvinceNodeList), so the
                        // search also matches node names.
                        if (!city.cityname.Contains(searchText)&& !city.provincename.Contains(searchText))
                        {
                            e.Accepted = false;
                            return;
                        }
                    }
                    if (isFavorite)
                    {
                        if (!city.IsFavorite)
                        {
                            e.Accepted = false;
                            return;
                        }
                    }
                    e.Accepted = city.lineType == lineType;
            }
        }

        async Task LoadAd()
        {
            DataBase<List<AdListBack>> ad = await new AdList().PostDataAsync();
            if (ad.isSucess)
            {
                // Only the first ad is used. Its link is kept in Tag for Ad_Click.
                igAd.Source = new BitmapImage(new Uri(ad.data[0].image));
                igAd.Tag = ad.data[0].url;
            }
        }

        async Task LoadNodeCategoryList()
        {
            DataBase<List<NodeCategoryListBack>> list = await new NodeCategoryList().PostDataAsync();
            if (list.isFail)
            {
                AlertWindow.Show(list.msg, Window.GetWindow(this));
                return;
            }

            // Entries with sub_type 1 and 2 label the two line-type options. Other entries are
            // ignored.
            foreach (var item in list.data)
            {
                if (item.sub_type == 1)
                {
                    runLineName1.Text = item.title;
                    runLineSubName1.Text = item.content;
                }
                else if (item.sub_type == 2)
                {
                    runLineName2.Text = item.title;
                    runLineSubName2.Text = item.content;
                }
             
            }

        }
        /// <summary>
        /// Rebuilds the whole list from the server for the current line. With needCallWindow it
        /// first waits for the host window and calls SetLoaded, which also returns the connection
        /// state to disconnect.
        /// </summary>
        async Task LoadProvinceNodeList(bool needCallWindow)
        {
            DataBase<List<ProvinceNodeListBack>> list = await new ProvinceNodeList() { LineId = Config.SelectIpData!.id }.PostDataAsync();
            if (list.isFail)
            {
                AlertWindow.Show(list.msg, Window.GetWindow(this));
                return;
            }
            if (needCallWindow)
            {
                // This polls until the page is hosted in a MainNewWindow, then tells the window
                // that loading has finished. The wait yields the UI thread, which hosts the page.
                MainNewWindow main = null;
                while (main == null)
                {
                    main = (MainNewWindow)Window.GetWindow(this);
                    await Task.Delay(100);
                }
                main.SetLoaded();
            }
            List<ProvinceNodeListBack> temp1List = list.data;

            // Mutates the fetched rows in place: city "A" with node "n1" becomes "A n1". This is
            // what lets search match node names.
            temp1List.ForEach(t=>t.cityname = t.cityname +" "+ t.nodename);
            // Grouping by line type together with province gives one random entry per province for
            // each line type that has nodes there.
            var groupedList = temp1List
            .GroupBy(m => new { m.lineType ,m.provinceid, m.provincename })
            .ToList();

            var insertList = new List<ProvinceNodeListBack>();
            foreach (var item in groupedList)
            {
                // The random entry has cityid -1 and no nodecode, and its name is the province
                // name with a suffix, so it sorts into the province's own group.
                var province = new ProvinceNodeListBack()
                {
                    provinceid = item.Key.provinceid,
                    provincename = item.Key.provincename,
                    lineType = item.Key.lineType,
                    cityid = -1,
                    cityname = item.Key.provincename+"随机",
                };
                insertList.Add(province);
            }
            // Random entries go before the real nodes.
            temp1List.InsertRange(0,insertList);

            // The nationwide entry for a type is added only if at least one row of that type
            // exists. Type 2 is inserted last, so the list starts with the type-2 entry and then
            // the type-1 entry.
            if (temp1List.Where(t => t.lineType == 1).Count() > 0)
            {
                var city = new ProvinceNodeListBack()
                {
                    provinceid = -1,	
                    provincename = "全国随机",
                    cityid = -1,
                    cityname = "全国随机",
                    lineType = 1
                };
                temp1List.Insert(0, city);
            }
            if (temp1List.Where(t => t.lineType == 2).Count() > 0)
            {
                var city = new ProvinceNodeListBack()
                {
                    provinceid = -1,
                    provincename = "全国随机",
                    cityid = -1,
                    cityname = "全国随机",
                    lineType = 2
                };
                temp1List.Insert(0, city);
            }
            foreach (var city in FavoriteNodeList.NodeList())
            {
                // Favourites are matched on city, province, nodecode and line type. Only the first
                // matching row is marked.
                var node = temp1List.FirstOrDefault(t => t.cityid == city.city && t.provinceid == city.province && t.nodecode == city.name && t.lineType == city.lineType);
                if (node != null)
                {
                    node.IsFavorite = true;
                }
            }
            nodeList = temp1List;

            ProvinceNodeListBack selectCity = null;
            if (Config.InfoConfig != null)
            {
                ConfigInfo info = Config.InfoConfig;
                // Reselects the node saved in InfoConfig and expands its group.
                selectCity = nodeList.FirstOrDefault(t => t.cityid == info.cityId && t.provinceid == info.provinceId && t.lineType == info.lineType && t.nodecode == info.nodecode);
                if(selectCity != null)
                {
                    selectCity.IsSelect = true;
                    GroupExpansionStates[selectCity.provincename] = true;
                }
            }
            if (selectCity == null)
            {
                // Falls back to the type-1 nationwide random entry.
                selectCity = nodeList.FirstOrDefault(t => t.cityid == -1 && t.provinceid == -1 && t.lineType == 1);
                if (selectCity != null)
                {
                selectCity.IsSelect = true;
                GroupExpansionStates[selectCity.provincename] = true;
                }
            }
            if (selectCity != null)
            {
                // Tracked as its line type's selection, so a later click clears it.
                if (selectCity.lineType == 2)
                {
                    selectGaosu = selectCity;
                }
                else
                {
                    selectPutong = selectCity;
                }
                ((MainNewWindow)Window.GetWindow(this)).SetSelectCity(selectCity);
            }
            // Subscribed on each reload's fresh rows, so every visible row can trigger a double
            // click.
            nodeList.ForEach(t => t.DoubleClick += City_DoubleClick);
            // Counts favourites across both line types.
            cbshouchang.Content = nodeList.Where(t => t.IsFavorite).Count().ToString();
            cityViewSource.Source = temp1List;
            SetCityShowList();

        }

        /// <summary>
        /// The row argument is not used. The window switches to the selection it already holds.
        /// </summary>
        private void City_DoubleClick(ProvinceNodeListBack city)
        {
            ((MainNewWindow)Window.GetWindow(this)).Change_IP_By_DoubleClick();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Neither load is awaited. Notices are fetched only the first time the page loads,
            // because MsgList caches them.
            LoadAd();
            LoadGongGao();
        }

        async Task LoadGongGao()
        {
            if (MsgList == null)
            {
                DataBase<List<MsgListBack>> msg = await new MsgList().PostDataAsync();
                if (msg.isSucess)
                {
                    MsgList = msg.data;
                    verticalMarquee.SetMsgList(msg.data);
                }
            }

        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Ignored before load, and when the checked option already matches lineType. Example:
            // lineType 1 with cb1 checked returns at once, so the IsChecked resets below re-enter
            // here harmlessly.
            if (!IsLoaded || lineType == (cb1.IsChecked == true? 1:2))
            {
                return;
            }

            #region 判断是否过期
            bool isGuoQi = false;
            // Uses the same expiry rules as MainNewWindow.Connect: a negative lefttime, a past
            // endTime or an unparseable endTime.
            if (Config.SelectIpData!.lefttime < 0)
            {
                isGuoQi = true;
            }
            else if (DateTime.TryParse(Config.SelectIpData!.endTime, out DateTime date))
            {
                if (date < DateTime.Now)
                {
                    isGuoQi = true;
                }
            }
            else
            {
                isGuoQi = true;
            }
            if (isGuoQi)
            {
                // Restores the options to the line's actual speed before offering the store page.
                cb1.IsChecked = Config.SelectIpData.lineSpeed == 1;
                cb2.IsChecked = Config.SelectIpData.lineSpeed == 2;
                var result = AlertWindow.Show("您的订单已过期,需要购买?", Window.GetWindow(this), "确认", "取消");

                if (result == true && Config.LoginData != null)
                {
                    Tools.OpenWeb(Config.LoginData.storeUrl);
                }
                return;
            }
            #endregion


            // A line without a test line at speed 1 cannot use high speed: the user is shown a
            // prompt and the standard option is forced back on. At speed 2 this branch changes
            // nothing.
            if (Config.SelectIpData.isTestLine == 0)  //此线路无测试线路
            {
                if (Config.SelectIpData.lineSpeed == 1)
                {
                    if (cb2.IsChecked == true)
                    {
                        var result = AlertWindow.Show("请升级后才能使用高速模式", Window.GetWindow(this));
                        if (result == true && Config.LoginData != null)
                        {
                            Tools.OpenWeb(Config.LoginData.storeUrl);
                        }
                    }
                    cb1.IsChecked = true;
                }

            }
            else if (Config.SelectIpData.isTestLine == 1)
            {
                // Only lines with a test line can switch type, and that goes through the server.
                ChangeTypeAsync(cb1.IsChecked == true ? 1 : 2);
            }

        }

        /// <summary>
        /// On success with a non-empty list it replaces the line data, looks the selected line up
        /// again by username, adopts the new type and reloads with needCallWindow. That reload
        /// resets the main window to disconnect. An empty list changes nothing. On failure the
        /// options revert to the line's speed and the error is shown.
        /// </summary>
        async Task ChangeTypeAsync(int intype)
        {
            TestUpgrade testUpgrade = new TestUpgrade() { lineid = Config.SelectIpData.id, type = intype };
            DataBase<List<IpListBack>> itemList = await testUpgrade.PostDataAsync();
            if (itemList.isSucess)
            {
                if (itemList.data.Count > 0)
                {
                    Config.IpListData = itemList.data;
                    Config.SelectIpDataByName(Config.SelectIpData.username);
                    lineType = intype;
                    await LoadProvinceNodeList(true);
                }
            }
            else
            {
                cb1.IsChecked = Config.SelectIpData.lineSpeed == 1;
                cb2.IsChecked = Config.SelectIpData.lineSpeed == 2;
                AlertWindow.Show(itemList.msg, Window.GetWindow(this));
            }
        }

        private void Refresh_Line_Click(object sender, MouseButtonEventArgs e)
        {
            // Passes false so the host window's connection state is left alone.
            LoadProvinceNodeList(false);

        }
        void Favorite_Click(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled keeps the click from bubbling on to the row handlers, so
            // starring a node does not also select it.
            e.Handled = true;
            var data = (ProvinceNodeListBack)((Grid)sender).DataContext;
            data.IsFavorite = !data.IsFavorite;
            if (data.IsFavorite)
            {
                FavoriteNodeList.Add(data.cityid, data.provinceid, data.nodecode, data.lineType);
            }
            else
            {
                FavoriteNodeList.Remove(data.cityid, data.provinceid, data.nodecode, data.lineType);
            }
            cbshouchang.Content = nodeList.Where(t => t.IsFavorite).Count().ToString();
            // Refreshes only in favourites view, where an unstarred row must disappear.
            if (isFavorite)
            {
              cityViewSource.View.Refresh();
            }
            
        }
        /// <summary>
        /// Selects the clicked row, reports it to the window, clears the highlight of all three
        /// tracked selections, then records the row as the selection for the current view. If the
        /// row was already tracked it is cleared and set again.
        /// </summary>
        void City_Click(object sender, MouseButtonEventArgs e)
        {
            var data = (ProvinceNodeListBack)((Border)sender).DataContext;
            data.IsSelect = true;
            ((MainNewWindow)Window.GetWindow(this)).SetSelectCity(data);
            if (selectGaosu != null)
            {
                selectGaosu.IsSelect = false;
            }
            if (selectPutong != null)
            {
                selectPutong.IsSelect = false;
            }
            if (selectFavorite != null)
            {
                selectFavorite.IsSelect = false;
            }
            if (isFavorite)
            {
                data.IsSelect = true;
                selectFavorite = data;
                return;
            }
            if (lineType == 1 && !isFavorite)
            {
                data.IsSelect = true;
                selectPutong = data;
            }
            if (lineType == 2 && !isFavorite)
            {
                data.IsSelect = true;
                selectGaosu = data;
            }
            
        }

        /// <summary>
        /// Runs when the view changes. It clears every highlight, re-highlights the selection
        /// tracked for the new view, and reports it to the window, possibly as null, which empties
        /// the window's selection.
        /// </summary>
        void ResetSelectCity()
        {
            if (selectGaosu != null)
            {
                selectGaosu.IsSelect = false;
            }
            if (selectPutong != null)
            {
                selectPutong.IsSelect = false;
            }
            if (selectFavorite != null)
            {
                selectFavorite.IsSelect = false;
            }
            MainNewWindow main = ((MainNewWindow)Window.GetWindow(this));
            if (isFavorite)
            {
                if(selectFavorite != null)
                {
                    selectFavorite.IsSelect = true;
                }
                main.SetSelectCity(selectFavorite);
                return;
            }
            if (lineType == 1)
            {
                if (selectPutong != null)
                {
                    selectPutong.IsSelect = true;
                }
                main.SetSelectCity(selectPutong);
                return;
            }
            if (lineType == 2)
            {
                if (selectGaosu != null)
                {
                    selectGaosu.IsSelect = true;
                }
                main.SetSelectCity(selectGaosu);
            }
        }
        void RadioButton_All_Checked(object sender, RoutedEventArgs e)
        {
            if (!IsLoaded)
            {
                return;
            }
            // Favourites mode is read from cbshouchang whichever option fired.
            isFavorite = cbshouchang.IsChecked == true;
            SetCityShowList();
            ResetSelectCity();

        }

        void SetCityShowList()
        {
            // Favourites are shown as one flat list. Otherwise rows are grouped by province.
            cityViewSource.GroupDescriptions.Clear();
            if (!isFavorite)
            {
                cityViewSource.GroupDescriptions.Add(new PropertyGroupDescription("provincename"));
            }

            // Rebinding and refreshing re-runs ViewSource_Filter with the current isFavorite,
            // lineType and searchText.
            itemCtl.ItemsSource = cityViewSource.View;
            cityViewSource.View.Refresh();

            // The total counts every row of the current type, random entries included.
            cball.Content = nodeList.Where(t => t.lineType == lineType).Count().ToString();
        }


        private void Ad_Click(object sender, MouseButtonEventArgs e)
        {
            if (igAd.Tag != null)
            {
                Tools.OpenWeb(igAd.Tag.ToString());
            }
        }

        private void 公告_Click(object sender, MouseButtonEventArgs e)
        {
            // 处理按钮点击事件
            NavigationService.Navigate(new PageGongGao() { list = MsgList });
        }

        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            SearchTextBox.Text = "";
            searchText = "";
            cityViewSource.View.Refresh();
        }

        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            searchText = SearchTextBox.Text;
            cityViewSource.View.Refresh();
        }

        private void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
        }
        private void SearchTextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Only Enter applies the search, reading the box that raised the event.
            if (e.Key != Key.Return)
            {
                return;
            }
            searchText = (sender as TextBox).Text;
            cityViewSource.View.Refresh();
        }

        private void Expander_ExpandedCollapsed(object sender, RoutedEventArgs e)
        {
            var expander = sender as Expander;
            if (expander != null && expander.DataContext != null)
            {
                // The group name is the provincename, the same key LoadProvinceNodeList uses to
                // pre-expand the selected row's group.
                var groupName = (expander.DataContext as CollectionViewGroup)?.Name?.ToString();
                if (!string.IsNullOrEmpty(groupName))
                {
                    GroupExpansionStates[groupName] = expander.IsExpanded;
                }
            }
        }
    }
    /// <summary>
    /// Maps true to Visible and false to Collapsed, so hidden elements take no layout space. A
    /// value that is not a bool throws on the cast.
    /// </summary>
    public class BoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (bool)value ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Expects the dictionary first and the key second. It returns the stored value, or false when
    /// the inputs are short or null or the key is absent. Example: {"P": true} with key "P" gives
    /// true, and key "Q" gives false.
    /// </summary>
    public class DictionaryLookupConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Length < 2)
                return false;

            var dictionary = values[0] as IDictionary;
            var key = values[1];

            return dictionary != null && key != null && dictionary.Contains(key) ? (bool?)dictionary[key] : false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // 不需要反向转换
            return new object[] { null, value };
        }
    }
}
