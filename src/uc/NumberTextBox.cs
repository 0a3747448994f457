using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace lorlatra.uc
{
    /// <summary>
    /// 数字文本框：只能输入0到9的数字
    /// </summary>
    public class NumberTextBox : TextBox
    {
        public NumberTextBox()
        {
            // Typed text, the space key and paste are filtered at three separate points. Each one
            // covers input the others miss.
            this.PreviewTextInput += NumberTextBox_PreviewTextInput;
            this.PreviewKeyDown += NumberTextBox_PreviewKeyDown;

            CommandManager.AddPreviewExecutedHandler(this, new ExecutedRoutedEventHandler(OnPreviewExecutedHandler));

            // With the IME disabled, composed text cannot bypass the digit check.
            InputMethod.SetIsInputMethodEnabled(this, false);//不允许输入法改变文本框内容，这是保证只能输入数字的关键
        }

        ~NumberTextBox()
        {
            // The finalizer runs on the finalizer thread at an unspecified time.
            CommandManager.RemovePreviewExecutedHandler(this, new ExecutedRoutedEventHandler(OnPreviewExecutedHandler));//释放资源
        }

        private void NumberTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            string text = e.Text;
            for (int i = 0; i < text.Length; i++)
            {
                char charac = text[i];
                // One non-digit character rejects the whole input.
                if (charac < '0' || charac > '9')//限定字符区间。0开始，9结束
                {
                    e.Handled = true;
                    break;
                }
            }
        }
        private void NumberTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Back || e.Key == Key.Delete
                 || e.Key == Key.Left || e.Key == Key.Right
                 || e.Key == Key.Up || e.Key == Key.Down
                 || e.Key == Key.Tab || e.Key == Key.Return)
            {
                return;
            }
            else if (e.Key == Key.Space)
            {
                // Space gets no TextInput character check here, so it is blocked at key-down.
                e.Handled = true;
            }
        }

        private void OnPreviewExecutedHandler(object sender, ExecutedRoutedEventArgs e)
        {
            //for Copy,Cut,Paste
            if (e.Command == ApplicationCommands.Paste && Clipboard.ContainsText())
            {
                string text = Clipboard.GetText();
                for (int i = 0; i < text.Length; i++)
                {
                    char charac = text[i];
                    if (charac < '0' || charac > '9')//限定字符区间。0开始，9结束
                    {
                        e.Handled = true;
                        break;
                    }
                }
            }
        }
    }
}
