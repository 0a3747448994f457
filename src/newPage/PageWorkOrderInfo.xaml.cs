/*
 * Shows one work order read-only. On Loaded it posts WorkOrderDetail with workOrderID as text,
 * then fills the title, content and image list. When replies exist, only the first reply's text
 * and images are shown. A failed request shows the server message and leaves the fields empty.
 * Clicking an image opens it modally in ImageDetailWindow.
 */
using lorlatra.tools;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Forms;

namespace lorlatra.newPage
{
    public partial class PageWorkOrderInfo : Page
    {
        /// <summary>
        /// The caller must set this before the page loads; if left at 0, then "0" is what gets
        /// sent.
        /// </summary>
        public int workOrderID=0;
        private ObservableCollection<ImageItem> imageItems = new ObservableCollection<ImageItem>();
        /// <summary>
        /// The reply images are kept apart from the order's own images and are bound only when a
        /// reply exists.
        /// </summary>
        private ObservableCollection<ImageItem> imageItemsReply = new ObservableCollection<ImageItem>();
        public PageWorkOrderInfo()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
           LoadDataAsync();
        }

        async Task LoadDataAsync()
        {
           
           WorkOrderDetail work = new WorkOrderDetail();
           DataBase<WorkOrderDetailEntity> result = await work.PostDataAsync(workOrderID.ToString());
            if (result.isFail)
            {
                AlertWindow.Show(result.msg, Window.GetWindow(this));
                return;
            }
            tbTitle.Text = result.data.Title;
            tbContent.Text = result.data.Content;
            // Items are appended without clearing first, so each load adds to what an earlier load
            // added.
            foreach (string img in result.data.Images)
            {
                imageItems.Add(new ImageItem { Url = img });
            }
                ImageListBox.ItemsSource = imageItems;
            // Only Replies[0] is displayed; any later replies are ignored, and with none the reply
            // list stays unbound.
            if (result.data.Replies.Count > 0)
            {
                WorkOrderRepliesEntity reply = result.data.Replies[0];
                tbReply.Text = reply.Content;
                foreach (string img in reply.Images)
                {
                    imageItemsReply.Add(new ImageItem { Url = img });
                }
                 ImageListBoxReply.ItemsSource = imageItemsReply;
            }



        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.GoBack();
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Image image = sender as Image;
            // The null checks make a click do nothing when the sender is not an Image or its
            // DataContext is not an ImageItem.
            if (image != null)
            {
                ImageItem imageItem = image.DataContext as ImageItem;
                if (imageItem != null)
                {
                    ImageDetailWindow imageDetailWindow = new ImageDetailWindow { CurrentImage = imageItem };
                    // ShowDialog blocks this page until the detail window is closed.
                    imageDetailWindow.ShowDialog();
                }
            }
        }
    }
}
