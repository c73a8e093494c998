using System.Net;
using System.Net.NetworkInformation;

namespace Brarivik.ServiceTool
{
    /// <summary>
    /// The IP configuration of one selected device, as the edit form shows and changes it.
    /// </summary>
    public class IpConfigurationDevice
    {
        public object Identifier { get; set; }
        public PhysicalAddress MacAddress { get; set; }
        public IPAddress IpAddress { get; set; }
        public IPAddress SubNetMask { get; set; }
        public IPAddress Gateway { get; set; }
        public bool IsDcpDevice { get; set; }
        public int? Modus { get; set; }
        public string Name { get; set; }
    }
}
