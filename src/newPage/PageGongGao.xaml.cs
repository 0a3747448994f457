/*
 * Shows a list of messages in an items control when the page loads. The list is a plain List, so
 * items added after loading do not show up on their own.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using lorlatra.tools;

namespace lorlatra.newPage
{
    /// <summary>
    /// PageGongGao.xaml 的交互逻辑
    /// </summary>
    public partial class PageGongGao : Page
    {
        public List<MsgListBack> list { get; set; } = new List<MsgListBack>();
        public PageGongGao()
        {
            InitializeComponent();
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.GoBack();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            ic.ItemsSource = list;
        }
    }
}
