using lorlatra.tools;
using System;
using System.Reflection;
using System.Threading.Tasks;
using Xunit;

namespace lorlatra.Tests
{
    [Collection("api")]
    public class RuleTests
    {
        [Theory]
        [InlineData(0, "已过期")]
        [InlineData(-5, "已过期")]
        [InlineData(90061, "1天1小时")]
        [InlineData(7200, "2小时")]
        [InlineData(86400 * 3, "3天")]
        public void LeftTimeShowsDaysAndHours(int seconds, string text)
        {
            Assert.Equal(text, new IpListBack { lefttime = seconds }.leftTimeStr());
        }

        [Fact]
        public void TimeExpireCountsPastAndUnreadableAsExpired()
        {
            Assert.True(Tools.TimeExpire(DateTime.Now.AddMinutes(-1).ToString("yyyy-MM-dd HH:mm:ss")));
            Assert.False(Tools.TimeExpire(DateTime.Now.AddDays(1).ToString("yyyy-MM-dd HH:mm:ss")));
            Assert.True(Tools.TimeExpire("不是时间"));
            Assert.True(Tools.TimeExpire(null));
        }

        [Theory]
        [InlineData("13912345678", true)]
        [InlineData("19912345678", true)]
        [InlineData("12912345678", false)]
        [InlineData("1391234567", false)]
        [InlineData("139123456789", false)]
        [InlineData("1391234567a", false)]
        [InlineData("", false)]
        public void PhoneNumbersAreMainlandMobiles(string phone, bool ok)
        {
            Assert.Equal(ok, phone.ValidatePhoneNumber());
            Assert.Equal(ok, Tools.ValidatePhoneNumber(phone));
        }

        [Fact]
        public async Task EmptyFieldsAndBadNumbersAreRefused()
        {
            Assert.True((await new SendMsg { Mobile = "12345" }.PostDataAsync()).isFail);
            Assert.True((await new LoginMobile { Mobile = ApiFixture.NewMobile(), Code = "" }.PostDataAsync()).isFail);
            Assert.True((await new LoginData { UserName = "", Password = "" }.PostDataAsync()).isFail);
            Config.LoginOut();
            Assert.True((await new AuthEntity { realName = "", idCard = "", mobile = "" }.PostDataAsync()).isFail);
        }

        [Fact]
        public async Task AnUnreachableServerBecomesCodeMinusOne()
        {
            var setting = typeof(ExeConfigInit).GetProperty("ApiUrl");
            var url = ExeConfigInit.ApiUrl;
            setting.SetValue(null, "http://127.0.0.1:9");
            try
            {
                var back = await new ExeVersion().PostDataAsync();
                Assert.Equal(-1, back.code);
                Assert.True(back.isFail);
                Assert.False(string.IsNullOrEmpty(back.msg));
            }
            finally
            {
                setting.SetValue(null, url);
            }
        }
    }
}
