using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace DRAVEVIO.PCM.UpdateManager.Tests
{
    /// <summary>
    /// Closes every Windows Forms window (message boxes included, or only those) that opens while
    /// it lives, so a job that shows a message does not wait for a user; records each window's text.
    /// </summary>
    public sealed class DialogCloser : IDisposable
    {
        private readonly List<string> mShown = new List<string>();
        private readonly bool mCloseEveryWindow;
        private volatile bool mStop;
        private readonly Thread mThread;

        public DialogCloser(bool closeEveryWindow = true)
        {
            mCloseEveryWindow = closeEveryWindow;
            mThread = new Thread(CloseLoop) { IsBackground = true };
            mThread.Start();
        }

        /// <summary>Caption and text of each window closed, as "caption: text".</summary>
        public IList<string> Shown
        {
            get { lock (mShown) { return mShown.ToList(); } }
        }

        private void CloseLoop()
        {
            while (!mStop)
            {
                Thread.Sleep(100);
                try
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                    {
                        // Mono's message box keeps its text in a private field.
                        FieldInfo textField = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        if (textField == null && !mCloseEveryWindow) continue;
                        lock (mShown)
                        {
                            mShown.Add(form.Text + ": " + (textField == null ? string.Empty : textField.GetValue(form)));
                        }
                        form.BeginInvoke((Action)form.Close);
                    }
                }
                catch (InvalidOperationException)
                {
                    // The form list changed while it was read, or a form was not ready; next round.
                }
            }
        }

        public void Dispose()
        {
            mStop = true;
            mThread.Join();
        }
    }
}
