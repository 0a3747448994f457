/*
 * Fetches the user's product orders from the server when the page loads and shows them in the list
 * view. A failed request shows the server message in an alert and leaves the list as it was.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using lorlatra.tools;

namespace lorlatra.newPage
{
    /// <summary>
    /// PageBuyList.xaml 的交互逻辑
    /// </summary>
    public partial class PageBuyList : Page
    {
        public PageBuyList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// One collection is reused for the page's lifetime, so the list view keeps the same source
        /// across reloads.
        /// </summary>
        ObservableCollection<ProductOrderInfo> orderList = new ObservableCollection<ProductOrderInfo>();
        private void Back_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.GetNavigationService(this).GoBack();
            lv.ItemsSource = orderList;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            LoadProductOrderList();
        }

        private async Task LoadProductOrderList()
        {
            var data = await new ProductOrderList { }.PostDataAsync();
            if (data.isFail)
            {
                AlertWindow.Show(data.msg,Window.GetWindow(this));
                return;
            }
            // Clearing before refilling makes a repeated load replace the entries instead of
            // appending duplicates.
            orderList.Clear();
            foreach (var item in data.data)
            {
                orderList.Add(item);
            }
            lv.ItemsSource = orderList;
        }
    }
}
