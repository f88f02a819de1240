#region Namespace
using System;
using System.ComponentModel;
#endregion

namespace System.Net.BITS
{
	/// <summary>
	/// The type of transfer a job performs (BG_JOB_TYPE).
	/// </summary>
	[Description("http://msdn.microsoft.com/library/default.asp?url=/library/en-us/bits/bits/bg_job_type.asp")]
	public enum JobType
	{
		/// <ignore/>
		Download = 0,
		/// <ignore/>
		Upload = 1,
		/// <ignore/>
		UploadReply = 2
	}

	/// <summary>
	/// The state of a job (BG_JOB_STATE).
	/// </summary>
	[Description("http://msdn.microsoft.com/library/default.asp?url=/library/en-us/bits/bits/bg_job_state.asp")]
	public enum JobState
	{
		/// <ignore/>
		Queued = 0,
		/// <ignore/>
		Connecting = 1,
		/// <ignore/>
		Transferring = 2,
		/// <ignore/>
		Suspended = 3,
		/// <ignore/>
		Error = 4,
		/// <ignore/>
		TransientError = 5,
		/// <ignore/>
		Transferred = 6,
		/// <ignore/>
		Acknowledged = 7,
		/// <ignore/>
		Cancelled = 8
	}

	/// <summary>
	/// The priority of a job (BG_JOB_PRIORITY); Foreground is the highest.
	/// </summary>
	[Description("http://msdn.microsoft.com/library/default.asp?url=/library/en-us/bits/bits/bg_job_priority.asp")]
	public enum JobPriority
	{
		/// <ignore/>
		Foreground = 0,
		/// <ignore/>
		High = 1,
		/// <ignore/>
		Normal = 2,
		/// <ignore/>
		Low = 3
	}

	/// <summary>
	/// How a job finds its proxy (BG_JOB_PROXY_USAGE).
	/// </summary>
	[Description("http://msdn.microsoft.com/library/default.asp?url=/library/en-us/bits/bits/bg_job_proxy_usage.asp")]
	public enum ProxyUsage
	{
		/// <ignore/>
		Preconfig = 0,
		/// <ignore/>
		NoProxy = 1,
		/// <ignore/>
		Override = 2,
		/// <ignore/>
		AutoDetect = 3
	}

	/// <summary>
	/// Whom credentials are for (BG_AUTH_TARGET).
	/// </summary>
	public enum AuthenticationTarget
	{
		/// <ignore/>
		Server = 1,
		/// <ignore/>
		Proxy = 2
	}

	/// <summary>
	/// The authentication scheme of credentials (BG_AUTH_SCHEME).
	/// </summary>
	public enum AuthenticationScheme
	{
		/// <ignore/>
		Basic = 1,
		/// <ignore/>
		Digest = 2,
		/// <ignore/>
		Ntlm = 3,
		/// <ignore/>
		Negotiate = 4,
		/// <ignore/>
		Passport = 5
	}

	/// <summary>
	/// The installed BITS version. Each value is the version of the service's QMgr.dll (major * 10
	/// + minor), so versions compare in order; Unknown means no QMgr.dll was found.
	/// </summary>
	[Description("http://msdn.microsoft.com/library/default.asp?url=/library/en-us/bits/bits/determining_the_version_of_bits_on_a_computer.asp")]
	public enum BITSVersion
	{
		/// <ignore/>
		Unknown = 0,
		/// <ignore/>
		Version10 = 60,
		/// <ignore/>
		Version12 = 62,
		/// <ignore/>
		Version15 = 65,
		/// <ignore/>
		Version20 = 66,
		/// <ignore/>
		Version25 = 67,
		/// <ignore/>
		Version30 = 70,
		/// <ignore/>
		Version40 = 75,
		/// <ignore/>
		Version50 = 77,
		/// <ignore/>
		Version101 = 78
	}
}
