using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using lorlatra.tools;

namespace lorlatra.pages
{
    /// <summary>
    /// PageChooseLine.xaml 的交互逻辑
    /// </summary>
    public partial class PageChooseLine : Page
    {
        public PageChooseLine()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            ic.ItemsSource = Config.IpListData;
        }

        private void Select_Click(object sender, RoutedEventArgs e)
        {
            IpListBack line = (IpListBack)((Button)sender).DataContext;
            // Not awaited. Failures are shown inside SelectLineAsync.
            SelectLineAsync(line);
        }

        /// <summary>
        /// The selection in Config changes only after the server accepts it.
        /// </summary>
        private async Task SelectLineAsync(IpListBack line)
        {
            DataBase<object> result = await new SelectAccount { lineid = line.id }.PostDataAsync();
            if (result.isFail)
            {
                AlertWindow.Show(result.msg, Window.GetWindow(this));
                return;
            }
            Config.SelectIpDataByName(line.username);
            ((MainWindow)Window.GetWindow(this)).setSelectLine();
            Back_Click(this, null);
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
        }
    }
}
