/*
 * Runs download jobs end to end through the System.Net.BITS wrapper over the BackgroundCopyManager
 * shown in this document. Each test gets a fresh folder under the temp path, writes its sources
 * there and queues one job that copies each source to "copy of <name>" beside it. The test then
 * waits up to 30 seconds for a manager event. One test checks that a two-file transfer reaches the
 * local names only after Complete. The other checks that a missing source leaves the job in the
 * Error state with a description.
 */
using System;
using System.IO;
using System.Net.BITS;
using System.Threading;
using Xunit;

namespace DRAVEVIO.PCM.UpdateManager.Tests
{
    public class BitsTests : IDisposable
    {
        /// <summary>
        /// A GUID folder keeps runs apart. Dispose deletes it recursively, along with any leftover
        /// temporary files.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly Manager manager = new Manager();

        public BitsTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private Job StartJob(params string[] sources)
        {
            var job = new Job("Update Manager Download" + Guid.NewGuid(), JobType.Download);
            foreach (string source in sources)
                job.Files.Add(new System.Net.BITS.File(new Uri(Path.Combine(folder, source)).AbsoluteUri,
                    Path.Combine(folder, "copy of " + source)));
            job.EventsEnabled = true;
            manager.Jobs.Add(job);
            job.Activate();
            job.Resume();
            return job;
        }

        [Fact]
        public void TwoFileDownloadJobIsTransferredAndCompletedToItsLocalNames()
        {
            // The 200000-byte file takes four reads of the 65536-byte copy buffer: three full ones
            // (196608 bytes) and 3392 bytes. The 10-byte file takes one read. Fixed seeds make the
            // contents repeatable.
            var data = new[] { new byte[200000], new byte[10] };
            new Random(1).NextBytes(data[0]);
            new Random(2).NextBytes(data[1]);
            System.IO.File.WriteAllBytes(Path.Combine(folder, "a.bin"), data[0]);
            System.IO.File.WriteAllBytes(Path.Combine(folder, "b.bin"), data[1]);
            var transferred = new ManualResetEventSlim();
            JobState state = JobState.Queued;
            // The handler captures the state as it was when the notification fired, before
            // Complete changes it.
            manager.OnTransferred += (sender, e) => { state = e.Job.State; transferred.Set(); };

            Job job = StartJob("a.bin", "b.bin");

            Assert.True(transferred.Wait(30000));
            Assert.Equal(JobState.Transferred, state);
            // Until Complete runs, the bytes sit in "<local name>.<job id>.tmp", so the local name
            // must not exist yet.
            Assert.False(System.IO.File.Exists(Path.Combine(folder, "copy of a.bin")));
            // Complete moves each transferred temporary file onto its local name and drops the job
            // from the queue.
            job.Complete();
            Assert.Equal(data[0], System.IO.File.ReadAllBytes(Path.Combine(folder, "copy of a.bin")));
            Assert.Equal(data[1], System.IO.File.ReadAllBytes(Path.Combine(folder, "copy of b.bin")));
            Assert.Equal(JobState.Acknowledged, job.State);
        }

        [Fact]
        public void MissingSourceRaisesOnErrorWithTheJobInErrorState()
        {
            var failed = new ManualResetEventSlim();
            JobErrorEventArgs args = null;
            manager.OnError += (sender, e) => { args = e; failed.Set(); };

            // missing.bin is never written, so opening it fails while the job is Connecting. The
            // failure is recorded with the remote-file context, the job goes to Error, and
            // JobError is raised.
            Job job = StartJob("missing.bin");

            Assert.True(failed.Wait(30000));
            Assert.Same(job, args.Job);
            Assert.Equal(JobState.Error, job.State);
            // The description is the message of the exception that failed the open.
            Assert.NotEmpty(args.Error.Description);
        }
    }
}
