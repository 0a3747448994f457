using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;

namespace lorlatra.tools
{
    public static class Tools
    {
        /// <summary>
        /// 用默认浏览器打开网址
        /// </summary>
        public static void OpenWeb(string url)
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }

        /// <summary>
        /// 设备码：第一个已连接的非回环网卡的 MAC 地址
        /// </summary>
        public static string GetMacAddress()
        {
            var nic = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(t =>
                t.OperationalStatus == OperationalStatus.Up && t.NetworkInterfaceType != NetworkInterfaceType.Loopback);
            return nic == null ? "" : nic.GetPhysicalAddress().ToString();
        }

        public static string GetWindowsVersion()
        {
            return Environment.OSVersion.VersionString;
        }

        public static void CopyToClipboard(string text)
        {
            Clipboard.SetText(text);
        }

        /// <summary>
        /// 大陆手机号：11位，以 13-19 开头
        /// </summary>
        public static bool ValidatePhoneNumber(this string phone)
        {
            return phone != null && Regex.IsMatch(phone, @"^1[3-9]\d{9}$");
        }

        /// <summary>
        /// 到期时间已过或无法解析时为 true
        /// </summary>
        public static bool TimeExpire(string endTime)
        {
            return !DateTime.TryParse(endTime, out DateTime et) || et.CompareTo(DateTime.Now) < 0;
        }

        /// <summary>
        /// 本机在接口服务器看来的 IP 和所在地；失败时两项为空
        /// </summary>
        public static async Task<GetIPBack> GetIPAsync()
        {
            try
            {
                var back = JsonConvert.DeserializeObject<DataBase<GetIPBack>>(await NetHelper.HttpAsyncJson("/api/app/index/getip", new object(), true));
                return back.data ?? new GetIPBack();
            }
            catch (AggregateException)
            {
                return new GetIPBack();
            }
        }
    }

    public class GetIPBack
    {
        public string ip { get; set; }
        public string address { get; set; }
    }
}
