using lorlatra.tools;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace lorlatra.newPage
{
    /// <summary>
    /// PageWorkOrderList.xaml 的交互逻辑
    /// </summary>
    public partial class PageWorkOrderList : Page
    {
        public PageWorkOrderList()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on every Loaded event, so coming back from a ticket refetches the list.
            LoadDataAsync();
        }

        private async Task LoadDataAsync()
        {
            DataBase<WorkOrderListBack> result = await new WorkOrderList().PostDataAsync();
            if (result.isFail)
            {
                AlertWindow.Show(result.msg, Window.GetWindow(this));
                return;
            }
            ic.ItemsSource = result.data.list;
        }

        private void Info_Click(object sender, RoutedEventArgs e)
        {
            WorkOrderListItem item = (WorkOrderListItem)((Button)sender).DataContext;
            this.NavigationService.Navigate(new PageWorkOrderInfo { workOrderID = item.id });
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.GoBack();
        }
    }
}
