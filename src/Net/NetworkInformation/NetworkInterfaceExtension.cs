/*
 * Totals the traffic counters of this machine's network adapters. Each property queries the
 * adapters again on every read, so each read returns the current totals and nothing is cached.
 */
using System.Net.Sockets;

namespace System.Net.NetworkInformation
{
    /// <summary>
    /// 关于本机网卡的信息代码
    /// </summary>
    public static class NetworkInterfaceExtension
    {
        /// <summary>
        /// 获取网络所有接受字节数量，不包括IPLoopback
        /// </summary>
        public static long TotalBytesReceived
        {
            get
            {
                var nis = NetworkInterface.GetAllNetworkInterfaces();
                long total = 0;
                // Only adapters that are up and not loopback are counted, and the IPv4 statistics
                // are used, so an adapter that is down adds nothing to the sum.
                foreach (var ni in nis)
                    if (ni.OperationalStatus == OperationalStatus.Up
                        && ni.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                        total += ni.GetIPv4Statistics().BytesReceived;
                return total;
            }
        }
        /// <summary>
        /// 获取网络所有已发送的字节数量，不包括IPLoopback
        /// </summary>
        public static long TotalBytesSent
        {
            get
            {
                var nis = NetworkInterface.GetAllNetworkInterfaces();
                long total = 0;
                // Uses the same filter as TotalBytesReceived but sums BytesSent.
                foreach (var ni in nis)
                    if (ni.OperationalStatus == OperationalStatus.Up
                        && ni.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                        total += ni.GetIPv4Statistics().BytesSent;
                return total;
            }
        }
    }
}
