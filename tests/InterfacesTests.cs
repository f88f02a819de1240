/*
 * Checks how ProductList reads and writes its file. A missing or malformed file reads back as null
 * rather than throwing. Serialize blocks while another thread holds the named serialization mutex,
 * and writes the file only after that thread releases it. MakeList supplies a small list for the
 * save test to write.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces;
using Xunit;

namespace DRAVEVIO.PCM.UpdateManager.Tests
{
    public class InterfacesTests
    {
        /// <summary>
        /// Builds a ProductList holding one ConnPackList for ToolA with a single 64-bit compatible
        /// connpack, so Serialize has real content to write.
        /// </summary>
        private static ProductList MakeList()
        {
            var list = new ConnPackList { ProductName = "ToolA" };
            list.Add(new ConnPack("ARCH", "10.2") { Is64BitCompatible = true });
            var products = new ProductList();
            products.Add(list);
            return products;
        }

        [Fact]
        public void ProductListMissingOrDamagedFileReadsAsNull()
        {
            // A new GUID name means the file does not exist yet, so the first Deserialize covers
            // the missing-file case.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            Assert.Null(ProductList.Deserialize(file));
            // The unclosed element makes the XML unparsable, which covers the damaged-file case.
            File.WriteAllText(file, "<ConnPackConfiguration><broken");
            try
            {
                Assert.Null(ProductList.Deserialize(file));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ProductListSaveWaitsForTheNamedMutex()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            using (var held = new ManualResetEventSlim())
            using (var release = new ManualResetEventSlim())
            {
                // The holder thread both takes and releases the mutex, because a Mutex must be
                // released by the thread that owns it.
                var holder = new Thread(() =>
                {
                    using (var mutex = new Mutex(false, Definitions.SerializationMutexName))
                    {
                        mutex.WaitOne();
                        held.Set();
                        release.Wait();
                        mutex.ReleaseMutex();
                    }
                });
                holder.Start();
                // Waiting until the mutex is held keeps the save from taking it first.
                held.Wait();

                Task save = Task.Run(() => ProductList.Serialize(file, MakeList()));
                // If the save has not finished after 500 ms and no file exists, Serialize is
                // blocked on the mutex rather than writing.
                Assert.False(save.Wait(500));
                Assert.False(File.Exists(file));

                release.Set();
                Assert.True(save.Wait(5000));
                Assert.True(File.Exists(file));
                holder.Join();
            }
            File.Delete(file);
        }
    }
}
