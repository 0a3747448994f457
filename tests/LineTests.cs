using lorlatra.tools;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace lorlatra.Tests
{
    [Collection("api")]
    public class LineTests
    {
        private readonly ApiFixture api;

        public LineTests(ApiFixture api)
        {
            this.api = api;
        }

        [Fact]
        public async Task LineListSelectsTheOnlyLineAndSubAccountsAddMore()
        {
            await api.LoginNewUserAsync();
            // One line: LoadIpListAsync selects it and LoginWindow opens MainNewWindow.
            Assert.Single(Config.IpListData);
            Assert.Same(Config.IpListData[0], Config.SelectIpData);
            Assert.Equal(Config.SelectIpData.username, Config.InfoConfig.selectLintName);

            Assert.True((await new CreateAccount { username = "" }.PostDataAsync()).isFail);
            Assert.True((await new CreateAccount { username = "sub" + ApiFixture.NewMobile() }.PostDataAsync()).isSucess);
            var first = Config.SelectIpData.username;
            await Config.LoadIpListAsync();
            Assert.Equal(2, Config.IpListData.Count);
            // PageCreateAccount reselects by name after the reload.
            Config.SelectIpDataByName(first);
            Assert.Same(Config.IpListData.Single(t => t.username == first), Config.SelectIpData);

            // LinesWindow / PageSelectAccount: the server must accept the line first.
            var other = Config.IpListData.Single(t => t.username != first);
            Assert.True((await new SelectAccount { lineid = other.id }.PostDataAsync()).isSucess);
            Config.SelectIpDataByName(other.username);
            Assert.Equal(other.username, Config.InfoConfig.selectLintName);
            Assert.True((await new SelectAccount { lineid = -1 }.PostDataAsync()).isFail);
        }

        [Fact]
        public async Task NodeListAndFavourites()
        {
            await api.LoginNewUserAsync();
            await Config.LoadProvinceNodeListAsync(Config.SelectIpData.id);
            Assert.NotEmpty(Config.provinceNode);
            Assert.Contains(Config.provinceNode, t => t.lineType == 1);
            Assert.Contains(Config.provinceNode, t => t.lineType == 2);
            Assert.All(Config.provinceNode, t => Assert.False(string.IsNullOrEmpty(t.nodename)));

            var node = Config.provinceNode[0];
            Assert.Same(node, Config.FindCityNode(new SaveLineNode { Pid = node.provinceid, Cid = node.cityid, NN = node.nodecode }, Config.provinceNode));

            // An empty favorite.yaml reads as no favourites.
            File.WriteAllText("favorite.yaml", "");
            Assert.Empty(FavoriteNodeList.NodeList());
            FavoriteNodeList.Add(node.cityid, node.provinceid, node.nodecode, node.lineType);
            Assert.True(FavoriteNodeList.IsIn(node.cityid, node.provinceid, node.nodecode, node.lineType));
            Assert.False(FavoriteNodeList.IsIn(node.cityid, node.provinceid, node.nodecode, 3 - node.lineType));
            FavoriteNodeList.Remove(node.cityid, node.provinceid, node.nodecode, node.lineType);
            Assert.False(FavoriteNodeList.IsIn(node.cityid, node.provinceid, node.nodecode, node.lineType));
        }

        [Fact]
        public void DoubleClickOnANodeRowRaisesDoubleClick()
        {
            var node = new ProvinceNodeListBack { cityname = "杭州" };
            ProvinceNodeListBack clicked = null;
            node.DoubleClick += t => clicked = t;
            node.DoubleClickCommand.Execute(null);
            Assert.Same(node, clicked);
        }

        [Fact]
        public async Task ChangeIpAndSpeedSwitchNeedAPaidLine()
        {
            await api.LoginNewUserAsync();
            var line = Config.SelectIpData;
            await Config.LoadProvinceNodeListAsync(line.id);
            var node = Config.provinceNode.First(t => t.lineType == 1);
            var change = new ChangeIP { lineid = line.id, provinceid = node.provinceid, cityid = node.cityid, nodecode = node.nodecode, lineSpeed = 1 };

            Assert.NotEqual(1, (await change.PostDataAsync()).data.result);
            Assert.True((await new TestUpgrade { lineid = line.id, type = 2 }.PostDataAsync()).isFail);

            api.Pay(line.id, 30);
            var changed = await change.PostDataAsync();
            Assert.Equal(1, changed.data.result);
            Assert.Equal(node.cityid.ToString(), changed.data.cityid);
            Assert.False(string.IsNullOrEmpty(changed.data.ip));

            var upgraded = await new TestUpgrade { lineid = line.id, type = 2 }.PostDataAsync();
            Assert.True(upgraded.isSucess);
            // PageMainNew replaces the list and reselects the line by name.
            Config.IpListData = upgraded.data;
            Config.SelectIpDataByName(line.username);
            Assert.Equal(2, Config.SelectIpData.lineSpeed);
        }
    }
}
