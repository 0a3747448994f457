/*
 * HTTP helpers built on one shared static HttpClient. JSON posts and multipart uploads both go
 * through PostAsync, which prepends the configured API base, adds the login token when asked and
 * logged in, and blocks on a pool thread for the reply text. The network test times a GET of the
 * configured check URL, counts it as passing only when the reply's JSON code is 200, and returns a
 * result tagged with the caller's run id. HTTP errors and exceptions also raise an alert on the UI
 * thread.
 */
using lorlatra.tools;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Net.Http;
using Newtonsoft.Json;
using System.IO;
using System.Text;

namespace lorlatra.tools
{
    /// <summary>
    /// Result of one network test. timeUsed reads like "123 ms" and stays null when the request
    /// threw. runGuid echoes the caller's id so stale results can be recognised.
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
        /// One client for every call, so connections are reused across requests.
        /// </summary>
        private static HttpClient httpClient = new HttpClient();

        /// <summary>
        /// 以 JSON 提交到接口地址，withToken 时带上登录 token；连不上服务器时抛出 AggregateException
        /// </summary>
        public static Task<string> HttpAsyncJson(string url, object body, bool withToken)
        {
            var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            return PostAsync(url, content, withToken);
        }

        /// <summary>
        /// 以 multipart 上传文件（字段 file），data 的字段一并提交
        /// </summary>
        public static Task<string> UploadImageAsync<T>(string url, string filePath, T data)
        {
            var content = new MultipartFormDataContent();
            content.Add(new ByteArrayContent(File.ReadAllBytes(filePath)), "file", Path.GetFileName(filePath));
            if (data != null)
            {
                // Each top-level property of data becomes a text form field. Example: { lineid = 5
                // } adds field "lineid" with value "5".
                foreach (var p in JObject.FromObject(data).Properties())
                {
                    content.Add(new StringContent(p.Value.ToString()), p.Name);
                }
            }
            return PostAsync(url, content, true);
        }

        private static Task<string> PostAsync(string url, HttpContent content, bool withToken)
        {
            return Task.Run(() =>
            {
                // The url is appended directly to ExeConfigInit.ApiUrl, so callers pass only the
                // path part.
                var request = new HttpRequestMessage(HttpMethod.Post, ExeConfigInit.ApiUrl + url) { Content = content };
                if (withToken && Config.LoginData != null)
                {
                    request.Headers.Add("token", Config.LoginData.token);
                }
                // .Result 让连接失败以 AggregateException 交给调用方
                var response = httpClient.SendAsync(request).Result;
                return response.Content.ReadAsStringAsync().Result;
            });
        }

        public static Task<TestNetWorkBack?> TestNetWork(string runGuid)
        {
            return networkTestTaskAsync(runGuid);
        }

        public async static Task<TestNetWorkBack?> networkTestTaskAsync(string runGuid)
        {
            try
            {
                Stopwatch stopwatch = Stopwatch.StartNew();

                // ResponseContentRead makes the timing include downloading the whole body.
                using var response = await httpClient.GetAsync(ExeConfigInit.CheckUrl, HttpCompletionOption.ResponseContentRead);

                stopwatch.Stop();
                TimeSpan elapsed = stopwatch.Elapsed;

                bool isSuccess = false;

                if (response.IsSuccessStatusCode)
                {
                    var str = await response.Content.ReadAsStringAsync();

                    JObject o = JObject.Parse(str);

                    // A JSON code other than 200 gives isOK false with no alert. A missing code or
                    // non-JSON text throws and ends in the catch, which shows the alert.
                    isSuccess = Convert.ToInt32(o["code"].ToString()) == 200;
                }
                else
                {
                    // An HTTP error status shows the alert but still returns the timing, with isOK
                    // false.
                    ShowFailAlert();
                }

                return new TestNetWorkBack() { isOK = isSuccess, timeUsed = elapsed.TotalMilliseconds.ToString("0") + " ms", runGuid = runGuid };
            }
            catch
            {
                ShowFailAlert();
                return new TestNetWorkBack() { isOK = false, runGuid = runGuid };
            }
        }

        /// <summary>
        /// Kept out of the async method, so that WPF is loaded only when the alert is shown.
        /// </summary>
        private static void ShowFailAlert()
        {
            Application.Current.Dispatcher.Invoke(() => AlertWindow.Show("线路连接失败，请尝试切换线路。"));
        }
    }
}
