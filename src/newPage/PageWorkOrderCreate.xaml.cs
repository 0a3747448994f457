/*
 * A form for filing a work order, with up to three image files listed through imageItems and
 * removable one by one. Submit requires a title and content, and checks the phone format only when
 * phone contact is chosen and text was entered. It then uploads, in order, each image without a
 * ServerUrl, stops at the first failed upload, and posts the order with the images' server URLs.
 * The submit button stays disabled during this exchange and is re-enabled after a failed upload or
 * after the final post.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using CommunityToolkit.Mvvm.Input;
using lorlatra.tools;

namespace lorlatra.newPage
{
    /// <summary>
    /// PageWorkOrderCreate.xaml 的交互逻辑
    /// </summary>
    public partial class PageWorkOrderCreate : Page
    {
        /// <summary>
        /// This list is shared by the add and delete handlers and the submit task; an item whose
        /// ServerUrl is already set is not uploaded again on a retry.
        /// </summary>
        private ObservableCollection<ImageItem> imageItems = new ObservableCollection<ImageItem>();

        public PageWorkOrderCreate()
        {
            InitializeComponent();
            ImageListBox.ItemsSource = imageItems;
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.GoBack();
        }

        private void btnAddImage_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.Filter = "Image files (*.png;*.jpeg;*.jpg)|*.png;*.jpeg;*.jpg";
            openFileDialog.Multiselect = false;

            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string filePath = openFileDialog.FileName;

                imageItems.Add(new ImageItem { Url = filePath });
            }
            // The count is checked even when the dialog is cancelled; adding a third file gives
            // Count 3, which disables the add button.
            if (imageItems.Count >= 3)
            {
                // 禁用选择文件按钮
                btnAddImage.IsEnabled = false;
            }
        }

        private void DeleteImage_Click(object sender, RoutedEventArgs e)
        {
            // 从按钮的DataContext中获取ImageItem
            var button = sender as Button;
            // The delete button's DataContext is the ImageItem it was generated for in
            // ImageListBox.
            var item = button.DataContext as ImageItem;

            // 从ObservableCollection中移除该项
            imageItems.Remove(item);

            // 如果图片数量少于3，重新启用选择文件按钮
            if (imageItems.Count < 3)
            {
                // Removing any item brings the count below three again (for example 3 to 2), so
                // adding is allowed again.
                btnAddImage.IsEnabled = true;
            }
        }

        private void rbPhone_Checked(object sender, RoutedEventArgs e)
        {
            // Checked can fire while the XAML is still being applied, before the page has loaded;
            // the handler does nothing then.
            if (!this.IsLoaded)
                return;  // 控件还未加载完毕，返回
            // The label follows rbPhone alone: any state other than checked gets the other label.
            if (rbPhone.IsChecked == true)
            {
                tbPhoneTitle.Text = "+86:";
            }
            else
            {
                tbPhoneTitle.Text = "微信号:";
            }
        }

        private void Submit_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(tbTitle.Text))
            {
                AlertWindow.Show("请输入标题", Window.GetWindow(this));
                tbTitle.Focus();
                return;
            }
            if (string.IsNullOrEmpty(tbContent.Text))
            {
                AlertWindow.Show("请输入内容", Window.GetWindow(this));
                tbContent.Focus();
                return;
            }
            // An empty contact is accepted. Text is validated only for phone; for example, "abc"
            // with rbPhone unchecked passes and is sent with contactType 2.
            if (!string.IsNullOrEmpty(tbPhone.Text))
            {
                if (rbPhone.IsChecked == true && !tbPhone.Text.ValidatePhoneNumber())
                {
                    AlertWindow.Show("请输入正确的手机号", Window.GetWindow(this));
                    tbPhone.Focus();
                    return;
                }

            }
            string title = tbTitle.Text;
            string content = tbContent.Text;
            string contactInfo = tbPhone.Text;
            // The contact type is 1 for phone and 2 for anything else.
            int contactType = rbPhone.IsChecked == true ? 1 : 2;
            // This call is not awaited; the disabled submit button keeps a second click from
            // starting another submission meanwhile.
            CreateWorkOrderAsync(title, content, contactInfo, contactType);
        }
        async Task CreateWorkOrderAsync(string title, string content, string contactInfo, int contactType)
        {
            btSubmit.IsEnabled = false;
            // The images as they stand at submit are sent; the list may change while an upload is
            // awaited.
            var images = imageItems.ToList();
            foreach (var image in images)
            {
                // Uploads run one at a time, and earlier successes keep their ServerUrl. For
                // example, if the second of three images fails, a retry uploads only the second
                // and third.
                if (string.IsNullOrEmpty(image.ServerUrl))
                {
                    DataBase<UploadAttachmentBack> result = await new UploadAttachment().PostDataAsync(image.Url);
                    if (result.isSucess)
                    {
                        image.ServerUrl = result.data.url;
                    }
                    else
                    {
                        AlertWindow.Show(result.msg, Window.GetWindow(this));
                        btSubmit.IsEnabled = true;
                        return;
                    }
                }
            }
            // Every image in the snapshot has a ServerUrl by now, and the URLs are sent in the
            // order the images were listed.
            DataBase<object> created = await new WorkOrderCreate { title = title, content = content, contact = contactInfo, contactType = contactType, images = images.Select(x => x.ServerUrl).ToList() }.PostDataAsync();
            btSubmit.IsEnabled = true;
            if (created.isSucess)
            {
                AlertWindow.Show("提交成功", Window.GetWindow(this));
                this.NavigationService.GoBack();
            }
            else
            {
                AlertWindow.Show(created.msg, Window.GetWindow(this));
            }
        }
    }
}
