using System.Drawing;

namespace lorlatra.Properties
{
    /// <summary>
    /// 程序资源：托盘图标（Properties/icon.ico，嵌入资源）
    /// </summary>
    internal static class Resources
    {
        internal static Icon icon => new Icon(typeof(Resources).Assembly.GetManifestResourceStream("lorlatra.Properties.icon.ico"));
    }
}
