#region Namespace
using System;
using System.ComponentModel;
#endregion

namespace System.Net.BITS
{
	/// <summary>
	/// <c>JobProgress</c> gives the bytes a job has transferred so far, a snapshot taken when it is
	/// read from <see cref="Job.Progress"/>.
	/// </summary>
	[Description("http://msdn.microsoft.com/library/default.asp?url=/library/en-us/bits/bits/bg_job_progress.asp")]
	public sealed class JobProgress
	{
		/// <ignore/>
		[Description("Total bytes of the job's files. The value is BG_SIZE_UNKNOWN while the size of a file is not known yet.")]
		public System.UInt64 BytesTotal;
		/// <ignore/>
		[Description("Number of bytes transferred.")]
		public System.UInt64 BytesTransferred;

		internal JobProgress()
		{
		}

		internal void CopyFrom(_BG_JOB_PROGRESS e)
		{
			BytesTotal = e.BytesTotal;
			BytesTransferred = e.BytesTransferred;
		}
	}
}
