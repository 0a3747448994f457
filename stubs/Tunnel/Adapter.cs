// Stand-in for the tunnel driver's adapter: the real one reads live peer statistics from a
// kernel driver (a device, not rebuilt here). This one reports the peers of the config that
// Service.Add accepted; no traffic flows, so their byte counts stay 0.
using System.Collections.Generic;

namespace lorlatra.Tunnel.Driver
{
    public class Adapter
    {
        private readonly List<Peer> peers;

        internal Adapter(List<Peer> peers)
        {
            this.peers = peers;
        }

        public Configuration GetConfiguration()
        {
            return new Configuration { Peers = peers.ToArray() };
        }
    }

    public class Configuration
    {
        public Peer[] Peers { get; set; }
    }

    public class Peer
    {
        public string PublicKey { get; set; }
        public string Endpoint { get; set; }
        public ulong RxBytes { get; set; }
        public ulong TxBytes { get; set; }
    }
}
