#region Namespace
using System;
using System.ComponentModel;
#endregion

namespace System.Net.BITS
{
	/// <summary>
	/// The proxy settings of a job. The text form is "Usage:ProxyList;ProxyBypassList", which
	/// <see cref="JobProxySettingsTypeConverter"/> reads back; a null list equals an empty one.
	/// </summary>
	[TypeConverter(typeof(JobProxySettingsTypeConverter))]
	[Description("http://msdn.microsoft.com/library/default.asp?url=/library/en-us/bits/bits/ibackgroundcopyjob_setproxysettings.asp")]
	public class JobProxySettings
	{
		#region Fields
		private ProxyUsage m_ProxyUsage;
		private string m_ProxyList;
		private string m_ProxyBypassList;
		#endregion

		#region Constructors
		/// <summary>
		/// The BITS default: the proxy configured for the user (Preconfig), no lists.
		/// </summary>
		public JobProxySettings()
		{
		}

		/// <summary>
		/// Lists are used with <see cref="BITS.ProxyUsage.Override"/> only: proxies and the hosts
		/// that bypass them, each separated by spaces.
		/// </summary>
		public JobProxySettings(ProxyUsage usage, string proxyList, string proxyBypassList)
		{
			m_ProxyUsage = usage;
			m_ProxyList = proxyList;
			m_ProxyBypassList = proxyBypassList;
		}
		#endregion

		#region Properties
		/// <ignore/>
		public ProxyUsage ProxyUsage
		{
			get { return m_ProxyUsage; }
			set { m_ProxyUsage = value; }
		}

		/// <ignore/>
		public string ProxyList
		{
			get { return m_ProxyList; }
			set { m_ProxyList = value; }
		}

		/// <ignore/>
		public string ProxyBypassList
		{
			get { return m_ProxyBypassList; }
			set { m_ProxyBypassList = value; }
		}
		#endregion

		#region Methods
		/// <ignore/>
		public override string ToString()
		{
			return string.Format("{0}:{1};{2}", m_ProxyUsage, m_ProxyList, m_ProxyBypassList);
		}

		/// <ignore/>
		public override bool Equals(object obj)
		{
			JobProxySettings other = obj as JobProxySettings;
			return other != null && other.m_ProxyUsage == m_ProxyUsage
				&& (other.m_ProxyList ?? string.Empty) == (m_ProxyList ?? string.Empty)
				&& (other.m_ProxyBypassList ?? string.Empty) == (m_ProxyBypassList ?? string.Empty);
		}

		/// <ignore/>
		public override int GetHashCode()
		{
			return ToString().GetHashCode();
		}

		/// <ignore/>
		public static bool operator ==(JobProxySettings a, JobProxySettings b)
		{
			return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
		}

		/// <ignore/>
		public static bool operator !=(JobProxySettings a, JobProxySettings b)
		{
			return !(a == b);
		}
		#endregion
	}
}
