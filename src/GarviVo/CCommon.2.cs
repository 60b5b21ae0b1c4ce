using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Net;

namespace GarviVo
{
    /// <summary>
    /// A small deterministic sequence: each step multiplies by 7 modulo 101, or modulo 103. The
    /// same seed always gives the same sequence.
    /// </summary>
    public class CRanNumGen
    {
        protected int m_seed = -99;
        protected int m_modulus = 101;
        protected int m_internal = 1;

        //-------------
        public CRanNumGen() { }

        //-------------
        public CRanNumGen(int val)
        {
            // Negating int.MinValue overflows and stays negative, so the seed can still be
            // negative after this step.
            if (val < 0)
                val = -val;
            else
                Globals.m_junk = 1;

            m_seed = val;

            if (DoesNumContainChars(m_seed))
                m_modulus = 103;

            // For example, seed 5 gives m_internal = 6 % 101 = 6, so the first GetNext returns 42
            // % max. The state starts between 1 and m_modulus - 1, never at 0, where it would stay.
            m_internal += m_seed % (m_modulus - 1);
            m_internal %= m_modulus;

            if (m_internal < 0)
                Globals.m_junk = 1;
        }

        //-------------
        public int GetNext(int max)
        {

            // A max of zero or less returns -99, which avoids modulo by zero.
            if (max <= 0)
                return -99;

            m_internal *= 7;
            m_internal %= m_modulus;

            if (m_internal < 0)
                m_internal = 0;

            int retNum = m_internal % max;
            return retNum;
        }

        //-------------
        private Boolean DoesNumContainChars(int val)
        {
            String temp = val.ToString();

            Boolean foundChar = false;
            for (int ii = 0; ii < temp.Length; ii++)
            {
                int charIntVal = System.Convert.ToInt32(temp[ii]);  //could use Char.IsSymbol(temp[ii]) but that considers a broader range eg french chars.. taking '1' or '2' as param. These range 48 -57 inclusive
                if (charIntVal == '1' || charIntVal == '2')
                    foundChar = true;
            }

            return foundChar;
        }
    };

    //--------------------------------------
    public class INTLIST
    {
        protected List<int> m_intList;
        protected int m_listSize = -99;

        //-----------
        public INTLIST()
        {
            m_intList = new List<int>();
            m_listSize = 0;
        }

        //-----------
        public void Clear()
        {
            m_listSize = 0;
        }

        //-----------
        public void Add(int val)
        {
            if (m_listSize > m_intList.Count)		//this shouldnt happen. implies size is where no element is allocated. (0 size, but nothing allocated at 0 index)
            {
                Globals.m_junk = 1;

            }
            else if (m_listSize == m_intList.Count)	//this is ok. Need to add a new element to the list
            {
                m_intList.Add(val);
                m_listSize++;

            }
            else //(listSize < m_intList.Count) - we can just replace an existing element. 
            {
                m_intList[m_listSize] = val;
                m_listSize++;
            }

        }//end of Add

        //-----------
        public int GetNth(int index)
        {
            // Indexes the underlying storage, not the logical size. After Clear, old values can
            // still be read.
            return m_intList[index];
        }

    };

    //--------------------------------------
    public class IPADDRESS
    {
        /// <summary>
        /// -99 in a part means it was never set.
        /// </summary>
        public int a = -99;
        public int b = -99;
        public int c = -99;
        public int d = -99;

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
            // This relies on the address text being dotted IPv4. IPv6 text does not split into 4
            // parts, so every part stays -99.
            IPADDRESS parsed = new IPADDRESS(ip.ToString());
            a = parsed.a;
            b = parsed.b;
            c = parsed.c;
            d = parsed.d;
        }

        //-----------
        public IPADDRESS(IPADDRESS src)
        {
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
            return string.Format("IP:{0:0}.{1:0}.{2:0}.{3:0}", a, b, c, d);
        }

        //-----------
        public void SetFromString(string str)
        {
            try
            {
                string[] parts = str.Split(new Char[] { '.', ' ', ',', '-' });
                // Input that does not split into exactly 4 parts leaves every part as it was.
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
            string ipStr = string.Format("{0}.{1}.{2}.{3}", a, b, c, d);
            // IPAddress.Parse throws for parts that are unset (-99) or out of range.
            IPAddress ipAddress = new IPAddress(IPAddress.Parse(ipStr).GetAddressBytes());
            return ipAddress;
        }
    };

    //--------------------------------------
    public class IPENDPOINT
    {
        public IPADDRESS m_IPaddress;
        public int m_port = -99;

        //-----------
        public IPENDPOINT(IPENDPOINT src)
        {
            CopyFromSrc(src);
        }

        //-----------
        public void CopyFromSrc(IPENDPOINT src)
        {
            // The address is deep-copied into this object's own IPADDRESS, so the source and the
            // copy do not share an instance.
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
            // This cast throws InvalidCastException for anything that is not an IPEndPoint.
            IPEndPoint ipEndPoint = (IPEndPoint)endPoint;
            IPADDRESS ipAddr = new IPADDRESS(ipEndPoint.Address.ToString());
            int port = ipEndPoint.Port;

            m_IPaddress = ipAddr;
            m_port = port;
        }

        //-----------
        public IPENDPOINT(IPADDRESS ipAddr, int port)
        {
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
            return !IsThisALocalEP();
        }

        //-----------
        public static Boolean DoIPaddressesMatch(IPENDPOINT ep1, IPENDPOINT ep2)
        {
            return ep1.m_IPaddress.IsMatch(ref ep2.m_IPaddress);
        }
    };
}//end of namespace
