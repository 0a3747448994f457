using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace lorlatra
{
    /// <summary>
    /// UpdateWindows.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateWindows : Window
    {
        /// <summary>
        /// Must be set before the window is shown; the download starts on Loaded.
        /// </summary>
        public string downUrl;

        private CancellationTokenSource cts = new CancellationTokenSource();

        public UpdateWindows()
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

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Not awaited; DownloadAsync reports its own errors.
            DownloadAsync();
        }

        /// <summary>
        /// Downloads to tmp_updata beside the exe, then swaps it in for the running exe, starts
        /// the new one and ends this program.
        /// </summary>
        private async Task DownloadAsync()
        {
            string tmpFile = AppDomain.CurrentDomain.BaseDirectory + "tmp_updata";
            try
            {
                using (var client = new HttpClient())
                using (var response = await client.GetAsync(downUrl, HttpCompletionOption.ResponseHeadersRead, cts.Token))
                {
                    response.EnsureSuccessStatusCode();
                    long? total = response.Content.Headers.ContentLength;
                    // Without a length the bar can only show that something is happening.
                    pbDown.IsIndeterminate = !total.HasValue || total.Value <= 0;

                    using (var input = await response.Content.ReadAsStreamAsync())
                    using (var output = new FileStream(tmpFile, FileMode.Create, FileAccess.Write))
                    {
                        byte[] buffer = new byte[81920];
                        long read = 0;
                        int n;
                        while ((n = await input.ReadAsync(buffer, 0, buffer.Length, cts.Token)) > 0)
                        {
                            await output.WriteAsync(buffer, 0, n, cts.Token);
                            read += n;
                            if (!pbDown.IsIndeterminate)
                            {
                                pbDown.Value = read * 100.0 / total.Value;
                                tbProgress.Text = $"{(int)pbDown.Value}%";
                            }
                        }
                    }
                }

                btnCancel.IsEnabled = false;
                string exeFile = Process.GetCurrentProcess().MainModule.FileName;
                string oldFile = Path.Combine(Path.GetDirectoryName(exeFile), "old.exe");
                // A running exe cannot be overwritten but can be renamed, so it is moved aside
                // first; LoginWindow deletes old.exe on the next start.
                File.Delete(oldFile);
                File.Move(exeFile, oldFile);
                try
                {
                    File.Move(tmpFile, exeFile);
                }
                catch
                {
                    // Puts the old exe back so the program still starts next time.
                    File.Move(oldFile, exeFile);
                    throw;
                }
                Process.Start(exeFile);
                // True tells LoginWindow that the update is done and the program is ending.
                this.DialogResult = true;
                Application.Current.Shutdown();
            }
            catch (Exception ex)
            {
                // A cancelled download has already closed the window through Cancel_Click.
                if (cts.IsCancellationRequested)
                {
                    return;
                }
                AlertWindow.Show("更新失败：" + ex.Message, this);
                this.DialogResult = false;
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            cts.Cancel();
            this.DialogResult = false;
        }
    }
}
