#region Namespace
using System;
using System.ComponentModel;
using System.Globalization;
#endregion

namespace System.Net.BITS
{
	/// <summary>
	/// <c>JobError</c> describes why a job failed: the error code, its text and the context in
	/// which it occurred (for example the remote file), read from BITS when it is created.
	/// </summary>
	[Description("http://msdn.microsoft.com/library/default.asp?url=/library/en-us/bits/bits/ibackgroundcopyerror.asp")]
	public sealed class JobError
	{
		#region Fields
		private readonly int m_HResult;
		private readonly string m_Description;
		private readonly string m_ContextDescription;
		#endregion

		internal JobError(IBackgroundCopyError error)
		{
			BG_ERROR_CONTEXT context;
			uint language = (uint)(CultureInfo.CurrentUICulture.LCID & 0xFFFF);
			error.GetError(out context, out m_HResult);
			error.GetErrorDescription(language, out m_Description);
			error.GetErrorContextDescription(language, out m_ContextDescription);
		}

		#region Properties
		/// <summary>
		/// The HRESULT of the error.
		/// </summary>
		public int HResult
		{
			get { return m_HResult; }
		}

		/// <summary>
		/// The text of the error.
		/// </summary>
		public string Description
		{
			get { return m_Description; }
		}

		/// <summary>
		/// The text of the context in which the error occurred.
		/// </summary>
		public string ContextDescription
		{
			get { return m_ContextDescription; }
		}
		#endregion
	}
}
