#region Namespace
using System;
using System.ComponentModel;
#endregion

namespace System.Net.BITS
{
	/// <summary>
	/// <c>JobTimes</c> provides details about the times of significant events for a job.
	/// </summary>
	/// <remarks>
	/// <para>
	/// The <c>JobTimes</c> structure contains three <c>System.DateTime</c> objects, which
	/// together provide a coarse timeline of the job lifecycle. Note that the values are not
	/// updated in real time. The job must first be enumerated using
	/// <see cref="BackgroundCopyManager.EnumJobs"/>.
	/// </para><para>
	/// <b>CreationTime</b> is the time at which the job was first created.
	/// <b>TransferCompletionTime</b> is the time at which the first file in the job was
	/// complete. In the FILE:// && FILE:// case, the time returned is when the file was
	/// completed by the source file server. For example, if the job is uploading a file to a
	/// remote server through a local proxy, the time will represent when the file was uploaded
	/// to the remote server, not when the transfer from local to proxy was completed. Further,
	/// if the job contains multiple files, then the transfer completion time would not represent
	/// when all transfers were complete.
	/// </para><para>
	/// <b>ModificationTime</b> is the time at which the job was last modified in any way. This
	/// could be due to job properties changing, any one of the files changing, or the job
	/// transfer state changing. When a job's progress changes as the result of a response
	/// <c>Accepted</c> by the application, a value of <c>True</c> is passed in the
	/// <c>progressChanged</c> property to the event handler. This can be an easy test for knowing
	/// when update events should occur as the job being tracked makes progress.
	/// </para><para>
	/// If a job makes no progress and no properties of the job change, then the job's
	/// ModificationTime is not updated, and the corresponding event is not raised.
	/// </para><para>
	/// If the file transfer succeeds, the <c>TransferCompletionTime</c> and
	/// <c>ModificationTime</c> are the same since the job transfer state will have changed.
	/// </para>
	/// </remarks>
	[Description("http://msdn.microsoft.com/library/default.asp?url=/library/en-us/bits/bits/bg_job_times.asp")]
	public sealed class JobTimes
	{
		/// <ignore/>
		public DateTime CreationTime;
		/// <ignore/>
		public DateTime ModificationTime;
		/// <ignore/>
		public DateTime TransferCompletionTime;

		/// <summary>
		/// The internal constructor leaves all three times at default(DateTime) until CopyFrom
		/// fills them. Callers outside this library receive instances only after they are
		/// populated.
		/// </summary>
		internal JobTimes()
		{
		}

		/// <summary>
		/// This is a snapshot taken when CopyFrom runs, so the fields do not change until it is
		/// called again. Each native time goes through Utils.ToDateTime on its own. The fields
		/// don't depend on each other, so the assignment order has no effect.
		/// </summary>
		internal void CopyFrom(_BG_JOB_TIMES e)
		{
			CreationTime = Utils.ToDateTime(e.CreationTime);
			TransferCompletionTime = Utils.ToDateTime(e.TransferCompletionTime);
			ModificationTime = Utils.ToDateTime(e.ModificationTime);
		}
	}
}
