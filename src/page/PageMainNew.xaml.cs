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
        public PageMainNew()
        {
            InitializeComponent();
            InitShow();

            // SelectChanged is static, so every live page instance handles each selection.
            SelectChanged += PageMainNew_SelectChanged;
        }

        ~PageMainNew()
        {
            SelectChanged -= PageMainNew_SelectChanged;
        }

        // 当选中的节点发生改变，通知其他节点不选中状态
        private void PageMainNew_SelectChanged(object? sender, ProvinceNodeListBack node)
        {
            foreach (Node nodeObject in sprovince.Children)
            {
                if (node != nodeObject.node)
                {
                    nodeObject.isSelect = false;
                }
            }
        }

        private void InitShow()
        {
            InitListProvince(Config.provinceList);
            InitCityList(Config.cityList);
        }

        private void InitListProvince(List<ProvinceNodeListBack> provinceList)
        {
            // With no province list a placeholder city node is added as well, so spCity gets one
            // from here and one from InitCityList.
            if (provinceList == null)
            {
                InitCityList(null);
            }
            else
            {
                foreach (ProvinceNodeListBack province in provinceList)
                {
                    Node a = new Node();
                    a.Refresh(province);
                    sprovince.Children.Add(a);
                }
            }

        }

        private void InitCityList(List<ProvinceNodeListBack> cityList)
        {
            // A null list still shows one node, refreshed with null.
            if (cityList == null)
            {
                Node a = new Node();
                a.Refresh(null);
                spCity.Children.Add(a);
            }
            else
            {
                foreach (ProvinceNodeListBack province in cityList)
                {
                    Node a = new Node();
                    a.Refresh(province);
                    spCity.Children.Add(a);
                }
            }

        }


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
