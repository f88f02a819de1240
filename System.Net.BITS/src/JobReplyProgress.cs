#region Namespace
using System;
using System.ComponentModel;
#endregion

namespace System.Net.BITS
{
	/// <summary>
	/// <c>JobReplyProgress</c> provides the progress of the reply part of an upload-reply job.
	/// </summary>
	[Description("http://msdn.microsoft.com/library/default.asp?url=/library/en-us/bits/bits/bg_job_times.asp")]
	public sealed class JobReplyProgress
	{
		/// <ignore/>
		[Description("Size of the file in bytes. The value is BG_SIZE_UNKNOWN if the reply has not begun.")]
		public System.UInt64 BytesTotal;
		/// <ignore/>
		[Description("Number of bytes transferred.")]
		public System.UInt64 BytesTransferred;
		/// <ignore/>
		public System.UInt64 BG_SIZE_UNKNOWN = System.UInt64.MaxValue;

		/// <summary>
		/// The internal constructor means callers get instances only from this library, filled
		/// through CopyFrom.
		/// </summary>
		internal JobReplyProgress()
		{
		}

		/// <summary>
		/// Only the two byte counts are copied, so BG_SIZE_UNKNOWN keeps its MaxValue initialiser.
		/// Compare BytesTotal against it to tell whether the reply has begun.
		/// </summary>
		internal void CopyFrom(_BG_JOB_REPLY_PROGRESS e)
		{
			BytesTotal = e.BytesTotal;
			BytesTransferred = e.BytesTransferred;
		}
	}
}
