#region Namespace
using System;
using System.ComponentModel;
#endregion

namespace System.Net.BITS
{
	/// <summary>
	/// A user name and password for the server or the proxy of a job; see
	/// <see cref="Job.SetCredentials"/>.
	/// </summary>
	[Description("http://msdn.microsoft.com/library/default.asp?url=/library/en-us/bits/bits/bg_auth_credentials.asp")]
	public class Credentials
	{
		/// <ignore/>
		public AuthenticationTarget Target { get; set; }

		/// <ignore/>
		public AuthenticationScheme Scheme { get; set; }

		/// <ignore/>
		public string UserName { get; set; }

		/// <ignore/>
		public string Password { get; set; }
	}
}
