/*
 * Exposes the gateway servers a BITS job uses through the manager's COM object, cast to
 * IGatewayMgr. The constructor casts only on BITS 1.5 or later, so older versions or a failed cast
 * leave the interface null. Gateways walks the native linked list that GetGateways returns, copies
 * each node into a Gateway and returns them as an array.
 */
namespace System.Net.BITS
{
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;

	/// <summary>
	/// Defines basic operations for analyzing and controlling the download of a BITS job using a proxy.
	/// </summary>
	[Description("http://msdn.microsoft.com/library/default.asp?url=/library/en-us/bits/bits/igatewaymgr.asp")]
	public sealed class GatewayMgr
	{
		private Manager mgr;
		private IGatewayMgr bgwMgr;

		internal GatewayMgr(Manager manager)
		{
			mgr = manager;
			try
			{
				if (manager.Version >= BITSVersion.Version15)
				{
					bgwMgr = (IGatewayMgr)manager.BCM;
				}
			}
			catch (InvalidCastException)
			{
			}
		}

		/// <summary>
		/// Gets the gateway servers that the job is using.
		/// </summary>
		[Description("http://msdn.microsoft.com/library/default.asp?url=/library/en-us/bits/bits/igatewaymgr_getgateways.asp")]
		public Gateway[] Gateways
		{
			get
			{
				// A null interface means the constructor found the BITS version too old or the
				// cast failed.
				if (bgwMgr == null)
					throw new BITSUnsupportedException();

				Gateway[] gateways = null;
				try
				{
					IntPtr node = IntPtr.Zero;
					List<Gateway> list = new List<Gateway>();
					bgwMgr.GetGateways(out node);
					while (node != IntPtr.Zero)
					{
						IntPtr infoMem = node;
						// The node address is kept in infoMem because the delegate moves node on
						// to the Next entry.
						Utils.TaskFree(ref infoMem, delegate() {
							_BG_GATEWAY_INFO bgi = (_BG_GATEWAY_INFO)Marshal.PtrToStructure(node, typeof(_BG_GATEWAY_INFO));
							node = bgi.Next;
							list.Add(new Gateway(bgi));
						});
					}
					gateways = new Gateway[list.Count];
					list.CopyTo(gateways);
				}
				catch (Exception ex)
				{
					mgr.HandleException(ex);
				}
				// Stays null when HandleException returns instead of throwing.
				return gateways;
			}
		}
	}
}
