// Stand-in for the maker's EtherNet/IP library: asks a device over TCP 44818 whether its
// EtherNet/IP configuration can be changed.
using System;
using System.Net;

namespace Brarivik.Protocols.EthernetIp
{
    public class EipCommunication
    {
        public const int Port = 44818;

        public bool SupportsEthernetIpConfiguration(IPAddress ip)
        {
            throw new NotImplementedException();
        }
    }
}
