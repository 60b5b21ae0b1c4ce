using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace TableWatcherNamespace
{
    /// <summary>
    /// The TabWatcher program: keeps the table's programs running through one CTableWatcher, and
    /// passes it TelremexApp's pings, which arrive as UDP datagrams on 127.0.0.1.
    /// </summary>
    public static class Program
    {
        public const int TELREMEXAPP_PING_PORT = 47001;

        static void Main()
        {
            CTableWatcher tableWatcher = new CTableWatcher();
            UdpClient pingReceiver = new UdpClient(new IPEndPoint(IPAddress.Loopback, TELREMEXAPP_PING_PORT));
            IPEndPoint pingSender = null;
            while (true)
            {
                // each datagram is one ping
                while (pingReceiver.Available > 0)
                {
                    pingReceiver.Receive(ref pingSender);
                    tableWatcher.NewTelremexAppPingReceived();
                }
                tableWatcher.CheckTableProcessesAreRunning();
                Thread.Sleep(1000);
            }
        }
    }
}
