#region Namespace
using System;
using System.Collections;
using System.Collections.Generic;
#endregion

namespace System.Net.BITS
{
	using System.Net.BITS.Properties;

	/// <summary>
	/// The files of a <see cref="Job"/>; each local name appears once.
	/// </summary>
	public sealed class FileCollection : IEnumerable<File>
	{
		#region Fields
		private readonly Job m_Job;
		private readonly List<File> m_Files = new List<File>();
		#endregion

		internal FileCollection(Job job)
		{
			m_Job = job;
		}

		/// <ignore/>
		public int Count
		{
			get { return m_Files.Count; }
		}

		/// <summary>
		/// Adds a file to the job; an active job hands it to BITS at once.
		/// </summary>
		[System.ComponentModel.Description("http://msdn.microsoft.com/library/default.asp?url=/library/en-us/bits/bits/ibackgroundcopyjob_addfile.asp")]
		public void Add(File file)
		{
			if (file.Collection != null)
				throw new InvalidOperationException(Resources.FileInCollection);
			foreach (File existing in m_Files)
			{
				if (string.Equals(existing.LocalName, file.LocalName, StringComparison.OrdinalIgnoreCase))
					throw new ArgumentException(string.Format(Resources.FileUniqueFormat, file.LocalName), "file");
			}
			m_Job.AddFile(file);
			file.Collection = this;
			m_Files.Add(file);
		}

		/// <ignore/>
		public IEnumerator<File> GetEnumerator()
		{
			return m_Files.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
