/*
 * Two classes hold an IPv4 address as four ints, and an address plus a port, and convert them to
 * and from text and the System.Net types. IPADDRESS parses dotted text through
 * CCommon.GetIntFromString and goes through IPAddress.Parse when a System.Net address is needed.
 * IPENDPOINT pairs an IPADDRESS with a port and adds matching and private-range checks. Fields
 * hold Globals.iNOTSET until they are set.
 */
using System;
using System.Net;

namespace GarviVo
{
    //--------------------------------------
    public class IPADDRESS
    {
        /// <summary>
        /// SetFromString leaves all four fields at this marker if the text does not split into
        /// exactly four parts.
        /// </summary>
        public int a = Globals.iNOTSET;
        public int b = Globals.iNOTSET;
        public int c = Globals.iNOTSET;
        public int d = Globals.iNOTSET;

        //-----------
        public IPADDRESS()
        {
        }

        //-----------
        public IPADDRESS(int A, int B, int C, int D)
        {
            a = A;
            b = B;
            c = C;
            d = D;
        }

        //-----------
        public IPADDRESS(string IPstring)
        {
            SetFromString(IPstring);
        }

        //-----------
        public IPADDRESS(IPAddress ip)
        {
            // The conversion goes through text, so an IPv6 address such as "::1", which does not
            // split into four parts, leaves every field not set.
            IPADDRESS parsed = new IPADDRESS(ip.ToString());
            a = parsed.a;
            b = parsed.b;
            c = parsed.c;
            d = parsed.d;
        }

        //-----------
        public IPADDRESS(IPADDRESS src)
        {
            // A null source leaves all fields at their not-set defaults.
            if (src != null)
                CopyIPaddress(src);
        }

        //-----------
        public void CopyIPaddress(IPADDRESS src)
        {
            a = src.a;
            b = src.b;
            c = src.c;
            d = src.d;
        }

        //-----------
        public Boolean IsMatch(ref IPADDRESS two)
        {
            return a == two.a && b == two.b && c == two.c && d == two.d;
        }

        //-----------
        public string GetAsString()
        {
            // The result carries the "IP:" prefix, so it is display text that SetFromString cannot
            // parse back.
            return string.Format("IP:{0:0}.{1:0}.{2:0}.{3:0}", a, b, c, d);
        }

        //-----------
        public void SetFromString(string str)
        {
            try
            {
                string[] parts = str.Split(new Char[] { '.', ' ', ',', '-' });
                if (parts.Length != 4)
                    return;

                CCommon.GetIntFromString(parts[0], ref a);
                CCommon.GetIntFromString(parts[1], ref b);
                CCommon.GetIntFromString(parts[2], ref c);
                CCommon.GetIntFromString(parts[3], ref d);
            }
            catch (Exception)
            {
            }
        }

        //-----------
        public IPAddress GetAsIPAddress()
        {
            // IPAddress.Parse throws when the four numbers do not form a valid address, for
            // example when one is above 255 or negative.
            string ipStr = string.Format("{0}.{1}.{2}.{3}", a, b, c, d);
            IPAddress ipAddress = new IPAddress(IPAddress.Parse(ipStr).GetAddressBytes());
            return ipAddress;
        }
    };

    //--------------------------------------
    public class IPENDPOINT
    {
        public IPADDRESS m_IPaddress;
        public int m_port = Globals.iNOTSET;

        //-----------
        public IPENDPOINT(IPENDPOINT src)
        {
            CopyFromSrc(src);
        }

        //-----------
        public void CopyFromSrc(IPENDPOINT src)
        {
            // A null source address gives a null copy. Otherwise the octets are copied into this
            // endpoint's own IPADDRESS, so later changes to the source do not reach it.
            if (src.m_IPaddress == null)
            {
                m_IPaddress = null;
            }
            else
            {
                if (m_IPaddress == null)
                    m_IPaddress = new IPADDRESS();

                m_IPaddress.CopyIPaddress(src.m_IPaddress);
            }
            m_port = src.m_port;
        }

        //-----------
        public IPENDPOINT(EndPoint endPoint)
        {
            // The cast throws InvalidCastException for any EndPoint that is not an IPEndPoint.
            IPEndPoint ipEndPoint = (IPEndPoint)endPoint;
            IPADDRESS ipAddr = new IPADDRESS(ipEndPoint.Address.ToString());
            int port = ipEndPoint.Port;

            m_IPaddress = ipAddr;
            m_port = port;
        }

        //-----------
        public IPENDPOINT(IPADDRESS ipAddr, int port)
        {
            // Keeps the given reference rather than copying it, so later changes to ipAddr show
            // through this endpoint.
            m_IPaddress = ipAddr;
            m_port = port;
        }

        //-----------
        public IPEndPoint GetAsIPEndPoint()
        {
            IPEndPoint endPoint = new IPEndPoint(m_IPaddress.GetAsIPAddress(), m_port);
            return endPoint;
        }

        //-----------
        public Boolean IsMatch(IPENDPOINT ep2)
        {
            if (!m_IPaddress.IsMatch(ref ep2.m_IPaddress))
                return false;

            if (m_port != ep2.m_port)
                return false;

            return true;
        }

        //-----------
        public string GetAsString()
        {
            string ipStr = m_IPaddress.GetAsString();
            string portStr = string.Format("{0}", m_port);
            return ipStr + ": " + portStr;
        }

        //-----------
        public Boolean IsThisALocalEP()
        {
            // 192.168.x.x, 10.x.x.x, 172.16.x.x to 172.31.x.x and loopback count as local.
            if (m_IPaddress.a == 192 && m_IPaddress.b == 168)
                return true;

            if (m_IPaddress.a == 10)
                return true;

            if (m_IPaddress.a == 172 && m_IPaddress.b >= 16 && m_IPaddress.b <= 31)
                return true;

            if (m_IPaddress.a == 127)
                return true;

            return false;
        }

        //-----------
        public Boolean IsThisAPublicEP()
        {
            // Any address outside the ranges in IsThisALocalEP counts as public.
            return !IsThisALocalEP();
        }

        //-----------
        public static Boolean DoIPaddressesMatch(IPENDPOINT ep1, IPENDPOINT ep2)
        {
            // Only the addresses are compared; the ports may differ.
            return ep1.m_IPaddress.IsMatch(ref ep2.m_IPaddress);
        }
    };
}
