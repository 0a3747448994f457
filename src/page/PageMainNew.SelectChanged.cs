using lorlatra.newPage;
using lorlatra.tools;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace lorlatra.page
{
    /// <summary>
    /// PageMainNew.xaml 的交互逻辑
    /// </summary>
    public partial class PageMainNew : Page
    {
        static event EventHandler<ProvinceNodeListBack>? SelectChanged;

        // 通知窗口当前选中的节点
        public static void NotifySelectChanged(ProvinceNodeListBack node)
        {
            // A null selection is dropped here and never reaches the handlers.
            if (node == null)
            {
                return;
            }

            SelectChanged?.Invoke(null, node);
        }
    }
}
