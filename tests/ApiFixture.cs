using lorlatra.tools;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace lorlatra.Tests
{
    /// <summary>
    /// Starts stubs/ApiServer on the address of the program's own apiUrl setting (tests/App.config),
    /// loads that setting through ExeConfigInit.init() as App does, and runs the program's config
    /// files in a fresh folder.
    /// </summary>
    public class ApiFixture : IDisposable
    {
        private readonly Process server;
        public readonly HttpClient Http = new HttpClient();

        public ApiFixture()
        {
            var root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "lorlatra.sln")))
            {
                root = Path.GetDirectoryName(root.TrimEnd('/', '\\'));
            }
            var work = Path.Combine(Path.GetTempPath(), "lorlatra-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(work);
            Environment.CurrentDirectory = work;

            ExeConfigInit.init();
            var dll = Path.Combine(root, "stubs", "ApiServer", "bin", "Debug", "net10.0", "ApiServer.dll");
            server = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --urls {ExeConfigInit.ApiUrl} --Logging:LogLevel:Default=Warning") { UseShellExecute = false });
            for (int i = 0; ; i++)
            {
                try
                {
                    if (Http.GetAsync(ExeConfigInit.ApiUrl + "/static/blank.png").Result.IsSuccessStatusCode) break;
                }
                catch (AggregateException) when (i < 150)
                {
                }
                Thread.Sleep(200);
            }
        }

        public void Dispose()
        {
            if (!server.HasExited) server.Kill();
            server.WaitForExit();
        }

        public string SmsCode(string mobile)
        {
            return Http.GetStringAsync(ExeConfigInit.ApiUrl + "/stub/smscode?mobile=" + mobile).Result.Trim();
        }

        /// <summary>A stub-only call: only a test may pay a line.</summary>
        public void Pay(int lineid, int days)
        {
            Http.PostAsync(ExeConfigInit.ApiUrl + $"/stub/pay?lineid={lineid}&days={days}", null).Result.EnsureSuccessStatusCode();
        }

        public void WxScan(string sid, string mobile)
        {
            Http.PostAsync(ExeConfigInit.ApiUrl + $"/stub/wxscan?sid={sid}&mobile={mobile}", null).Result.EnsureSuccessStatusCode();
        }

        private static int next = new Random().Next(1000000, 9000000);

        public static string NewMobile()
        {
            return "139" + Interlocked.Increment(ref next).ToString("D8");
        }

        /// <summary>
        /// The phone login as LoginWindow runs it, for a new user whose real name is then
        /// verified; leaves Config.LoginData set and the line list loaded.
        /// </summary>
        public async Task<LoginDataBack> LoginNewUserAsync()
        {
            Config.LoginOut();
            var mobile = NewMobile();
            Assert.True((await new SendMsg { Mobile = mobile }.PostDataAsync()).isSucess);
            var back = await new LoginMobile { Mobile = mobile, Code = SmsCode(mobile) }.PostDataAsync();
            Config.LoginData = back.data;
            Assert.True((await new AuthEntity { realName = "张三", idCard = "110101199001011234", mobile = mobile }.PostDataAsync()).isSucess);
            await Config.LoadIpListAsync();
            return back.data;
        }
    }

    [CollectionDefinition("api")]
    public class ApiCollection : ICollectionFixture<ApiFixture>
    {
    }
}
