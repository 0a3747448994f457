// Stand-in for the tunnel service: the real one installs a Windows service and drives a kernel
// driver through native DLLs (a device, not rebuilt here). This one reads and checks the config
// that MainNewWindow generates and keeps the tunnel's up/down state in this process, so the
// connect, statistics and disconnect code runs. No traffic flows through it.
using lorlatra.Tunnel.Driver;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace lorlatra.Tunnel
{
    public static class Service
    {
        private static readonly Dictionary<string, Adapter> tunnels = new Dictionary<string, Adapter>();

        /// <summary>
        /// Brings the tunnel of configFile up; throws with a plain message when the file is not a
        /// usable tunnel config.
        /// </summary>
        public static void Add(string configFile, bool ephemeral)
        {
            var adapter = new Adapter(Parse(File.ReadAllLines(configFile)));
            lock (tunnels)
            {
                tunnels[Key(configFile)] = adapter;
            }
        }

        /// <summary>
        /// Takes the tunnel down; nothing happens when it is not up.
        /// </summary>
        public static void Remove(string configFile, bool waitForStop)
        {
            lock (tunnels)
            {
                tunnels.Remove(Key(configFile));
                Monitor.PulseAll(tunnels);
            }
        }

        /// <summary>
        /// Service mode: brings the tunnel up and returns when it is removed.
        /// </summary>
        public static void Run(string configFile)
        {
            Add(configFile, false);
            lock (tunnels)
            {
                while (tunnels.ContainsKey(Key(configFile)))
                {
                    Monitor.Wait(tunnels);
                }
            }
        }

        /// <summary>
        /// The adapter of a tunnel that is up; throws otherwise.
        /// </summary>
        public static Adapter GetAdapter(string configFile)
        {
            lock (tunnels)
            {
                if (tunnels.TryGetValue(Key(configFile), out Adapter adapter))
                {
                    return adapter;
                }
            }
            throw new InvalidOperationException("隧道未启动");
        }

        private static string Key(string configFile)
        {
            return Path.GetFullPath(configFile);
        }

        /// <summary>
        /// Reads the [Interface] and [Peer] sections: a 32-byte Base64 PrivateKey and an Address,
        /// and for each peer a 32-byte Base64 PublicKey, an Endpoint host:port and AllowedIPs.
        /// </summary>
        private static List<Peer> Parse(string[] lines)
        {
            var sections = new List<KeyValuePair<string, Dictionary<string, string>>>();
            foreach (var raw in lines)
            {
                var line = raw.Split('#')[0].Trim();
                if (line.Length == 0)
                {
                    continue;
                }
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    sections.Add(new KeyValuePair<string, Dictionary<string, string>>(line.Trim('[', ']').ToLowerInvariant(), new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)));
                    continue;
                }
                int eq = line.IndexOf('=');
                if (eq <= 0 || sections.Count == 0)
                {
                    throw new FormatException("隧道配置格式错误：" + line);
                }
                sections.Last().Value[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }

            var iface = sections.Where(t => t.Key == "interface").Select(t => t.Value).ToList();
            if (iface.Count != 1)
            {
                throw new FormatException("隧道配置缺少 [Interface]");
            }
            CheckKey(iface[0], "PrivateKey");
            Require(iface[0], "Address");

            var peers = new List<Peer>();
            foreach (var section in sections.Where(t => t.Key == "peer").Select(t => t.Value))
            {
                var endpoint = Require(section, "Endpoint");
                int colon = endpoint.LastIndexOf(':');
                if (colon <= 0 || !ushort.TryParse(endpoint.Substring(colon + 1), out ushort port) || port == 0)
                {
                    throw new FormatException("隧道配置 Endpoint 无效：" + endpoint);
                }
                Require(section, "AllowedIPs");
                peers.Add(new Peer { PublicKey = CheckKey(section, "PublicKey"), Endpoint = endpoint });
            }
            if (peers.Count == 0)
            {
                throw new FormatException("隧道配置缺少 [Peer]");
            }
            return peers;
        }

        private static string Require(Dictionary<string, string> section, string name)
        {
            if (!section.TryGetValue(name, out string value) || value.Length == 0)
            {
                throw new FormatException("隧道配置缺少 " + name);
            }
            return value;
        }

        private static string CheckKey(Dictionary<string, string> section, string name)
        {
            var value = Require(section, name);
            try
            {
                if (Convert.FromBase64String(value).Length == 32)
                {
                    return value;
                }
            }
            catch (FormatException)
            {
            }
            throw new FormatException("隧道配置 " + name + " 无效");
        }
    }
}
