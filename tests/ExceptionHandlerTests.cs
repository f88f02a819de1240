using System;
using System.IO;
using DRAVEVIO.PCM.UpdateManager.ExceptionHandler;
using Xunit;

namespace DRAVEVIO.PCM.UpdateManager.Tests
{
    public class ExceptionHandlerTests
    {
        [Fact]
        public void LogMessageWritesOneLineWithTheExceptionToTheLogFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            try
            {
                var handler = new ExceptionHandler.ExceptionHandler { LogFolder = folder };
                handler.LogMessage(new InvalidOperationException("boom"), "Source.Method", "It failed", ErrorSeverity.High);

                string[] files = Directory.GetFiles(folder, "PCMUMCM_*.log");
                string text = File.ReadAllText(Assert.Single(files));
                Assert.Contains("Source.Method  It failed", text);
                Assert.Contains("InvalidOperationException: boom", text);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
