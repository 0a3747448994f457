using lorlatra.tools;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace lorlatra.Tests
{
    [Collection("api")]
    public class AccountTests
    {
        private readonly ApiFixture api;

        public AccountTests(ApiFixture api)
        {
            this.api = api;
        }

        [Fact]
        public async Task PurchaseRecordsListWhatWasPaid()
        {
            await api.LoginNewUserAsync();
            Assert.Empty((await new ProductOrderList().PostDataAsync()).data);
            api.Pay(Config.SelectIpData.id, 30);
            var orders = await new ProductOrderList().PostDataAsync();
            Assert.False(string.IsNullOrEmpty(Assert.Single(orders.data).orderno));
        }

        [Fact]
        public async Task SetPasswordWithTheCodeSentToTheBoundPhone()
        {
            var user = await api.LoginNewUserAsync();
            Assert.Equal(0, user.hasSetPwd);
            Assert.True((await new SendAuthCode { scene = "changepwd" }.PostDataAsync()).isSucess);
            var code = api.SmsCode(user.mobile);
            Assert.True((await new ChangePwd { code = code, password = "pass123", repassword = "pass124" }.PostDataAsync()).isFail);
            Assert.True((await new ChangePwd { code = code, password = "pass123", repassword = "pass123" }.PostDataAsync()).isSucess);

            var login = await new LoginData { UserName = user.mobile, Password = "pass123" }.PostDataAsync();
            Assert.Equal(1, login.data.hasSetPwd);
        }

        [Fact]
        public async Task ChangePhoneChecksTheOldPhoneThenTheNewOne()
        {
            var user = await api.LoginNewUserAsync();
            var newMobile = ApiFixture.NewMobile();

            // Without the check of the bound phone the change is refused.
            await new SendMsg { Mobile = newMobile }.PostDataAsync();
            Assert.True((await new ChangeMobile { code = api.SmsCode(newMobile), mobile = newMobile }.PostDataAsync()).isFail);

            await new SendAuthCode { scene = "changemobile" }.PostDataAsync();
            var oldCode = api.SmsCode(user.mobile);
            Assert.True((await new PrecheckMobile { code = oldCode + "0" }.PostDataAsync()).isFail);
            Assert.True((await new PrecheckMobile { code = oldCode }.PostDataAsync()).isSucess);

            await new SendMsg { Mobile = newMobile }.PostDataAsync();
            var changed = await new ChangeMobile { code = api.SmsCode(newMobile), mobile = newMobile }.PostDataAsync();
            Assert.True(changed.isSucess);
            // ChangePhoneWindow keeps the new login data.
            Config.LoginData = changed.data;
            Assert.Equal(newMobile, Config.LoginData.mobile);
            Assert.True((await new IpList().PostDataAsync()).isSucess);
        }

        [Fact]
        public async Task WorkOrderWithAnUploadedImage()
        {
            await api.LoginNewUserAsync();
            var image = Path.Combine(Environment.CurrentDirectory, "shot.png");
            var bytes = new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 };
            File.WriteAllBytes(image, bytes);

            var upload = await new UploadAttachment().PostDataAsync(image);
            Assert.True(upload.isSucess);
            Assert.Equal(bytes, await api.Http.GetByteArrayAsync(upload.data.url));

            Assert.True((await new WorkOrderCreate { title = "无法连接", content = "点火后没有网络", contactType = 1, contact = "13900000000", images = { upload.data.url } }.PostDataAsync()).isSucess);
            var list = await new WorkOrderList().PostDataAsync();
            var item = Assert.Single(list.data.list);
            Assert.Equal(1, list.data.total);

            var detail = await new WorkOrderDetail().PostDataAsync(item.id.ToString());
            Assert.Equal("无法连接", detail.data.Title);
            Assert.Equal(upload.data.url, Assert.Single(detail.data.Images));
            Assert.NotNull(detail.data.Replies);

            await api.LoginNewUserAsync();
            Assert.True((await new WorkOrderDetail().PostDataAsync(item.id.ToString())).isFail);
        }

        [Fact]
        public async Task AnnouncementsAndAds()
        {
            await api.LoginNewUserAsync();
            var msg = await new MsgList().PostDataAsync();
            Assert.False(string.IsNullOrEmpty(msg.data.First().title));
            var ad = await new AdList().PostDataAsync();
            // PageMainNew loads the first ad's image as a bitmap.
            Assert.True((await api.Http.GetAsync(ad.data[0].image)).IsSuccessStatusCode);
            var categories = await new NodeCategoryList().PostDataAsync();
            Assert.Contains(categories.data, t => t.sub_type == 1);
        }

        [Fact]
        public async Task DeletedAccountCanNoLongerBeUsed()
        {
            await api.LoginNewUserAsync();
            Assert.True((await new DelUser().PostDataAsync()).isSucess);
            Assert.True((await new IpList().PostDataAsync()).isFail);
            Config.LoginOut();
            Assert.True((await new IpList().PostDataAsync()).isFail);
        }

        [Fact]
        public void FunctionSettingsAreSaved()
        {
            // PageFunctionSettings.SaveInfo copies these into Config.InfoConfig and saves it.
            Config.InfoConfig.reConnct = true;
            Config.InfoConfig.autoChangeIp = true;
            Config.InfoConfig.autoChangeIpTime = 12;
            Config.SaveConfig();
            Config.InfoConfig = new ConfigInfo();
            Config.LoadConfig();
            Assert.True(Config.InfoConfig.reConnct);
            Assert.True(Config.InfoConfig.autoChangeIp);
            Assert.Equal(12, Config.InfoConfig.autoChangeIpTime);

            // An empty config.yaml, as a cut-short save leaves it, keeps the settings in force.
            File.WriteAllText("config.yaml", "");
            Config.LoadConfig();
            Assert.True(Config.InfoConfig.autoChangeIp);
        }
    }
}
