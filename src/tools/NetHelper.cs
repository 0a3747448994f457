using lorlatra.tools;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using YamlDotNet.RepresentationModel;
using System.Net.Http;
using static lorlatra.TunnelStatistics;
using System.Xaml;

namespace lorlatra.tools
{
    /// <summary>
    /// Result of one connectivity check; runGuid echoes the caller's value so stale results can be
    /// told apart.
    /// </summary>
    public class TestNetWorkBack
    {
        public bool isOK;
        public string timeUsed;
        public string runGuid;
    }

    public class NetHelper
    {
        /// <summary>
        /// One shared client for every check, instead of a new client per call.
        /// </summary>
        private static HttpClient httpClient = new HttpClient();

        public static Task<TestNetWorkBack?> TestNetWork(string runGuid)
        {
            return networkTestTaskAsync(runGuid);
        }

        public async static Task<TestNetWorkBack?> networkTestTaskAsync(string runGuid)
        {
            try
            {
                Stopwatch stopwatch = Stopwatch.StartNew();

                // The timing includes reading the whole response body, not just the headers.
                using var response = await httpClient.GetAsync("https://www.service-check.example/check", HttpCompletionOption.ResponseContentRead);

                stopwatch.Stop();
                TimeSpan elapsed = stopwatch.Elapsed;

                bool isSuccess = false;

                if (response.IsSuccessStatusCode)
                {
                    var str = await response.Content.ReadAsStringAsync();

                    JObject o = (JObject)JObject.Parse(str);

                    // OK only when the JSON field "code" is 200; a missing field or a non-numeric
                    // value throws and is handled by the catch.
                    isSuccess = Convert.ToInt32(o["code"].ToString()) == 200;
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() => AlertWindow.Show("线路连接失败，请尝试切换线路。"));
                }

                return new TestNetWorkBack() { isOK = isSuccess, timeUsed = elapsed.TotalMilliseconds.ToString("0") + " ms", runGuid = runGuid };
            }
            catch
            {
                Application.Current.Dispatcher.Invoke(() => AlertWindow.Show("线路连接失败，请尝试切换线路。"));
                return null;
            }
        }
    }
}
