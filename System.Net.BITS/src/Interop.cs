/*
 * Declares the COM side of the BITS service that the rest of the library drives. Manager casts the
 * BackgroundCopyManager object to IBackgroundCopyManager to create or enumerate jobs, and each job
 * arrives as an IBackgroundCopyJob. Job casts that to IBackgroundCopyJob2 only for credentials.
 * Manager's Notification class implements IBackgroundCopyCallback and is registered on a job with
 * BG_NOTIFY flags. Each method is bound by its slot position, so inserting, removing or reordering
 * a declaration shifts every later call onto the wrong native method.
 */
#region Namespace
using System;
using System.Runtime.InteropServices;
#endregion

namespace System.Net.BITS
{
	// COM declarations of the BITS API (bits.h, bits1_5.h) that this library calls. The vtable order
	// is that of the headers; an interface is declared up to the last method the library calls, so
	// later methods are left out.

	#region Enumerations
	/// <summary>
	/// BG_ERROR_CONTEXT: where the error of a job occurred.
	/// </summary>
	internal enum BG_ERROR_CONTEXT
	{
		/// <summary>
		/// JobError reads this context from GetError but keeps only the code; the numbers must stay
		/// equal to the native ones, since the value crosses as its underlying int.
		/// </summary>
		BG_ERROR_CONTEXT_NONE = 0,
		BG_ERROR_CONTEXT_UNKNOWN = 1,
		BG_ERROR_CONTEXT_GENERAL_QUEUE_MANAGER = 2,
		BG_ERROR_CONTEXT_QUEUE_MANAGER_NOTIFICATION = 3,
		BG_ERROR_CONTEXT_LOCAL_FILE = 4,
		BG_ERROR_CONTEXT_REMOTE_FILE = 5,
		BG_ERROR_CONTEXT_GENERAL_TRANSPORT = 6,
		BG_ERROR_CONTEXT_REMOTE_APPLICATION = 7
	}

	/// <summary>
	/// BG_NOTIFY_* flags of IBackgroundCopyJob::SetNotifyFlags.
	/// </summary>
	[Flags]
	internal enum BG_NOTIFY : uint
	{
		/// <summary>
		/// Job.ApplyNotification ORs TRANSFERRED, ERROR and MODIFICATION into 0x1|0x2|0x8 = 0xB for
		/// events on, and passes 0x4 alone to turn them off.
		/// </summary>
		BG_NOTIFY_JOB_TRANSFERRED = 0x1,
		BG_NOTIFY_JOB_ERROR = 0x2,
		BG_NOTIFY_DISABLE = 0x4,
		BG_NOTIFY_JOB_MODIFICATION = 0x8
	}
	#endregion

	#region Structures
	/// <ignore/>
	[StructLayout(LayoutKind.Sequential)]
	internal struct _FILETIME
	{
		/// <summary>
		/// The two halves form one 64-bit FILETIME, (high &lt;&lt; 32) | low, counted in
		/// 100-nanosecond ticks since 1601.
		/// </summary>
		public uint dwLowDateTime;
		public uint dwHighDateTime;
	}

	/// <ignore/>
	[StructLayout(LayoutKind.Sequential)]
	internal struct _BG_JOB_PROGRESS
	{
		/// <summary>
		/// Job.Progress copies only the two byte counts into JobProgress; the file counts are read
		/// and dropped, but they must stay so the layout matches the native struct.
		/// </summary>
		public ulong BytesTotal;
		public ulong BytesTransferred;
		public uint FilesTotal;
		public uint FilesTransferred;
	}

	/// <ignore/>
	[StructLayout(LayoutKind.Sequential)]
	internal struct _BG_JOB_TIMES
	{
		public _FILETIME CreationTime;
		public _FILETIME ModificationTime;
		public _FILETIME TransferCompletionTime;
	}

	/// <ignore/>
	[StructLayout(LayoutKind.Sequential)]
	internal struct _BG_JOB_REPLY_PROGRESS
	{
		/// <summary>
		/// Filled by IBackgroundCopyJob2.GetReplyProgress, so these two fields must keep the native
		/// order.
		/// </summary>
		public ulong BytesTotal;
		public ulong BytesTransferred;
	}

	/// <summary>
	/// BG_AUTH_CREDENTIALS; its union holds BG_BASIC_CREDENTIALS, the only member BITS defines.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct _BG_AUTH_CREDENTIALS
	{
		/// <summary>
		/// Job.SetCredentials fills these four fields from a Credentials object and passes the
		/// struct by ref.
		/// </summary>
		public AuthenticationTarget Target;
		public AuthenticationScheme Scheme;
		/// <summary>
		/// Each string goes to BITS as a null-terminated UTF-16 pointer, and a null string becomes
		/// a null pointer.
		/// </summary>
		[MarshalAs(UnmanagedType.LPWStr)]
		public string UserName;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string Password;
	}
	#endregion

	#region Interfaces
	/// <ignore/>
	[ComImport, Guid("5CE34C0D-0DC9-4C1F-897C-DAA1B78CEE7C"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IBackgroundCopyManager
	{
		/// <summary>
		/// Job.Activate calls this and keeps the returned id in m_Id, which JobCollection later
		/// uses to match wrappers.
		/// </summary>
		void CreateJob([MarshalAs(UnmanagedType.LPWStr)] string DisplayName, JobType Type, out Guid pJobId, [MarshalAs(UnmanagedType.Interface)] out IBackgroundCopyJob ppJob);
		void GetJob(ref Guid jobID, [MarshalAs(UnmanagedType.Interface)] out IBackgroundCopyJob ppJob);
		/// <summary>
		/// JobCollection.Update passes 0, leaving out the all-users flag, so only the calling
		/// user's jobs are listed.
		/// </summary>
		void EnumJobs(uint dwFlags, [MarshalAs(UnmanagedType.Interface)] out IEnumBackgroundCopyJobs ppEnum);
	}

	/// <ignore/>
	[ComImport, Guid("1AF4F612-3B71-466F-8F58-7B6F73AC57AD"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IEnumBackgroundCopyJobs
	{
		/// <summary>
		/// This is declared with a single out element, so celt must be 1. The end of the list comes
		/// back as a success HRESULT with fetched set to 0, which is what ends the loop in Update.
		/// </summary>
		void Next(uint celt, [MarshalAs(UnmanagedType.Interface)] out IBackgroundCopyJob rgelt, out uint pceltFetched);
	}

	/// <ignore/>
	[ComImport, Guid("19C613A0-FCB8-4F28-81AE-897C3D078F81"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IBackgroundCopyError
	{
		void GetError(out BG_ERROR_CONTEXT pContext, out int pCode);
		void GetFile([MarshalAs(UnmanagedType.IUnknown)] out object pVal);
		/// <summary>
		/// JobError passes LCID &amp; 0xFFFF. For example, 0x0409 stays 0x0409. The returned text
		/// is copied into a managed string.
		/// </summary>
		void GetErrorDescription(uint LanguageId, [MarshalAs(UnmanagedType.LPWStr)] out string pErrorDescription);
		void GetErrorContextDescription(uint LanguageId, [MarshalAs(UnmanagedType.LPWStr)] out string pContextDescription);
	}

	/// <ignore/>
	[ComImport, Guid("37668D37-507E-4160-9316-26306D150B12"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IBackgroundCopyJob
	{
		void AddFileSet(uint cFileCount, IntPtr pFileSet);
		/// <summary>
		/// Called per file from Job.Activate, and afterwards from Job.AddFile for files added to an
		/// active job.
		/// </summary>
		void AddFile([MarshalAs(UnmanagedType.LPWStr)] string RemoteUrl, [MarshalAs(UnmanagedType.LPWStr)] string LocalName);
		void EnumFiles([MarshalAs(UnmanagedType.IUnknown)] out object pEnum);
		void Suspend();
		void Resume();
		void Cancel();
		void Complete();
		/// <summary>
		/// JobCollection.Find reads this id to reuse an existing wrapper or create a new one.
		/// </summary>
		void GetId(out Guid pVal);
		void GetType(out JobType pVal);
		void GetProgress(out _BG_JOB_PROGRESS pVal);
		void GetTimes(out _BG_JOB_TIMES pVal);
		void GetState(out JobState pVal);
		/// <summary>
		/// Job.Error calls this only in the Error or TransientError state.
		/// </summary>
		void GetError([MarshalAs(UnmanagedType.Interface)] out IBackgroundCopyError ppError);
		void GetOwner([MarshalAs(UnmanagedType.LPWStr)] out string pVal);
		void SetDisplayName([MarshalAs(UnmanagedType.LPWStr)] string Val);
		void GetDisplayName([MarshalAs(UnmanagedType.LPWStr)] out string pVal);
		void SetDescription([MarshalAs(UnmanagedType.LPWStr)] string Val);
		void GetDescription([MarshalAs(UnmanagedType.LPWStr)] out string pVal);
		void SetPriority(JobPriority Val);
		void GetPriority(out JobPriority pVal);
		/// <summary>
		/// The flags are taken as uint rather than BG_NOTIFY, so callers cast the combined enum
		/// value.
		/// </summary>
		void SetNotifyFlags(uint Val);
		void GetNotifyFlags(out uint pVal);
		/// <summary>
		/// Manager.Callback passes its Notification object here; the runtime's COM wrapper answers
		/// BITS's request for IBackgroundCopyCallback by the interface Guid.
		/// </summary>
		void SetNotifyInterface([MarshalAs(UnmanagedType.IUnknown)] object Val);
		void GetNotifyInterface([MarshalAs(UnmanagedType.IUnknown)] out object pVal);
		void SetMinimumRetryDelay(uint Seconds);
		void GetMinimumRetryDelay(out uint Seconds);
		void SetNoProgressTimeout(uint Seconds);
		void GetNoProgressTimeout(out uint Seconds);
		void GetErrorCount(out uint Errors);
		/// <summary>
		/// Job.ApplyProxySettings turns empty lists into null before this call.
		/// </summary>
		void SetProxySettings(ProxyUsage ProxyUsage, [MarshalAs(UnmanagedType.LPWStr)] string ProxyList, [MarshalAs(UnmanagedType.LPWStr)] string ProxyBypassList);
		void GetProxySettings(out ProxyUsage pProxyUsage, [MarshalAs(UnmanagedType.LPWStr)] out string pProxyList, [MarshalAs(UnmanagedType.LPWStr)] out string pProxyBypassList);
		void TakeOwnership();
	}

	/// <summary>
	/// BITS 1.5 job interface. A COM interface derived from another repeats the base methods, in
	/// their order, ahead of its own.
	/// </summary>
	[ComImport, Guid("54B50739-686F-45EB-9DFF-D6A9A0FAA9AF"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IBackgroundCopyJob2
	{
		void AddFileSet(uint cFileCount, IntPtr pFileSet);
		void AddFile([MarshalAs(UnmanagedType.LPWStr)] string RemoteUrl, [MarshalAs(UnmanagedType.LPWStr)] string LocalName);
		void EnumFiles([MarshalAs(UnmanagedType.IUnknown)] out object pEnum);
		void Suspend();
		void Resume();
		void Cancel();
		void Complete();
		void GetId(out Guid pVal);
		void GetType(out JobType pVal);
		void GetProgress(out _BG_JOB_PROGRESS pVal);
		void GetTimes(out _BG_JOB_TIMES pVal);
		void GetState(out JobState pVal);
		void GetError([MarshalAs(UnmanagedType.Interface)] out IBackgroundCopyError ppError);
		void GetOwner([MarshalAs(UnmanagedType.LPWStr)] out string pVal);
		void SetDisplayName([MarshalAs(UnmanagedType.LPWStr)] string Val);
		void GetDisplayName([MarshalAs(UnmanagedType.LPWStr)] out string pVal);
		void SetDescription([MarshalAs(UnmanagedType.LPWStr)] string Val);
		void GetDescription([MarshalAs(UnmanagedType.LPWStr)] out string pVal);
		void SetPriority(JobPriority Val);
		void GetPriority(out JobPriority pVal);
		void SetNotifyFlags(uint Val);
		void GetNotifyFlags(out uint pVal);
		void SetNotifyInterface([MarshalAs(UnmanagedType.IUnknown)] object Val);
		void GetNotifyInterface([MarshalAs(UnmanagedType.IUnknown)] out object pVal);
		void SetMinimumRetryDelay(uint Seconds);
		void GetMinimumRetryDelay(out uint Seconds);
		void SetNoProgressTimeout(uint Seconds);
		void GetNoProgressTimeout(out uint Seconds);
		void GetErrorCount(out uint Errors);
		void SetProxySettings(ProxyUsage ProxyUsage, [MarshalAs(UnmanagedType.LPWStr)] string ProxyList, [MarshalAs(UnmanagedType.LPWStr)] string ProxyBypassList);
		void GetProxySettings(out ProxyUsage pProxyUsage, [MarshalAs(UnmanagedType.LPWStr)] out string pProxyList, [MarshalAs(UnmanagedType.LPWStr)] out string pProxyBypassList);
		void TakeOwnership();
		/// <summary>
		/// This is the first method of the 1.5 interface itself; its slot comes right after the 32
		/// repeated base methods.
		/// </summary>
		void SetNotifyCmdLine([MarshalAs(UnmanagedType.LPWStr)] string Program, [MarshalAs(UnmanagedType.LPWStr)] string Parameters);
		void GetNotifyCmdLine([MarshalAs(UnmanagedType.LPWStr)] out string pProgram, [MarshalAs(UnmanagedType.LPWStr)] out string pParameters);
		void GetReplyProgress(out _BG_JOB_REPLY_PROGRESS pProgress);
		void GetReplyData(out IntPtr ppBuffer, out ulong pLength);
		void SetReplyFileName([MarshalAs(UnmanagedType.LPWStr)] string ReplyFileName);
		void GetReplyFileName([MarshalAs(UnmanagedType.LPWStr)] out string pReplyFileName);
		/// <summary>
		/// Job.SetCredentials reaches this through an as-cast. On a BITS without this interface the
		/// cast yields null, and BITSUnsupportedException is thrown.
		/// </summary>
		void SetCredentials(ref _BG_AUTH_CREDENTIALS credentials);
	}

	/// <summary>
	/// Implemented by the <see cref="Manager"/>; BITS calls it when a job is transferred, fails or
	/// changes.
	/// </summary>
	[ComImport, Guid("97EA99C7-0186-4AD4-8DF9-C5B4E0ED6B22"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IBackgroundCopyCallback
	{
		/// <summary>
		/// Notification wraps each of these three calls in try/catch and routes failures to
		/// Manager.HandleException, so no exception travels back into BITS.
		/// </summary>
		void JobTransferred([MarshalAs(UnmanagedType.Interface)] IBackgroundCopyJob pJob);
		void JobError([MarshalAs(UnmanagedType.Interface)] IBackgroundCopyJob pJob, [MarshalAs(UnmanagedType.Interface)] IBackgroundCopyError pError);
		/// <summary>
		/// Notification ignores dwReserved and reads Job.Error itself to fill the event arguments.
		/// </summary>
		void JobModification([MarshalAs(UnmanagedType.Interface)] IBackgroundCopyJob pJob, uint dwReserved);
	}
	#endregion
}
