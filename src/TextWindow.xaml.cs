using System.Windows;

namespace lorlatra
{
    /// <summary>
    /// TextWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TextWindow : Window
    {
        public TextWindow()
        {
            InitializeComponent();
            this.MouseDown += (x, y) =>
            {
                if (y.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                {
                    this.DragMove();
                }
            };
        }

        /// <summary>
        /// Modal, owned text box for long texts such as the user agreements.
        /// </summary>
        public static bool? Show(string title, string content, Window owner)
        {
            TextWindow wnd = new TextWindow();
            wnd.Title = title;
            wnd.tbTitle.Text = title;
            wnd.tbContent.Text = content;
            wnd.ShowInTaskbar = false;
            wnd.Owner = owner;
            return wnd.ShowDialog();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
