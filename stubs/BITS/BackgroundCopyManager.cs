// Stand-in for the Windows BITS service (Background Intelligent Transfer Service). This managed
// BackgroundCopyManager takes the place of the COM class of that name (CLSID
// 4991D34B-80A1-4291-83B6-3328366B9097) where COM is absent: System.Net.BITS builds this file
// instead of src/BackgroundCopyManager.cs when $(OS) is not Windows_NT. It implements the BITS
// interfaces that System.Net.BITS calls. Jobs live as long as the process. Resume transfers the
// job's files (file:// URLs or local paths, and http(s):// URLs, with the job's proxy settings and
// credentials) on a background thread into temporary files beside the local names, keeping state
// and progress; it calls the job's IBackgroundCopyCallback as BITS does: JobModification on a
// state change or a finished file, then JobTransferred, or JobError with an IBackgroundCopyError
// (context, HRESULT, description). Complete moves the files to their local names, Cancel deletes
// them. Members System.Net.BITS does not call throw NotImplementedException.
#region Namespace
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
#endregion

namespace System.Net.BITS
{
	internal class BackgroundCopyManager : IBackgroundCopyManager
	{
		/// <summary>
		/// The queue of the stand-in service, shared by every manager of the process.
		/// </summary>
		private static readonly List<StandInJob> m_Jobs = new List<StandInJob>();

		public void CreateJob(string DisplayName, JobType Type, out Guid pJobId, out IBackgroundCopyJob ppJob)
		{
			if (Type != JobType.Download)
				throw new NotSupportedException("The BITS stand-in runs download jobs only.");
			StandInJob job = new StandInJob(DisplayName);
			lock (m_Jobs)
				m_Jobs.Add(job);
			pJobId = job.Id;
			ppJob = job;
		}

		public void GetJob(ref Guid jobID, out IBackgroundCopyJob ppJob) { throw new NotImplementedException(); }

		public void EnumJobs(uint dwFlags, out IEnumBackgroundCopyJobs ppEnum)
		{
			lock (m_Jobs)
				ppEnum = new JobEnumerator(m_Jobs.ToArray());
		}

		/// <summary>
		/// A completed or cancelled job leaves the queue.
		/// </summary>
		internal static void Remove(StandInJob job)
		{
			lock (m_Jobs)
				m_Jobs.Remove(job);
		}
	}

	internal class JobEnumerator : IEnumBackgroundCopyJobs
	{
		private readonly StandInJob[] m_Jobs;
		private int m_Next;

		internal JobEnumerator(StandInJob[] jobs)
		{
			m_Jobs = jobs;
		}

		public void Next(uint celt, out IBackgroundCopyJob rgelt, out uint pceltFetched)
		{
			rgelt = m_Next < m_Jobs.Length ? m_Jobs[m_Next++] : null;
			pceltFetched = rgelt == null ? 0u : 1u;
		}
	}

	internal class StandInError : IBackgroundCopyError
	{
		private readonly BG_ERROR_CONTEXT m_Context;
		private readonly int m_HResult;
		private readonly string m_Description;

		internal StandInError(BG_ERROR_CONTEXT context, Exception ex)
		{
			WebException web = ex as WebException;
			HttpWebResponse response = web == null ? null : web.Response as HttpWebResponse;
			m_Context = context;
			// BITS reports an HTTP status as BG_E_HTTP_ERROR_<status> (0x8019xxxx).
			m_HResult = response != null ? unchecked((int)0x80190000) | (int)response.StatusCode : ex.HResult;
			m_Description = ex.Message;
		}

		public void GetError(out BG_ERROR_CONTEXT pContext, out int pCode)
		{
			pContext = m_Context;
			pCode = m_HResult;
		}

		public void GetFile(out object pVal) { throw new NotImplementedException(); }

		public void GetErrorDescription(uint LanguageId, out string pErrorDescription)
		{
			pErrorDescription = m_Description;
		}

		public void GetErrorContextDescription(uint LanguageId, out string pContextDescription)
		{
			pContextDescription = m_Context == BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_LOCAL_FILE
				? "The error occurred while the local file was being processed."
				: "The error occurred while the remote file was being processed.";
		}
	}

	internal class StandInJob : IBackgroundCopyJob, IBackgroundCopyJob2
	{
		#region Fields
		internal readonly Guid Id = Guid.NewGuid();
		private readonly string m_DisplayName;
		private readonly List<string[]> m_Files = new List<string[]>();
		private JobPriority m_Priority = JobPriority.Normal;
		private JobState m_State = JobState.Suspended;
		private ulong m_BytesTotal = ulong.MaxValue;
		private ulong m_BytesTransferred;
		private uint m_FilesTransferred;
		private StandInError m_Error;
		private object m_Callback;
		private uint m_NotifyFlags = (uint)(BG_NOTIFY.BG_NOTIFY_JOB_TRANSFERRED | BG_NOTIFY.BG_NOTIFY_JOB_ERROR);
		private ProxyUsage m_ProxyUsage;
		private string m_ProxyList;
		private NetworkCredential m_ServerCredential;
		private NetworkCredential m_ProxyCredential;
		private bool m_Stop;
		#endregion

		internal StandInJob(string displayName)
		{
			m_DisplayName = displayName;
		}

		#region Called by System.Net.BITS
		public void AddFile(string RemoteUrl, string LocalName)
		{
			lock (this)
			{
				CheckNotFinished();
				m_Files.Add(new string[] { RemoteUrl, LocalName });
			}
		}

		public void Resume()
		{
			lock (this)
			{
				CheckNotFinished();
				if (m_Files.Count == 0)
					throw new COMException("The job has no files.", unchecked((int)0x80200003));
				if (m_State != JobState.Suspended && m_State != JobState.Error && m_State != JobState.TransientError)
					return;
				m_State = JobState.Queued;
				m_Error = null;
				new Thread(Transfer) { IsBackground = true, Name = "BITS stand-in " + m_DisplayName }.Start();
			}
		}

		public void Cancel()
		{
			lock (this)
			{
				CheckNotFinished();
				m_Stop = true;
				m_State = JobState.Cancelled;
			}
			DeleteTemporaryFiles(0);
			BackgroundCopyManager.Remove(this);
		}

		public void Complete()
		{
			uint transferred;
			lock (this)
			{
				CheckNotFinished();
				m_Stop = true;
				m_State = JobState.Acknowledged;
				transferred = m_FilesTransferred;
			}
			for (int i = 0; i < transferred; i++)
			{
				System.IO.File.Delete(m_Files[i][1]);
				System.IO.File.Move(TemporaryName(i), m_Files[i][1]);
			}
			DeleteTemporaryFiles((int)transferred);
			BackgroundCopyManager.Remove(this);
		}

		public void GetId(out Guid pVal) { pVal = Id; }

		public void GetProgress(out _BG_JOB_PROGRESS pVal)
		{
			lock (this)
			{
				pVal.BytesTotal = m_BytesTotal;
				pVal.BytesTransferred = m_BytesTransferred;
				pVal.FilesTotal = (uint)m_Files.Count;
				pVal.FilesTransferred = m_FilesTransferred;
			}
		}

		public void GetState(out JobState pVal) { lock (this) pVal = m_State; }

		public void GetError(out IBackgroundCopyError ppError)
		{
			lock (this)
			{
				if (m_Error == null)
					throw new COMException("The job has no error.", unchecked((int)0x80200002));
				ppError = m_Error;
			}
		}

		public void GetDisplayName(out string pVal) { pVal = m_DisplayName; }

		public void SetPriority(JobPriority Val)
		{
			lock (this)
			{
				CheckNotFinished();
				m_Priority = Val;
			}
		}

		public void GetPriority(out JobPriority pVal) { pVal = m_Priority; }

		public void SetNotifyFlags(uint Val) { m_NotifyFlags = Val; }

		public void SetNotifyInterface(object Val) { m_Callback = Val; }

		public void SetProxySettings(ProxyUsage ProxyUsage, string ProxyList, string ProxyBypassList)
		{
			m_ProxyUsage = ProxyUsage;
			m_ProxyList = ProxyList;
		}

		public void SetCredentials(ref _BG_AUTH_CREDENTIALS credentials)
		{
			NetworkCredential credential = new NetworkCredential(credentials.UserName, credentials.Password);
			if (credentials.Target == AuthenticationTarget.Proxy)
				m_ProxyCredential = credential;
			else
				m_ServerCredential = credential;
		}
		#endregion

		#region Not called by System.Net.BITS
		public void AddFileSet(uint cFileCount, IntPtr pFileSet) { throw new NotImplementedException(); }
		public void EnumFiles(out object pEnum) { throw new NotImplementedException(); }
		public void Suspend() { throw new NotImplementedException(); }
		public void GetType(out JobType pVal) { throw new NotImplementedException(); }
		public void GetTimes(out _BG_JOB_TIMES pVal) { throw new NotImplementedException(); }
		public void GetOwner(out string pVal) { throw new NotImplementedException(); }
		public void SetDisplayName(string Val) { throw new NotImplementedException(); }
		public void SetDescription(string Val) { throw new NotImplementedException(); }
		public void GetDescription(out string pVal) { throw new NotImplementedException(); }
		public void GetNotifyFlags(out uint pVal) { throw new NotImplementedException(); }
		public void GetNotifyInterface(out object pVal) { throw new NotImplementedException(); }
		public void SetMinimumRetryDelay(uint Seconds) { throw new NotImplementedException(); }
		public void GetMinimumRetryDelay(out uint Seconds) { throw new NotImplementedException(); }
		public void SetNoProgressTimeout(uint Seconds) { throw new NotImplementedException(); }
		public void GetNoProgressTimeout(out uint Seconds) { throw new NotImplementedException(); }
		public void GetErrorCount(out uint Errors) { throw new NotImplementedException(); }
		public void GetProxySettings(out ProxyUsage pProxyUsage, out string pProxyList, out string pProxyBypassList) { throw new NotImplementedException(); }
		public void TakeOwnership() { throw new NotImplementedException(); }
		public void SetNotifyCmdLine(string Program, string Parameters) { throw new NotImplementedException(); }
		public void GetNotifyCmdLine(out string pProgram, out string pParameters) { throw new NotImplementedException(); }
		public void GetReplyProgress(out _BG_JOB_REPLY_PROGRESS pProgress) { throw new NotImplementedException(); }
		public void GetReplyData(out IntPtr ppBuffer, out ulong pLength) { throw new NotImplementedException(); }
		public void SetReplyFileName(string ReplyFileName) { throw new NotImplementedException(); }
		public void GetReplyFileName(out string pReplyFileName) { throw new NotImplementedException(); }
		#endregion

		#region Transfer
		/// <summary>
		/// One run of the job on its own thread: opens every source (so the total size is known),
		/// then copies them one after the other into the temporary files.
		/// </summary>
		private void Transfer()
		{
			List<Stream> sources = new List<Stream>();
			BG_ERROR_CONTEXT context = BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_REMOTE_FILE;
			try
			{
				SetState(JobState.Connecting);
				ulong total = 0;
				for (int i = 0; i < m_Files.Count; i++)
				{
					long length;
					sources.Add(Open(m_Files[i][0], out length));
					total = length < 0 || total == ulong.MaxValue ? ulong.MaxValue : total + (ulong)length;
				}
				lock (this)
				{
					m_BytesTotal = total;
					m_BytesTransferred = 0;
					m_FilesTransferred = 0;
				}
				SetState(JobState.Transferring);

				byte[] buffer = new byte[65536];
				for (int i = 0; i < sources.Count && !m_Stop; i++)
				{
					context = BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_LOCAL_FILE;
					using (FileStream target = new FileStream(TemporaryName(i), FileMode.Create, FileAccess.Write))
					{
						while (!m_Stop)
						{
							context = BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_REMOTE_FILE;
							int read = sources[i].Read(buffer, 0, buffer.Length);
							if (read <= 0)
								break;
							context = BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_LOCAL_FILE;
							target.Write(buffer, 0, read);
							lock (this)
								m_BytesTransferred += (ulong)read;
						}
					}
					lock (this)
						m_FilesTransferred++;
					Notify(BG_NOTIFY.BG_NOTIFY_JOB_MODIFICATION);
				}
				if (SetState(JobState.Transferred))
					Notify(BG_NOTIFY.BG_NOTIFY_JOB_TRANSFERRED);
			}
			catch (Exception ex)
			{
				lock (this)
					m_Error = new StandInError(context, ex);
				if (SetState(JobState.Error))
					Notify(BG_NOTIFY.BG_NOTIFY_JOB_ERROR);
			}
			finally
			{
				foreach (Stream source in sources)
					source.Dispose();
				if (m_Stop)
					DeleteTemporaryFiles(0);
			}
		}

		/// <summary>
		/// Opens a source: a file URL or path directly, anything else as a web request that uses the
		/// job's proxy settings and credentials. Length is -1 when the server does not tell it.
		/// </summary>
		private Stream Open(string remoteName, out long length)
		{
			Uri uri = new Uri(remoteName);
			if (uri.IsFile)
			{
				FileStream file = new FileStream(uri.LocalPath, FileMode.Open, FileAccess.Read, FileShare.Read);
				length = file.Length;
				return file;
			}
			WebRequest request = WebRequest.Create(uri);
			if (m_ProxyUsage == ProxyUsage.NoProxy)
				request.Proxy = null;
			else if (m_ProxyUsage == ProxyUsage.Override)
				request.Proxy = new WebProxy(m_ProxyList.Split(' ')[0]);
			if (request.Proxy != null && m_ProxyCredential != null)
				request.Proxy.Credentials = m_ProxyCredential;
			request.Credentials = m_ServerCredential;
			WebResponse response = request.GetResponse();
			length = response.ContentLength;
			return response.GetResponseStream();
		}

		/// <summary>
		/// Sets the state unless the job was completed or cancelled meanwhile, and reports the change.
		/// </summary>
		private bool SetState(JobState state)
		{
			lock (this)
			{
				if (m_Stop)
					return false;
				m_State = state;
			}
			Notify(BG_NOTIFY.BG_NOTIFY_JOB_MODIFICATION);
			return true;
		}

		/// <summary>
		/// Calls the job's callback for one notification, when its flags ask for it.
		/// </summary>
		private void Notify(BG_NOTIFY notification)
		{
			IBackgroundCopyCallback callback = m_Callback as IBackgroundCopyCallback;
			uint flags = m_NotifyFlags;
			if (callback == null || (flags & (uint)BG_NOTIFY.BG_NOTIFY_DISABLE) != 0 || (flags & (uint)notification) == 0)
				return;
			if (notification == BG_NOTIFY.BG_NOTIFY_JOB_TRANSFERRED)
				callback.JobTransferred(this);
			else if (notification == BG_NOTIFY.BG_NOTIFY_JOB_ERROR)
				callback.JobError(this, m_Error);
			else
				callback.JobModification(this, 0);
		}

		private void CheckNotFinished()
		{
			if (m_State == JobState.Acknowledged || m_State == JobState.Cancelled)
				throw new COMException("The job is already completed or cancelled.", unchecked((int)0x80200002));
		}

		private string TemporaryName(int index)
		{
			return string.Format("{0}.{1:N}.tmp", m_Files[index][1], Id);
		}

		private void DeleteTemporaryFiles(int first)
		{
			for (int i = first; i < m_Files.Count; i++)
				System.IO.File.Delete(TemporaryName(i));
		}
		#endregion
	}
}
