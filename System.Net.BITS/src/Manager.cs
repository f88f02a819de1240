#region Namespace
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
#endregion

namespace System.Net.BITS
{
	using System.Net.BITS.Properties;

	/// <summary>
	/// <c>Manager</c> connects to the BITS service. It holds the jobs of this application in
	/// <see cref="Jobs"/> and raises an event when BITS reports that a job with events enabled was
	/// transferred, failed or changed. The events come on a thread of BITS, not of the caller.
	/// </summary>
	[Description("http://msdn.microsoft.com/library/default.asp?url=/library/en-us/bits/bits/ibackgroundcopymanager.asp")]
	public class Manager
	{
		#region Fields
		private IBackgroundCopyManager m_BCM;
		private readonly JobCollection m_Jobs;
		private readonly Notification m_Notification;
		#endregion

		#region Events
		/// <summary>
		/// Raised when all files of a job are transferred. With <see cref="Job.AutoComplete"/> the job is
		/// completed first; otherwise the handler calls <see cref="Job.Complete"/>.
		/// </summary>
		public event EventHandler<JobTransferredEventArgs> OnTransferred;

		/// <summary>
		/// Raised when a job goes into the Error state.
		/// </summary>
		public event EventHandler<JobErrorEventArgs> OnError;

		/// <summary>
		/// Raised when a job changes: its state, its progress or its properties.
		/// </summary>
		public event EventHandler<JobModificationEventArgs> OnModfication;
		#endregion

		#region Constructor
		/// <summary>
		/// Connects to BITS. When the service can't be reached the failure is handled here and
		/// <see cref="IsBitsAccessible"/> returns false.
		/// </summary>
		public Manager()
		{
			m_Jobs = new JobCollection(this);
			m_Notification = new Notification(this);
			try
			{
				m_BCM = (IBackgroundCopyManager)new BackgroundCopyManager();
			}
			catch (Exception ex)
			{
				HandleException(ex);
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// The jobs of this manager: those added with <see cref="JobCollection.Add"/> and those that
		/// <see cref="JobCollection.Update"/> found in BITS.
		/// </summary>
		public JobCollection Jobs
		{
			get { return m_Jobs; }
		}

		/// <summary>
		/// The installed BITS version, from the file version of the service's QMgr.dll.
		/// </summary>
		public BITSVersion Version
		{
			get
			{
				string qmgr = Path.Combine(Environment.SystemDirectory, "qmgr.dll");
				if (!System.IO.File.Exists(qmgr))
					return BITSVersion.Unknown;
				FileVersionInfo info = FileVersionInfo.GetVersionInfo(qmgr);
				return (BITSVersion)(info.FileMajorPart * 10 + info.FileMinorPart);
			}
		}

		/// <summary>
		/// The BITS manager object; null when BITS is not accessible.
		/// </summary>
		internal IBackgroundCopyManager BCM
		{
			get { return m_BCM; }
		}

		/// <summary>
		/// The callback object handed to jobs with events enabled.
		/// </summary>
		internal object Callback
		{
			get { return m_Notification; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Tells whether the BITS service could be reached.
		/// </summary>
		public bool IsBitsAccessible()
		{
			return m_BCM != null;
		}

		/// <summary>
		/// Returns the BITS manager object, or throws when BITS is not accessible.
		/// </summary>
		internal IBackgroundCopyManager RequireBCM()
		{
			if (m_BCM == null)
				throw new InvalidOperationException(Resources.NoBITS);
			return m_BCM;
		}

		/// <summary>
		/// Failures that no caller can receive (connecting, BITS callbacks, gateway lookup) end here:
		/// they are written to the trace listeners.
		/// </summary>
		internal void HandleException(Exception ex)
		{
			Trace.TraceError("System.Net.BITS: {0}", ex);
		}
		#endregion

		#region Notification
		/// <summary>
		/// The IBackgroundCopyCallback that BITS calls. It finds the job's wrapper and raises the
		/// manager's event; an exception from a handler is handled, not returned to BITS.
		/// </summary>
		private sealed class Notification : IBackgroundCopyCallback
		{
			private readonly Manager m_Manager;

			internal Notification(Manager manager)
			{
				m_Manager = manager;
			}

			public void JobTransferred(IBackgroundCopyJob pJob)
			{
				try
				{
					Job job = m_Manager.m_Jobs.Find(pJob);
					if (job.AutoComplete)
						job.Complete();
					EventHandler<JobTransferredEventArgs> handler = m_Manager.OnTransferred;
					if (handler != null)
						handler(m_Manager, new JobTransferredEventArgs(job));
				}
				catch (Exception ex)
				{
					m_Manager.HandleException(ex);
				}
			}

			public void JobError(IBackgroundCopyJob pJob, IBackgroundCopyError pError)
			{
				try
				{
					Job job = m_Manager.m_Jobs.Find(pJob);
					EventHandler<JobErrorEventArgs> handler = m_Manager.OnError;
					if (handler != null)
						handler(m_Manager, new JobErrorEventArgs(job, new JobError(pError)));
				}
				catch (Exception ex)
				{
					m_Manager.HandleException(ex);
				}
			}

			public void JobModification(IBackgroundCopyJob pJob, uint dwReserved)
			{
				try
				{
					Job job = m_Manager.m_Jobs.Find(pJob);
					EventHandler<JobModificationEventArgs> handler = m_Manager.OnModfication;
					if (handler != null)
						handler(m_Manager, new JobModificationEventArgs(job, job.Error));
				}
				catch (Exception ex)
				{
					m_Manager.HandleException(ex);
				}
			}
		}
		#endregion
	}
}
