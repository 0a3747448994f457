using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace lorlatra.newPage
{
    /// <summary>
    /// 工单图片：Url 为本地路径或图片地址，ServerUrl 为上传后的地址
    /// </summary>
    public class ImageItem
    {
        public string Url { get; set; }
        public string ServerUrl { get; set; }

        public ImageSource ImageSource => new BitmapImage(new Uri(Url, UriKind.RelativeOrAbsolute));
    }
}
