/*
 * Collects a name, an ID number and a phone number for real-name verification. Fields are checked
 * in order; the first failure shows an alert and focuses that box. Valid input is posted as an
 * AuthEntity. On success the window closes with DialogResult true; otherwise the returned message
 * is shown and the window stays open.
 */
using lorlatra.tools;
using System.Threading.Tasks;
using System.Windows;

namespace lorlatra
{
    /// <summary>
    /// Interaction logic for RealNameWindow.xaml
    /// </summary>
    public partial class RealNameWindow : Window
    {
        public RealNameWindow()
        {
            InitializeComponent();
        }

        private void CloseButtonDown(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void RenZhengClick(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(tbName.Text))
            {
                AlertWindow.Show("请输入本人姓名",this);
                this.tbName.Focus();
                return;
            }

            if (string.IsNullOrEmpty(tbSfz.Text))
            {
                AlertWindow.Show("请输入本人身份证",this);
                this.tbSfz.Focus();
                return;
            }
            // Only the length is checked (18 characters), not the characters themselves.
            if (tbSfz.Text.Length!=18)
            {
                AlertWindow.Show("请输入正确的身份证", this);
                this.tbSfz.Focus();
                return;
            }

            if (string.IsNullOrEmpty(tbPhone.Text))
            {
                AlertWindow.Show("请输入手机号",this);
                this.tbPhone.Focus();
                return;
            }
            // Again only the length is checked: exactly 11 characters.
            if (tbPhone.Text.Length != 11)
            {
                AlertWindow.Show("请输入正确的手机号", this);
                this.tbPhone.Focus();
                return;
            }

           var entity= new AuthEntity() { realName=tbName.Text,idCard=tbSfz.Text,mobile=tbPhone.Text};
            // postData runs asynchronously, so this handler returns before the reply arrives.
            postData(entity);
        }

        private async Task postData(AuthEntity auth)
        {
            var result = await auth.PostDataAsync();
            if (result.isSucess)
            {
                // Lets a caller that used ShowDialog read true once the window closes.
                DialogResult = true;
                Close();
            }
            else
            {
                AlertWindow.Show(result.msg,this);
            }
        }
    }
}
