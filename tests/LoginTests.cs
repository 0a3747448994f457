using lorlatra.tools;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Xunit;

namespace lorlatra.Tests
{
    [Collection("api")]
    public class LoginTests
    {
        private readonly ApiFixture api;

        public LoginTests(ApiFixture api)
        {
            this.api = api;
        }

        [Fact]
        public async Task StartChecksCompareTheFileVersionAndLoadTheExeConfig()
        {
            var version = await new ExeVersion().PostDataAsync();
            Assert.True(version.isSucess);
            // LoginWindow compares this with the program's own file version.
            Assert.Equal(FileVersionInfo.GetVersionInfo(typeof(Config).Assembly.Location).FileVersion, version.data.versioncode);

            var config = await new ExeConfig().PostDataAsync();
            Assert.True(config.isSucess);
            Assert.False(string.IsNullOrEmpty(config.data.useAgree));
            // PageAbout strips a data-URI prefix and decodes the rest as a PNG.
            var base64 = config.data.mobileAppQrcode;
            var png = Convert.FromBase64String(base64.Substring(base64.IndexOf(',') + 1));
            Assert.Equal(0x89, png[0]);
        }

        [Fact]
        public async Task PhoneLoginNeedsTheRealNameCheck()
        {
            Config.LoginOut();
            var mobile = ApiFixture.NewMobile();
            Assert.True((await new SendMsg { Mobile = mobile }.PostDataAsync()).isSucess);
            var wrong = await new LoginMobile { Mobile = mobile, Code = api.SmsCode(mobile) + "0" }.PostDataAsync();
            Assert.True(wrong.isFail);

            var first = await new LoginMobile { Mobile = mobile, Code = api.SmsCode(mobile) }.PostDataAsync();
            Assert.True(first.isSucess);
            Assert.NotEqual(1, first.data.authStatus);

            Config.LoginData = first.data;
            Assert.True((await new AuthEntity { realName = "李四", idCard = "110101199001011234", mobile = mobile }.PostDataAsync()).isSucess);

            await new SendMsg { Mobile = mobile }.PostDataAsync();
            var again = await new LoginMobile { Mobile = mobile, Code = api.SmsCode(mobile) }.PostDataAsync();
            Assert.Equal(1, again.data.authStatus);
            Assert.Equal("李四", again.data.trueName);
        }

        [Fact]
        public async Task RegistrationThenAccountLogin()
        {
            var mobile = ApiFixture.NewMobile();
            Assert.True((await new Regist { Mobile = mobile, Code = "123456", Password = "abc123" }.PostDataAsync()).isFail);

            await new SendMsg { Mobile = mobile }.PostDataAsync();
            Assert.True((await new Regist { Mobile = mobile, Code = api.SmsCode(mobile), Password = "abc123" }.PostDataAsync()).isSucess);

            await new SendMsg { Mobile = mobile }.PostDataAsync();
            Assert.True((await new Regist { Mobile = mobile, Code = api.SmsCode(mobile), Password = "other1" }.PostDataAsync()).isFail);

            Assert.True((await new LoginData { UserName = mobile, Password = "wrong1" }.PostDataAsync()).isFail);
            var login = await new LoginData { UserName = mobile, Password = "abc123" }.PostDataAsync();
            Assert.True(login.isSucess);
            Assert.Equal(mobile, login.data.mobile);
            Assert.False(string.IsNullOrEmpty(login.data.token));
        }

        [Fact]
        public async Task ForgottenPasswordIsReplaced()
        {
            var mobile = ApiFixture.NewMobile();
            await new SendMsg { Mobile = mobile }.PostDataAsync();
            await new Regist { Mobile = mobile, Code = api.SmsCode(mobile), Password = "old123" }.PostDataAsync();

            await new SendMsg { Mobile = mobile }.PostDataAsync();
            var code = api.SmsCode(mobile);
            Assert.True((await new ForgetPassword { Mobile = mobile, Password = "new123", Code = code + "9" }.PostDataAsync()).isFail);
            Assert.True((await new ForgetPassword { Mobile = mobile, Password = "new123", Code = code }.PostDataAsync()).isSucess);

            Assert.True((await new LoginData { UserName = mobile, Password = "old123" }.PostDataAsync()).isFail);
            Assert.True((await new LoginData { UserName = mobile, Password = "new123" }.PostDataAsync()).isSucess);
        }

        [Fact]
        public async Task WeChatLoginSucceedsOnceScanned()
        {
            Config.LoginOut();
            var wx = await new WxLogin().PostDataAsync();
            Assert.True(wx.isSucess);
            Assert.True(wx.data.expire > 0);

            var waiting = await new WxLoginCheck { sid = wx.data.sid }.PostDataAsync();
            Assert.NotEqual("success", waiting.data.status);
            Assert.Null(waiting.data.user);

            api.WxScan(wx.data.sid, ApiFixture.NewMobile());
            var done = await new WxLoginCheck { sid = wx.data.sid }.PostDataAsync();
            Assert.Equal("success", done.data.status);
            Assert.False(string.IsNullOrEmpty(done.data.user.token));
        }

        [Fact]
        public async Task RememberedLoginSurvivesConfigYaml()
        {
            var user = await api.LoginNewUserAsync();
            // As LoginWindow saves it when 记住密码 is checked, and AutoLogin reads it back.
            Config.InfoConfig.saveUser = true;
            Config.InfoConfig.tokenInfo = user.EnCode();
            Config.SaveConfig();
            Config.InfoConfig = new ConfigInfo();
            Config.LoadConfig();

            Assert.True(Config.InfoConfig.saveUser);
            var back = LoginDataBack.Decode(Config.InfoConfig.tokenInfo);
            Assert.Equal(user.token, back.token);
            Assert.Equal(user.mobile, back.mobile);

            Config.LoginOut();
            Config.LoginData = back;
            Assert.True((await new IpList().PostDataAsync()).isSucess);

            Assert.Null(LoginDataBack.Decode("这不是登录信息"));
            Assert.Null(LoginDataBack.Decode(Convert.ToBase64String(new byte[] { 1, 2, 3 })));
        }
    }
}
