using System.Net.Download;
using System.Text.Analyzing;
using System.Threading.Model;

namespace System.Net.Proxy
{
	/// <summary>
	/// Carries one proxy test result: the proxy, the tested address, a status or exception message,
	/// and the average speed.
	/// </summary>
	public class ProxyHunterEventArgs : EventArgs
	{
		private Proxy m_proxy;
		private string m_requesturl;
		private string m_statustext;
		private double m_speed;

		/// <summary>
		/// The testurl argument is exposed as TestUrl.
		/// </summary>
		public ProxyHunterEventArgs(Proxy proxy, string testurl, string status, double speed)
		{
			this.m_proxy = proxy;
			this.m_requesturl = testurl;
			this.m_statustext = status;
			this.m_speed = speed;
		}

		public string TestUrl { get { return this.m_requesturl; } }

		public string Message { get { return this.m_statustext; } }

		public Proxy Proxy { get { return this.m_proxy; } }

		public double Speed { get { return this.m_speed; } }
	}

	/// <summary>
	/// Raised when a hunted proxy has passed its first test.
	/// </summary>
	public delegate void ProxyHuntedEventHandler(object sender, ProxyHunterEventArgs e);

	/// <summary>
	/// Raised for every proxy test result.
	/// </summary>
	public delegate void ProxyTestedEventHandler(object sender, ProxyHunterEventArgs e);
}
