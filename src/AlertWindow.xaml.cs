/*
 * Shows a small draggable modal message box with a title, a message, an OK button and an optional
 * cancel button. Each static Show overload builds a new window, fills the public title and content
 * fields, sets the owner and returns the result of ShowDialog. Window_Loaded copies those fields
 * into the text blocks, so they must be set before the dialog opens.
 */
using lorlatra.tools;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.TextFormatting;


namespace lorlatra
{
    /// <summary>
    /// AlertWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AlertWindow : Window
    {
        public string ShowTitle;
        public string ShowContent;


		public AlertWindow()
        {
            InitializeComponent();
			// Pressing the left mouse button anywhere on the window lets the user drag the whole
			// window.
			this.MouseDown += (x, y) =>
			{
				if (y.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
				{
					this.DragMove();
				}
			};
		}
	


		public static bool? Show(string title, string content, Window pwindow, bool showCancel = false)
        {
            AlertWindow alert = new AlertWindow();

            alert.ShowContent = content;
            alert.ShowTitle = title;
            alert.ShowInTaskbar = false;
            // A null owner is accepted, and the dialog then has no parent window.
            alert.Owner = pwindow;
            if (showCancel)
            {
                alert.btnCancel.Visibility = Visibility.Visible;
            }
            else
            {
				alert.btnCancel.Visibility = Visibility.Collapsed;
			}
            // This returns true only when OK was clicked; the cancel and close buttons close the
            // window without setting DialogResult, so ShowDialog returns false.
            return alert.ShowDialog();
        }

        public static bool? Show(string content, Window pwindow,string okbtn,string cancelbtn)
        {
            AlertWindow alert = new AlertWindow();
            alert.ShowContent = content;
            alert.ShowTitle = "提示";
            alert.ShowInTaskbar = false;
            alert.Owner = pwindow;
            alert.btnOk.Content = okbtn;
			alert.btnCancel.Content = cancelbtn;
			alert.btnCancel.Visibility = Visibility.Visible;
			return alert.ShowDialog();
        }

        public static bool? Show(string content, Window pwindow)
        {
            return AlertWindow.Show("提示", content, pwindow);
        }

        /// <summary>
        /// No owner: for callers that have no window at hand.
        /// </summary>
        public static bool? Show(string content)
        {
            return AlertWindow.Show(content, null);
        }

        private void CloseButtonDown(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

            // Setting DialogResult is what makes ShowDialog report true to the caller.
            this.DialogResult = true;
            this.Close();
        }


		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
            tbContent.Text = ShowContent;
			tbTitle.Text = ShowTitle;

		}

		private void Cancel_Click(object sender, RoutedEventArgs e)
		{
            this.Close();
		}
	}
}
