#region Namespace
using System;
using System.ComponentModel;
#endregion

namespace System.Net.BITS
{
	using System.Net.BITS.Properties;

	/// <summary>
	/// <c>Job</c> is a BITS transfer job. A new job keeps its files and settings until
	/// <see cref="Activate"/> creates it in BITS (after it was added to a manager's
	/// <see cref="Manager.Jobs"/>); <see cref="Resume"/> then starts the transfer. The files reach
	/// their local names only when the job is completed, by <see cref="Complete"/> or
	/// <see cref="AutoComplete"/>.
	/// </summary>
	[Description("http://msdn.microsoft.com/library/default.asp?url=/library/en-us/bits/bits/ibackgroundcopyjob.asp")]
	public class Job
	{
		#region Fields
		private Manager m_Manager;
		private IBackgroundCopyJob m_Job;
		private Guid m_Id;
		private bool m_Owned;
		private readonly string m_DisplayName;
		private readonly JobType m_Type;
		private readonly FileCollection m_Files;
		private JobPriority m_Priority = JobPriority.Normal;
		private JobProxySettings m_ProxySettings;
		private bool m_EventsEnabled;
		private bool m_AutoComplete;
		#endregion

		#region Constructors
		/// <summary>
		/// A new job, not yet known to BITS.
		/// </summary>
		public Job(string displayName, JobType type)
		{
			m_DisplayName = displayName;
			m_Type = type;
			m_Files = new FileCollection(this);
		}

		/// <summary>
		/// The wrapper of a job that exists in BITS.
		/// </summary>
		internal Job(Manager manager, IBackgroundCopyJob job, Guid id)
		{
			m_Manager = manager;
			m_Job = job;
			m_Id = id;
			m_Files = new FileCollection(this);
			job.GetDisplayName(out m_DisplayName);
			job.GetPriority(out m_Priority);
		}
		#endregion

		#region Properties
		/// <summary>
		/// The files of the job. Files added before activation go to BITS with <see cref="Activate"/>.
		/// </summary>
		public FileCollection Files
		{
			get { return m_Files; }
		}

		/// <ignore/>
		public string DisplayName
		{
			get { return m_DisplayName; }
		}

		/// <ignore/>
		[Description("http://msdn.microsoft.com/library/default.asp?url=/library/en-us/bits/bits/ibackgroundcopyjob_setpriority.asp")]
		public JobPriority Priority
		{
			get { return m_Priority; }
			set
			{
				if (m_Job != null)
					m_Job.SetPriority(value);
				m_Priority = value;
			}
		}

		/// <summary>
		/// The proxy the job uses; null leaves the BITS default (Preconfig).
		/// </summary>
		[Description("http://msdn.microsoft.com/library/default.asp?url=/library/en-us/bits/bits/ibackgroundcopyjob_setproxysettings.asp")]
		public JobProxySettings ProxySettings
		{
			get { return m_ProxySettings; }
			set
			{
				if (m_Job != null && value != null)
					ApplyProxySettings(value);
				m_ProxySettings = value;
			}
		}

		/// <summary>
		/// When true, BITS tells the manager about this job, which raises its events.
		/// </summary>
		public bool EventsEnabled
		{
			get { return m_EventsEnabled; }
			set
			{
				m_EventsEnabled = value;
				if (m_Job != null)
					ApplyNotification();
			}
		}

		/// <summary>
		/// When true, the manager completes the job as soon as it is transferred, before it raises
		/// <see cref="Manager.OnTransferred"/>.
		/// </summary>
		public bool AutoComplete
		{
			get { return m_AutoComplete; }
			set { m_AutoComplete = value; }
		}

		/// <ignore/>
		[Description("http://msdn.microsoft.com/library/default.asp?url=/library/en-us/bits/bits/ibackgroundcopyjob_getstate.asp")]
		public JobState State
		{
			get
			{
				JobState state;
				RequireActive("State", false).GetState(out state);
				return state;
			}
		}

		/// <summary>
		/// The error of a job in the Error or TransientError state; null in any other state.
		/// </summary>
		[Description("http://msdn.microsoft.com/library/default.asp?url=/library/en-us/bits/bits/ibackgroundcopyjob_geterror.asp")]
		public JobError Error
		{
			get
			{
				JobState state = State;
				if (state != JobState.Error && state != JobState.TransientError)
					return null;
				IBackgroundCopyError error;
				m_Job.GetError(out error);
				return new JobError(error);
			}
		}

		/// <ignore/>
		[Description("http://msdn.microsoft.com/library/default.asp?url=/library/en-us/bits/bits/ibackgroundcopyjob_getprogress.asp")]
		public JobProgress Progress
		{
			get
			{
				_BG_JOB_PROGRESS progress;
				RequireActive("Progress", false).GetProgress(out progress);
				JobProgress result = new JobProgress();
				result.CopyFrom(progress);
				return result;
			}
		}

		/// <summary>
		/// True for an active job that is neither completed nor cancelled.
		/// </summary>
		public bool CanCancel
		{
			get
			{
				if (m_Job == null)
					return false;
				JobState state = State;
				return state != JobState.Acknowledged && state != JobState.Cancelled;
			}
		}

		/// <summary>
		/// The manager whose collection holds the job.
		/// </summary>
		internal Manager Manager
		{
			get { return m_Manager; }
			set { m_Manager = value; }
		}

		/// <summary>
		/// The BITS job id; empty until the job is active.
		/// </summary>
		internal Guid Id
		{
			get { return m_Id; }
		}

		/// <summary>
		/// True once the job exists in BITS.
		/// </summary>
		internal bool IsActive
		{
			get { return m_Job != null; }
		}

		/// <summary>
		/// True for a job that this application created with <see cref="Activate"/>.
		/// </summary>
		internal bool IsOwned
		{
			get { return m_Owned; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Creates the job in BITS with its display name, type, files, priority, proxy settings and
		/// notification. The job stays suspended until <see cref="Resume"/>.
		/// </summary>
		[Description("http://msdn.microsoft.com/library/default.asp?url=/library/en-us/bits/bits/ibackgroundcopymanager_createjob.asp")]
		public void Activate()
		{
			if (m_Manager == null || m_Job != null)
				throw new InvalidOperationException(Resources.JobInvalid);

			IBackgroundCopyJob job;
			m_Manager.RequireBCM().CreateJob(m_DisplayName, m_Type, out m_Id, out job);
			m_Job = job;
			m_Owned = true;
			foreach (File file in m_Files)
				AddFile(file);
			m_Job.SetPriority(m_Priority);
			if (m_ProxySettings != null)
				ApplyProxySettings(m_ProxySettings);
			ApplyNotification();
		}

		/// <summary>
		/// Gives BITS credentials for the server or the proxy (BITS 1.5 and later).
		/// </summary>
		[Description("http://msdn.microsoft.com/library/default.asp?url=/library/en-us/bits/bits/ibackgroundcopyjob2_setcredentials.asp")]
		public void SetCredentials(Credentials credentials)
		{
			IBackgroundCopyJob2 job = RequireActive("SetCredentials", true) as IBackgroundCopyJob2;
			if (job == null)
				throw new BITSUnsupportedException();
			_BG_AUTH_CREDENTIALS native = new _BG_AUTH_CREDENTIALS();
			native.Target = credentials.Target;
			native.Scheme = credentials.Scheme;
			native.UserName = credentials.UserName;
			native.Password = credentials.Password;
			job.SetCredentials(ref native);
		}

		/// <summary>
		/// Starts the transfer, or restarts it after an error.
		/// </summary>
		[Description("http://msdn.microsoft.com/library/default.asp?url=/library/en-us/bits/bits/ibackgroundcopyjob_resume.asp")]
		public void Resume()
		{
			RequireActive("Resume", true).Resume();
		}

		/// <summary>
		/// Ends the job and deletes what it transferred.
		/// </summary>
		[Description("http://msdn.microsoft.com/library/default.asp?url=/library/en-us/bits/bits/ibackgroundcopyjob_cancel.asp")]
		public void Cancel()
		{
			RequireActive("Cancel", true).Cancel();
		}

		/// <summary>
		/// Ends the job and makes the transferred files available under their local names.
		/// </summary>
		[Description("http://msdn.microsoft.com/library/default.asp?url=/library/en-us/bits/bits/ibackgroundcopyjob_complete.asp")]
		public void Complete()
		{
			RequireActive("Complete", true).Complete();
		}

		/// <ignore/>
		public override string ToString()
		{
			return string.Format(Resources.JobToStringFormat, m_DisplayName, m_Id);
		}

		/// <summary>
		/// Hands a file to BITS once the job is active; before that the file waits in
		/// <see cref="Files"/> for <see cref="Activate"/>.
		/// </summary>
		internal void AddFile(File file)
		{
			if (m_Job != null)
				m_Job.AddFile(file.RemoteName, file.LocalName);
		}

		private IBackgroundCopyJob RequireActive(string member, bool method)
		{
			if (m_Job == null)
				throw new InvalidOperationException(string.Format(method ? Resources.PreResumeMethod : Resources.PreResumeProperty, member));
			return m_Job;
		}

		private void ApplyProxySettings(JobProxySettings settings)
		{
			// BITS takes the lists only with Override and wants null, not empty text, otherwise.
			m_Job.SetProxySettings(settings.ProxyUsage,
				string.IsNullOrEmpty(settings.ProxyList) ? null : settings.ProxyList,
				string.IsNullOrEmpty(settings.ProxyBypassList) ? null : settings.ProxyBypassList);
		}

		private void ApplyNotification()
		{
			if (m_EventsEnabled)
			{
				m_Job.SetNotifyInterface(m_Manager.Callback);
				m_Job.SetNotifyFlags((uint)(BG_NOTIFY.BG_NOTIFY_JOB_TRANSFERRED | BG_NOTIFY.BG_NOTIFY_JOB_ERROR | BG_NOTIFY.BG_NOTIFY_JOB_MODIFICATION));
			}
			else
			{
				m_Job.SetNotifyFlags((uint)BG_NOTIFY.BG_NOTIFY_DISABLE);
			}
		}
		#endregion
	}
}
