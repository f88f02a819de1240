namespace System.Net.BITS
{
	using System.Runtime.InteropServices;
	using System.Text;

	/// <summary>
	/// Wrapper over Windows SID API
	/// </summary>
	internal static class SID
	{	
		private const int NoError = 0;
		private const int ErrorInsufficientBuffer = 122;

		private enum SidType : int
		{
			SidTypeUser = 1,
			SidTypeGroup,
			SidTypeDomain,
			SidTypeAlias,
			SidTypeWellKnownGroup,
			SidTypeDeletedAccount,
			SidTypeInvalid,
			SidTypeUnknown,
			SidTypeComputer 
		}

		[DllImport(@"advapi32.dll")]
		static extern bool ConvertStringSidToSid(string sidString, out IntPtr sid);

		[DllImport(@"advapi32.dll", SetLastError=true, CharSet=CharSet.Auto)]
		static extern bool LookupAccountSid(string systemName, IntPtr sid, StringBuilder name, ref long nameSize, StringBuilder domain, ref long domainSize, out SidType snu);

		internal static string  GetName(string stringSID)
		{
			StringBuilder userSB = new StringBuilder(256);
			StringBuilder domainSB = new StringBuilder(256);
			// The sizes are passed by reference so LookupAccountSid can report the lengths it
			// wrote or needs. Both sizes match the 256-character buffers.
			long userSize = 256, domainSize = 256;
			IntPtr sid;
			SidType snu;

			if (!ConvertStringSidToSid(stringSID, out sid))
				return string.Empty;

			if (!LookupAccountSid(string.Empty, sid, userSB, ref userSize, domainSB, ref domainSize, out snu))
				return string.Empty;

			string user = userSB.ToString();
			string domain = domainSB.ToString();
			return string.Format(@"{0}\{1}", domain, user);
		}
	}
}
