using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace lorlatra.uc
{
    /// <summary>
    /// 数字文本框：只能输入0到9的数字
    /// </summary>
    public class NumberTextBox : AsciiTextBox
    {
        public NumberTextBox()
        {
            // AsciiTextBox already blocks space, non-ASCII text and the IME; digits lie inside its
            // range, so these two checks narrow typed and pasted text to digits only.
            this.PreviewTextInput += (x, e) => e.Handled |= !IsDigits(e.Text);
            CommandManager.AddPreviewExecutedHandler(this, (x, e) =>
            {
                if (e.Command == ApplicationCommands.Paste && Clipboard.ContainsText() && !IsDigits(Clipboard.GetText()))
                {
                    e.Handled = true;
                }
            });
        }

        private static bool IsDigits(string text)
        {
            return text.All(c => c >= '0' && c <= '9');
        }
    }
}
