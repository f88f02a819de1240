/*
 * Appends text lines to log files kept in one folder, which defaults to a fixed path under the
 * common application data folder and is created at construction. Each write method builds a file
 * name, combines it with the current folder, opens the file in append mode, writes one line and
 * closes it, so no stream stays open between calls. ExceptionHandler writes through
 * LogMessage(string) and exposes LogFolder to its own callers.
 */
using System;
using System.IO;


namespace DRAVEVIO.PCM.UpdateManager.ExceptionHandler
{
    public class FileLogger
    {
        /// <summary>
        /// Log file folder
        /// </summary>
        private string _logFolder;

        public FileLogger()
        {
            // Directory.CreateDirectory also creates any missing parent folders, so the whole
            // nested path exists after this step.
            this._logFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"DRAVEVIO\PC Manager\Logs");
            if (!Directory.Exists(this._logFolder))
            {
                Directory.CreateDirectory(this._logFolder);
            }
        }

        public void LogMessage(string message)
        {
            // One file per local calendar day: month and day are padded to two digits, so month 3
            // gives "03" and the names sort by date.
            string fileName = "PCMUMCM_" + DateTime.Now.Year + DateTime.Now.Month.ToString("00") + DateTime.Now.Day.ToString("00") + ".log";
            string path = Path.Combine(_logFolder, fileName);
            StreamWriter streamWriter = null;
            try
            {
                // The append flag makes the writer create the file when it is absent and add to
                // its end otherwise.
                streamWriter = new StreamWriter(path, true);
                streamWriter.WriteLine(message);
            }
            finally
            {
                if (streamWriter != null)
                {
                    streamWriter.Close();
                }
            }
        }

        /// <summary>
        /// Log all execeptions to a specified file.
        /// </summary>
        /// <param name="message">String message to be written in to the file.</param>
        public void LogMessage(string fileName, string message)
        {
            string path = Path.Combine(_logFolder, fileName);
            StreamWriter streamWriter = null;
            try
            {
                streamWriter = new StreamWriter(path, true);
                streamWriter.WriteLine(message);
            }
            finally
            {
                if (streamWriter != null)
                {
                    streamWriter.Close();
                }
            }
        }

        /// <summary>
        /// Log all execeptions to a specified file.
        /// </summary>
        /// <param name="message">String message to be written in to the file.</param>
        public void LogValidateServerFileMessage(string message)
        {
            string fileName = "IXVATROCheckInstallServerLog_" + DateTime.Now.Year + DateTime.Now.Month.ToString("00") + DateTime.Now.Day.ToString("00") + ".log";
            string path = Path.Combine(_logFolder, fileName);
            StreamWriter streamWriter = null;
            try
            {
                streamWriter = new StreamWriter(path, true);
                streamWriter.WriteLine(message);
            }
            finally
            {
                if (streamWriter != null)
                {
                    streamWriter.Close();
                }
            }
        }

        public void LogSessionMessage(string message)
        {
            var date = DateTime.Now;
            // Names include seconds, so calls in different seconds create separate files, while
            // calls within the same second append to one file.
            var fileName = string.Format("IXVATROUpdateInstall_{0}.log", date.ToString("yyyyMMdd_HHmmss"));
            using (var streamWriter = new StreamWriter(Path.Combine(_logFolder, fileName), true))
            {
                streamWriter.WriteLine(message);
            }
        }

        /// <summary>
        /// Log file folder
        /// </summary>
        public string LogFolder
        {
            get { return _logFolder; }
            // Setting a new folder doesn't create it; the write methods need it to exist already.
            set { _logFolder = value; }
        }
    }
}
