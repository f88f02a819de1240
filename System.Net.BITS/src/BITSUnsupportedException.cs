#region Namespace
using System;
#endregion

namespace System.Net.BITS
{
	using System.Net.BITS.Properties;

	/// <summary>
	/// Thrown when the installed BITS lacks the feature that was asked for.
	/// </summary>
	[Serializable]
	public class BITSUnsupportedException : NotSupportedException
	{
		/// <ignore/>
		public BITSUnsupportedException() : base(Resources.Unsupported)
		{
		}
	}
}
