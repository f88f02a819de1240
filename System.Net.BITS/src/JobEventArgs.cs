#region Namespace
using System;
#endregion

namespace System.Net.BITS
{
	/// <summary>
	/// The job of <see cref="Manager.OnTransferred"/>.
	/// </summary>
	public class JobTransferredEventArgs : EventArgs
	{
		internal JobTransferredEventArgs(Job job)
		{
			Job = job;
		}

		/// <ignore/>
		public Job Job { get; private set; }
	}

	/// <summary>
	/// The job of <see cref="Manager.OnError"/> and its error.
	/// </summary>
	public class JobErrorEventArgs : EventArgs
	{
		internal JobErrorEventArgs(Job job, JobError error)
		{
			Job = job;
			Error = error;
		}

		/// <ignore/>
		public Job Job { get; private set; }

		/// <ignore/>
		public JobError Error { get; private set; }
	}

	/// <summary>
	/// The job of <see cref="Manager.OnModfication"/>; Error is set while the job is in an error state.
	/// </summary>
	public class JobModificationEventArgs : EventArgs
	{
		internal JobModificationEventArgs(Job job, JobError error)
		{
			Job = job;
			Error = error;
		}

		/// <ignore/>
		public Job Job { get; private set; }

		/// <ignore/>
		public JobError Error { get; private set; }
	}
}
