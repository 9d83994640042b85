/*
 * Wraps a single proxy address as an IWebProxy that sends every destination through that address,
 * and stores proxies in a compact binary form. Each proxy is written as four address bytes
 * followed by a UInt16 port, and proxy lists start with an Int32 count, which is the layout
 * ReadProxys expects when reading back.
 */
using System.IO;
using System.Linq;
using System.Net;

namespace System.Net.Proxy
{
    /// <summary>
    /// A container class for http(s) proxies info.
    /// </summary>
    public sealed class Proxy : IWebProxy
    {
        /// <summary>
        /// Constructs a proxy object by the input parameters.
        /// </summary>
        public Proxy(Uri proxyUri)
        {
            m_proxyuri = proxyUri;
        }
        /// <summary>
        /// Constructs a proxy object by the input parameters.
        /// </summary>
        public Proxy(string proxyUrl)
            : this(new Uri(proxyUrl))
        { }
        /// <summary>
        /// Constructs a proxy object by the input parameters.
        /// </summary>
        public Proxy(string host, int port)
        {
            m_proxyuri = new Uri(string.Format("http://{0}:{1}", host, port));
        }

        private Uri m_proxyuri;

        #region IWebProxy

        ICredentials IWebProxy.Credentials { get; set; }

        /// <summary>
        /// The destination is ignored, so every request goes to the same proxy.
        /// </summary>
        Uri IWebProxy.GetProxy(Uri destination)
        {
            return m_proxyuri;
        }

        /// <summary>
        /// Returning false means no host bypasses the proxy.
        /// </summary>
        bool IWebProxy.IsBypassed(Uri host)
        {
            return false;
        }

        #endregion

        /// <summary>
        /// Gives you the original proxy uri.
        /// </summary>
        public Uri Address
        {
            get
            {
                return m_proxyuri;
            }
        }


        /// <summary>
        /// Hashing uses the normalized AbsoluteUri, so proxies with the same normalized URI hash
        /// alike whichever constructor built them.
        /// </summary>
        public override int GetHashCode()
        {
            return m_proxyuri.AbsoluteUri.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // Only Proxy instances can compare equal, and equality then rests on the
            // AbsoluteUri-based hash codes of both sides.
            if (obj == null || obj.GetType() != typeof(Proxy))
                return false;

            return GetHashCode() == obj.GetHashCode();
        }

        public override string ToString()
        {
            return m_proxyuri.AbsoluteUri;
        }
    }

    public static class ProxyIOExtension
    {
        public static Proxy ReadProxy(this Stream stream)
        {
            // Reads the four address bytes in order and then the port, the same order WriteProxy
            // writes them, producing a dotted IPv4 http URI.
            return new Proxy(string.Format("http://{0}.{1}.{2}.{3}:{4}",
                stream.ReadByte(),
                stream.ReadByte(),
                stream.ReadByte(),
                stream.ReadByte(),
                StreamEx.ReadUInt16(stream)));
        }

        public static void WriteProxy(this Stream stream, Proxy proxy)
        {
            // The host must be dotted with at least four numeric parts, of which the first four
            // are written; Convert.ToByte throws for a part that is not a number or exceeds 255,
            // so host names cannot be written.
            var original = proxy.Address.Host.Split('.');
            stream.WriteByte(Convert.ToByte(original[0]));
            stream.WriteByte(Convert.ToByte(original[1]));
            stream.WriteByte(Convert.ToByte(original[2]));
            stream.WriteByte(Convert.ToByte(original[3]));
            StreamEx.WriteUInt16(stream, (ushort)proxy.Address.Port);
        }

        public static void WriteProxys(this Stream stream, ProxyPool pool)
        {
            // ReadProxys reads exactly this many entries, so the count must match the proxies that
            // follow.
            stream.WriteInt32(pool.Count);
            foreach (var i in pool)
            {
                stream.WriteProxy(i._getproxy());
            }
        }

        public static void WriteProxys(this Stream stream, Proxy[] proxys)
        {
            stream.WriteInt32(proxys.Length);
            foreach (var i in proxys)
            {
                stream.WriteProxy(i);
            }
        }

        public static void WriteProxyPool(this Stream stream, ProxyPool pool)
        {
            pool.Save(stream);
        }

        public static ProxyPool ReadProxyPool(this Stream stream)
        {
            return new ProxyPool(stream);
        }

        public static Proxy[] ReadProxys(this Stream stream)
        {
            // The count comes from the stream and sizes the array directly; a count of zero gives
            // an empty array.
            int count = stream.ReadInt32();
            var proxies = new Proxy[count];
            for (int i = 0; i < count; i++)
            {
                proxies[i] = stream.ReadProxy();
            }
            return proxies;
        }
    }
}
