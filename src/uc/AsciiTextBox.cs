/*
 * A TextBox that accepts only printable ASCII from '!' to '~' (33 to 126), so no spaces or control
 * characters. Typed text is filtered in PreviewTextInput, the Space key is blocked in
 * PreviewKeyDown, and pasted text is checked in a preview command handler. The input method is
 * turned off so composed text cannot get past the filter.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace lorlatra.uc
{
    /// <summary>
    /// 英文文本文本框：只能输入ascii码在33到126之间的字符
    /// </summary>
    public class AsciiTextBox : TextBox
    {
        public AsciiTextBox()
        {
            this.PreviewTextInput += AsciiTextBox_PreviewTextInput;
            this.PreviewKeyDown += AsciiTextBox_PreviewKeyDown;

            CommandManager.AddPreviewExecutedHandler(this, new ExecutedRoutedEventHandler(OnPreviewExecutedHandler));

            InputMethod.SetIsInputMethodEnabled(this, false);//不允许输入法改变文本框内容，这是保证只能输入ascii码的关键
        }

        ~AsciiTextBox()
        {
            CommandManager.RemovePreviewExecutedHandler(this, new ExecutedRoutedEventHandler(OnPreviewExecutedHandler));//释放资源
        }

        private void AsciiTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            //for Word TextInput
            string text = e.Text;
            for (int i = 0; i < text.Length; i++)
            {
                char charac = text[i];
                // One bad character rejects the whole input, e.g. "aé" is refused whole because é
                // is above 126.
                if (charac < '!' || charac > '~')//限定字符区间。！开始，小写~结束
                {
                    e.Handled = true;
                    break;
                }
            }
        }
        private void AsciiTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Editing and navigation keys pass through. Every other key also passes except Space,
            // which is swallowed.
            if (e.Key == Key.Back || e.Key == Key.Delete
                 || e.Key == Key.Left || e.Key == Key.Right
                 || e.Key == Key.Up || e.Key == Key.Down
                 || e.Key == Key.Tab || e.Key == Key.Return)
            {
                return;
            }
            else if (e.Key == Key.Space)
            {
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
                    if (charac < '!' || charac > '~')//限定字符区间。！开始，小写~结束
                    {
                        e.Handled = true;
                        break;
                    }
                }
            }
        }
    }
}
