/*
 * A settings menu page in which each handler navigates the hosting frame to a fresh instance of
 * one sub-page. The sub-pages cover profile, purchases, binding, function settings, about,
 * sub-account selection, and creating or listing work orders. Back returns to the previous journal
 * entry.
 */
using lorlatra.tools;
using System.Windows;
using System.Windows.Controls;

namespace lorlatra.newPage
{
    /// <summary>
    /// PageSetting.xaml 的交互逻辑
    /// </summary>
    public partial class PageSetting : Page
    {
        public PageSetting()
        {
            InitializeComponent();
        }

        private void 个人资料_Click(object sender, RoutedEventArgs e)
        {
            // A new page object is built on each click, so nothing from an earlier visit of that
            // page is reused here.
            this.NavigationService.Navigate(new PagePersonalData());
        }

        private void 购买记录_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.Navigate(new PageBuyList());
        }



        private void 认证与绑定_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.Navigate(new PageAuthenticationBinding());
        }

        private void 功能设置_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.Navigate(new PageFunctionSettings());
        }

        private void 关于酷熊_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.Navigate(new PageAbout());
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            // GoBack needs a previous journal entry; WPF throws InvalidOperationException when
            // there is none.
            this.NavigationService.GoBack();
        }

        private void 子账号管理_Click(object sender, RoutedEventArgs e)
        {
            // Sub-account management opens the line-selection page, which switches lines only
            // while disconnected.
            this.NavigationService.Navigate(new PageSelectAccount());
        }

        private void 创建工单_Click(object sender, RoutedEventArgs e)
        {
            // Opens the creation form, which goes back to this page by itself after a successful
            // submit.
            this.NavigationService.Navigate(new PageWorkOrderCreate());

        }

        private void 查看工单_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.Navigate(new PageWorkOrderList());
        }
    }
}
