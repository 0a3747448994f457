/*
 * A page that only loads its XAML. Besides the constructor it declares a string field and a string
 * list whose starting capacity is 34.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http.Headers;
using System.Net.Http;
using lorlatra.tools;

namespace lorlatra.page
{
    /// <summary>
    /// QuickConnectPage.xaml 的交互逻辑
    /// </summary>
    public partial class QuickConnectPage : Page
    {
        public QuickConnectPage()
        {
            InitializeComponent();
        }
        String jsonResult;


        private List<string> provinceList = new List<string>(34);
    }
}
