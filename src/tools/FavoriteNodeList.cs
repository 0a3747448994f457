/*
 * Keeps favourite nodes in favorite.yaml, loaded on first use and fully rewritten after each
 * change. Every public method goes through NodeList, so the file is read before any add, remove or
 * lookup. An entry matches only when city, province, name and lineType are all equal.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace lorlatra.tools
{
    public class FavoriteNodeList
    {
        // 从项目根目录加载yaml配置文件
        private static string _configPath = Directory.GetCurrentDirectory() + "\\favorite.yaml";
        /// <summary>
        /// Null until first loaded; after that it always holds a list, even when the file is
        /// missing or empty.
        /// </summary>
        private static List<FavoriteNode> nodes;

        public static List<FavoriteNode> NodeList()
        {
            if (nodes == null)
            {
                load();
            }

            return nodes;
        }

        public static void Add(int city,int province, string name,int lineType)
        {
            // No IsIn check is made, so the same node can be added twice, and Remove then deletes
            // only the first copy.
            NodeList().Add(new FavoriteNode () {
                city = city,
                province = province, name = name,
                lineType = lineType
            });
            save();
        }
        public static void Remove(int city, int province, string name, int lineType)
        {
            var item = NodeList().FirstOrDefault(t => t.city == city && t.province == province && t.name == name && t.lineType == lineType);
            if (item != null)
            {
                NodeList().Remove(item);
                save();
            }
        }


        public static bool IsIn(int city, int province, string name, int lineType)
        {
            var item = NodeList().FirstOrDefault(t => t.city == city && t.province == province && t.name == name && t.lineType == lineType);
            return item != null;
        }


        private static void save()
        {
            // The file is overwritten with the complete current list.
            var sw = File.CreateText(_configPath);
            var serializer = new YamlDotNet.Serialization.Serializer();
            serializer.Serialize(sw, nodes);
            sw.Close();
        }

        private static void load()
        {
            if (!File.Exists(_configPath))
            {
                // The file itself is not created until the first save.
                nodes = new List<FavoriteNode>();
                return;
            };

            using var sr = File.OpenText(_configPath);
            var deserializer = new YamlDotNet.Serialization.Deserializer();
            // An empty file deserializes to null, which means no favourites.
            nodes = deserializer.Deserialize<List<FavoriteNode>>(sr) ?? new List<FavoriteNode>();
            sr.Close();
        }

    }

    public class FavoriteNode
    {
        public int province { set; get; }
        public int city { set; get; }
        public string name { set; get; }

        public int lineType {  set; get; }
    }
}
