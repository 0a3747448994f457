/*
 * Shows one image in its own window: the caller assigns CurrentImage, and once the window has
 * loaded, that item's ImageSource is copied into the ImageViewer control.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace lorlatra.newPage
{
    /// <summary>
    /// ImageDetailWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ImageDetailWindow : Window
    {
        public ImageDetailWindow()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Must be assigned before the window loads, or Window_Loaded throws a
        /// NullReferenceException.
        /// </summary>
        public ImageItem CurrentImage { get; internal set; }

        /// <summary>
        /// Handles the window's Loaded event, so the image is shown only after the window has
        /// loaded.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ImageViewer.Source = CurrentImage.ImageSource;
        }
    }
}
