#region Namespace
using System;
using System.Collections;
using System.Collections.Generic;
#endregion

namespace System.Net.BITS
{
	using System.Net.BITS.Properties;

	/// <summary>
	/// The jobs of a <see cref="Manager"/>. It is safe to use from several threads, since BITS
	/// events arrive on their own.
	/// </summary>
	public sealed class JobCollection : IEnumerable<Job>
	{
		#region Fields
		private readonly Manager m_Manager;
		private readonly List<Job> m_Jobs = new List<Job>();
		#endregion

		internal JobCollection(Manager manager)
		{
			m_Manager = manager;
		}

		#region Properties
		/// <summary>
		/// The number of jobs in the collection.
		/// </summary>
		public int Count
		{
			get { lock (m_Jobs) return m_Jobs.Count; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Adds a new job to the manager, which is then able to <see cref="Job.Activate"/> it. A
		/// job belongs to one manager only.
		/// </summary>
		public void Add(Job job)
		{
			lock (m_Jobs)
			{
				if (job.Manager != null)
					throw new InvalidOperationException(Resources.JobInCollection);
				job.Manager = m_Manager;
				m_Jobs.Add(job);
			}
		}

		/// <summary>
		/// Reads the current user's jobs from BITS: a job not yet in the collection is added, and an
		/// active job that BITS no longer lists (completed or cancelled) is removed. Jobs not yet
		/// activated stay.
		/// </summary>
		[System.ComponentModel.Description("http://msdn.microsoft.com/library/default.asp?url=/library/en-us/bits/bits/ibackgroundcopymanager_enumjobs.asp")]
		public void Update()
		{
			IEnumBackgroundCopyJobs jobs;
			IBackgroundCopyJob bitsJob;
			uint fetched;
			List<Guid> listed = new List<Guid>();

			m_Manager.RequireBCM().EnumJobs(0, out jobs);
			for (jobs.Next(1, out bitsJob, out fetched); fetched == 1; jobs.Next(1, out bitsJob, out fetched))
			{
				listed.Add(Find(bitsJob).Id);
			}
			lock (m_Jobs)
			{
				m_Jobs.RemoveAll(delegate(Job job) { return job.IsActive && !listed.Contains(job.Id); });
			}
		}

		/// <summary>
		/// Cancels the jobs this manager activated that can still be cancelled, and empties the
		/// collection. Jobs of other applications that <see cref="Update"/> listed are left alone.
		/// </summary>
		public void CloseAllJobs()
		{
			Job[] jobs;
			lock (m_Jobs)
			{
				jobs = m_Jobs.ToArray();
				m_Jobs.Clear();
			}
			foreach (Job job in jobs)
			{
				if (job.IsOwned && job.CanCancel)
					job.Cancel();
			}
		}

		/// <summary>
		/// Returns the wrapper of a BITS job, adding a new one for a job not yet in the collection.
		/// </summary>
		internal Job Find(IBackgroundCopyJob bitsJob)
		{
			Guid id;
			bitsJob.GetId(out id);
			lock (m_Jobs)
			{
				Job job = m_Jobs.Find(delegate(Job j) { return j.IsActive && j.Id == id; });
				if (job == null)
				{
					job = new Job(m_Manager, bitsJob, id);
					m_Jobs.Add(job);
				}
				return job;
			}
		}

		/// <ignore/>
		public IEnumerator<Job> GetEnumerator()
		{
			lock (m_Jobs)
				return new List<Job>(m_Jobs).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
		#endregion
	}
}
