// Stand-in for the maker's EtherNet/IP library: asks a device over TCP 44818 whether its
// EtherNet/IP configuration can be changed.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Brarivik.Common.Logging;

namespace Brarivik.Protocols.EthernetIp
{
    public class EipCommunication
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(EipCommunication));

        public const int Port = 44818;

        /// <summary>
        /// The question, one line of ASCII text; the device answers Yes or No on one line.
        /// </summary>
        public const string Question = "CONFIGURABLE?\n";
        public const string Yes = "YES\n";
        public const string No = "NO\n";

        /// <summary>
        /// True only when the device at ip answers that its EtherNet/IP configuration can be
        /// changed; false when it refuses the connection or does not answer within a second.
        /// </summary>
        public bool SupportsEthernetIpConfiguration(IPAddress ip)
        {
            try
            {
                using (var client = new TcpClient())
                {
                    if (!client.ConnectAsync(ip, Port).Wait(1000))
                    {
                        return false;
                    }
                    var stream = client.GetStream();
                    stream.ReadTimeout = 1000;
                    var question = Encoding.ASCII.GetBytes(Question);
                    stream.Write(question, 0, question.Length);
                    var answer = new StreamReader(stream, Encoding.ASCII).ReadLine();
                    return answer + "\n" == Yes;
                }
            }
            catch (Exception ex) when (ex is SocketException || ex is IOException || ex is AggregateException)
            {
                Log.Debug($"EtherNet/IP question to {ip} failed: {ex.Message}");
                return false;
            }
        }
    }
}
