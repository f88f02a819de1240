#region Namespace
using System;
using System.Runtime.InteropServices;
#endregion

namespace System.Net.BITS
{
	/// <summary>
	/// A gateway server that <see cref="GatewayMgr"/> lists.
	/// </summary>
	public sealed class Gateway
	{
		private readonly string m_Address;

		internal Gateway(_BG_GATEWAY_INFO info)
		{
			m_Address = info.Address;
		}

		/// <summary>
		/// The address of the gateway server.
		/// </summary>
		public string Address
		{
			get { return m_Address; }
		}
	}

	/// <summary>
	/// A node of the list that <see cref="IGatewayMgr.GetGateways"/> returns.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct _BG_GATEWAY_INFO
	{
		public IntPtr Next;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string Address;
	}

	/// <summary>
	/// The gateway interface that <see cref="GatewayMgr"/> asks the manager object for. The BITS
	/// headers declare no such COM interface, so it is a plain interface here: no manager object
	/// implements it and <see cref="GatewayMgr.Gateways"/> reports the feature as unsupported.
	/// </summary>
	internal interface IGatewayMgr
	{
		void GetGateways(out IntPtr gateways);
	}
}
