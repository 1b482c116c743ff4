/*
 * Turns a server address into IPv6 form when the device's resolved address is IPv6 and the
 * server's is IPv4, and returns the input unchanged in any other case or on failure.
 */
using System;

namespace KBEngine
{

    /*
		工具类
	*/
    public class Util
    {
        public static string ParseIP(string ip)
        {
            /*
            在ipv6-Only 环境下使用NAT64前缀进行 ipv4 和 ipv6 的转换*/
            string Ip = ip;
            Dbg.INFO_MSG($"ParseIP:{Ip}");
            try
            {
                System.Net.IPAddress ip6 = null;
                string serverIp = Ip;
                string localIp = System.Net.Dns.GetHostName();
                // Takes the first DNS answer for a fixed public host name; its family decides
                // whether conversion happens, and its first 12 bytes become the prefix.
                System.Net.IPAddress localIp2 = System.Net.Dns.GetHostEntry("baidu.com").AddressList[0];
                bool localIpv6 = localIp2.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6;
                System.Net.IPAddress serverIp2;
                if (!System.Net.IPAddress.TryParse(serverIp, out serverIp2))
                {
                    serverIp2 = System.Net.Dns.GetHostEntry(Ip).AddressList[0];
                }
                // True only when the server address is IPv4.
                bool serverIpv6 = serverIp2.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork;

                Dbg.INFO_MSG($"hostName:{localIp},localIp:{localIp2}");
 

                if (localIpv6 & serverIpv6)
                {
                    var bytes = localIp2.GetAddressBytes();
                    var bytes2 = serverIp2.GetAddressBytes();
                    string a = "", b = "";
                    for (int i = 0; i < bytes.Length; i++)
                    {
                        a += bytes[i].ToString("X2") + " ";
                    }
                    for (int i = 0; i < bytes2.Length; i++)
                    {
                        b += bytes2[i].ToString("X2") + " ";
                    }
                    Dbg.INFO_MSG($"bytes:{a}");
                    Dbg.INFO_MSG($"bytes2:{b}");
                    Array.Copy(bytes2, 0, bytes, 12, 4);
                    ip6 = new System.Net.IPAddress(bytes);
                    ip = ip6.ToString();
                    Dbg.INFO_MSG($"parse server ipv4 to ipv6, localIp:{localIp2},serverIp:{ip6},ip2:{ip}");
                }
            }
            catch (System.Exception e)
            {
                // Any DNS or indexing failure leaves ip as passed in.
                Dbg.INFO_MSG(e.Message);
            }
            return ip;
        }
    }
}
