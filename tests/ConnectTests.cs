using lorlatra.tools;
using lorlatra.Tunnel;
using System;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace lorlatra.Tests
{
    [Collection("api")]
    public class ConnectTests
    {
        private readonly ApiFixture api;

        public ConnectTests(ApiFixture api)
        {
            this.api = api;
        }

        /// <summary>
        /// The tunnel config in the form MainNewWindow.generateNewConfig writes it (the window
        /// itself can't be loaded without WPF).
        /// </summary>
        private static string WriteConfig(IpListBack s)
        {
            var file = Path.Combine(Environment.CurrentDirectory, "tmp.conf");
            File.WriteAllText(file, string.Format("[Interface]\r\nPrivateKey = {0}\r\nAddress = {1}/24\r\nDNS = 223.5.5.5, 223.6.6.6\r\n\r\n[Peer]\r\nPublicKey = {2}\r\nEndpoint = {3}:{4}\r\nAllowedIPs = {5}\r\n",
                s.clientPrivatekey, s.lanIp, s.serverPublickey, s.serverName, s.serverPort, s.allowsIps));
            return file;
        }

        [Fact]
        public async Task AnUnpaidLineIsRefused()
        {
            await api.LoginNewUserAsync();
            var line = Config.SelectIpData;
            // MainNewWindow.Connect refuses it locally; the server refuses it too.
            Assert.True(Tools.TimeExpire(line.endTime));
            Assert.Equal("已过期", line.leftTimeStr());
            var before = await new BeforeConnect { linename = line.username }.PostDataAsync();
            Assert.True(before.isSucess);
            Assert.Equal(0, before.data.is_available);
            Assert.False(string.IsNullOrEmpty(before.data.message));
        }

        [Fact]
        public async Task APaidLineConnectsAndDisconnects()
        {
            await api.LoginNewUserAsync();
            api.Pay(Config.SelectIpData.id, 30);
            await Config.LoadIpListAsync();
            var line = Config.SelectIpData;
            Assert.False(Tools.TimeExpire(line.endTime));

            var before = await new BeforeConnect { linename = line.username }.PostDataAsync();
            Assert.Equal(1, before.data.is_available);
            Assert.Equal(1, (await new CheckLine { lineid = line.id }.PostDataAsync()).data);

            // MainNewWindow moves the line to the chosen node first: 全国随机 here.
            var changed = await new ChangeIP { lineid = line.id, provinceid = -1, cityid = -1, nodecode = "", lineSpeed = 1 }.PostDataAsync();
            Assert.Equal(1, changed.data.result);

            var file = WriteConfig(line);
            Service.Add(file, true);
            var peers = Service.GetAdapter(file).GetConfiguration().Peers;
            Assert.Equal(line.serverPublickey, Assert.Single(peers).PublicKey);

            Assert.True((await new ConnectResult { linename = line.username, result = 1, message = "" }.PostDataAsync()).isSucess);
            Assert.Equal(0, (await new CheckLine { lineid = line.id }.PostDataAsync()).data);
            Assert.True((await new HeartBeat { lineid = line.id, seconds = 15 }.PostDataAsync()).isSucess);

            Service.Remove(file, true);
            Assert.ThrowsAny<Exception>(() => Service.GetAdapter(file));
            Assert.True((await new DisconnectResult { linename = line.username }.PostDataAsync()).isSucess);
            Assert.Equal(1, (await new CheckLine { lineid = line.id }.PostDataAsync()).data);
        }

        [Fact]
        public async Task TheNetworkCheckAnswersOkForItsRun()
        {
            // MainNewWindow runs it once the tunnel is up and shows timeUsed as the latency.
            var back = await NetHelper.TestNetWork("run-1");
            Assert.True(back.isOK);
            Assert.Equal("run-1", back.runGuid);
            Assert.EndsWith(" ms", back.timeUsed);
        }

        [Fact]
        public async Task AForcedDisconnectFreesALineOnlineElsewhere()
        {
            await api.LoginNewUserAsync();
            var line = Config.SelectIpData;
            api.Pay(line.id, 1);
            await new ConnectResult { linename = line.username, result = 1, message = "" }.PostDataAsync();
            Assert.Equal(0, (await new CheckLine { lineid = line.id }.PostDataAsync()).data);
            Assert.Equal(1, (await new DisConnectLine { lineid = line.id }.PostDataAsync()).data);
            Assert.Equal(1, (await new CheckLine { lineid = line.id }.PostDataAsync()).data);
        }
    }
}
