#region Namespace
using System;
#endregion

namespace System.Net.BITS
{
	using System.Net.BITS.Properties;

	/// <summary>
	/// A file of a job: the remote URL it comes from and the full local path it goes to.
	/// </summary>
	public class File
	{
		#region Fields
		private readonly string m_RemoteName;
		private readonly string m_LocalName;
		private FileCollection m_Collection;
		#endregion

		/// <ignore/>
		public File(string remoteName, string localName)
		{
			m_RemoteName = remoteName;
			m_LocalName = localName;
		}

		#region Properties
		/// <ignore/>
		public string RemoteName
		{
			get { return m_RemoteName; }
		}

		/// <ignore/>
		public string LocalName
		{
			get { return m_LocalName; }
		}

		/// <summary>
		/// The collection that holds the file; a file belongs to one job only.
		/// </summary>
		internal FileCollection Collection
		{
			get { return m_Collection; }
			set { m_Collection = value; }
		}
		#endregion

		/// <ignore/>
		public override string ToString()
		{
			return string.Format(Resources.FileToStringFormat, m_RemoteName, m_LocalName);
		}
	}
}
