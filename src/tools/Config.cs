/*
 * Holds process-wide static state: the fetched line list, the selected line, login data and the
 * YAML-backed ConfigInfo. Setting SelectIpData writes the line's username into
 * InfoConfig.selectLintName, rewrites config.yaml and raises SelectIpDataChanged, but the event
 * fires only while LoginData is set. Reading SelectIpData resolves the saved name against
 * IpListData, so LoadConfig and LoadIpListAsync must have run first for a saved selection to be
 * found. LoadProvinceNodeListAsync caches the nodes of one line id in provinceNode, and
 * FindCityNode matches a saved node against such a list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace lorlatra.tools
{
    public class Config
    {
        public static List<IpListBack> IpListData = new List<IpListBack>();
        public static LoginDataBack LoginData;
        public static ExeConfigBack ExeConfig;
        public static int ServerListType = 1;
		// 线路配置
		public static ConfigInfo
			InfoConfig = new ConfigInfo();

        public class IpDataChangedEventArgs : EventArgs
        {
            public IpListBack OldValue { get; }
            public IpListBack NewValue { get; }

            public IpDataChangedEventArgs(IpListBack oldValue, IpListBack newValue)
            {
                OldValue = oldValue;
                NewValue = newValue;
            }
        }

        public static event EventHandler<IpDataChangedEventArgs> SelectIpDataChanged;

        public static void SelectIpDataByName(string lineName)
        {
            // With no matching username this assigns null, which still clears the saved name,
            // saves and raises the event.
            SelectIpData = IpListData.FirstOrDefault(x => x.username == lineName);
        }

        private static IpListBack selectIpData;
        public static IpListBack SelectIpData
        {
            get
            {
                // A failed lookup leaves the field null, so a read before IpListData is filled
                // returns null and the search is retried on the next read.
                if (selectIpData != null)
                {
                    return selectIpData;
                }
                if (String.IsNullOrEmpty(InfoConfig.selectLintName))
                {
                    return null;
                }

                selectIpData = IpListData.FirstOrDefault(x => x.username == InfoConfig.selectLintName);
                return selectIpData;
            }
            set
            {
                var oldValue = selectIpData;
                selectIpData = value;
                // Clearing the selection stores an empty name, so later reads return null without
                // searching the list.
                InfoConfig.selectLintName = selectIpData?.username ?? "";
                SaveConfig();
                // 手动触发事件
                OnSelectIpDataChanged(oldValue, selectIpData);
            }
        }

        private static void OnSelectIpDataChanged(IpListBack oldValue, IpListBack newValue)
        {
            if (LoginData != null) // 确保在登录状态下才触发事件
            {
                // The sender is null because the event is static.
                SelectIpDataChanged?.Invoke(null, new IpDataChangedEventArgs(oldValue, newValue));
            }
        }

        // 从项目根目录加载yaml配置文件
        private static string _configPath = Directory.GetCurrentDirectory() + "\\config.yaml";
        /// <summary>
        /// A missing or empty file leaves the current InfoConfig untouched.
        /// </summary>
        public static void LoadConfig()
        {
            if (!File.Exists(_configPath)) return;

            using var sr = File.OpenText(_configPath);
            var deserializer = new YamlDotNet.Serialization.Deserializer();
            InfoConfig = deserializer.Deserialize<ConfigInfo>(sr) ?? InfoConfig;
            sr.Close();
        }

        // 加载IpList文件
        public static async Task<DataBase<List<IpListBack>>> LoadIpListAsync()
        {
            var result = new IpList();

            var data = await result.PostDataAsync();
            // On failure the current list and selection are kept.
            if (data.isFail)
            {
                return data;
            }
            // 是否为空
            if (data.data == null || data.data.Count == 0)
            {
                // The cached selection is not reset here, so it can still hold a line from the
                // previous list.
                IpListData.Clear();
                return data;
            }


            IpListData = data.data;
            // 如果只有一条，就默认选中第0个
            if (data.data.Count == 1)
            {
                // With several lines nothing is chosen here and the getter picks the saved line by
                // name on first read.
                SelectIpData = data.data[0];
            }
            return data;
        }

        public static void LoginOut()
        {
            // LoginData is cleared first, so the setter below sees no login and raises no change
            // event on logout.
            LoginData = null;
            SelectIpData = null;
        }

        // 保存yaml配置文件到项目根目录
        public static void SaveConfig()
        {
            // CreateText truncates any existing file, so the whole config is rewritten each time.
            var sw = File.CreateText(_configPath);
            var serializer = new YamlDotNet.Serialization.Serializer();
            serializer.Serialize(sw, InfoConfig);
            sw.Close();
        }


        public static List<ProvinceNodeListBack> provinceNode;
        // 加载线路节点
        public static async Task LoadProvinceNodeListAsync(int lineid)
        {
            var param = new ProvinceNodeList();
            param.LineId = lineid;
            var result = await param.PostDataAsync();
            if (result.isFail)
            {
                // A failed request keeps the previous provinceNode, which may belong to another
                // line id.
                return;
            }
            provinceNode = result.data;
        }


        public static ProvinceNodeListBack FindCityNode(SaveLineNode node,List<ProvinceNodeListBack> pnodes)
        {
            // Compares city id and node code only; the saved Pid is ignored and null is returned
            // when nothing matches.
            return pnodes.FirstOrDefault(t => t.cityid == node.Cid && t.nodecode == node.NN);

        }

    }
}
