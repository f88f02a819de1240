/*
 * Carries install progress data. One class holds a status text for a single InstallCommand; the
 * other holds the full command list, the completed and current commands, and two counters. Both
 * are plain property holders with no checks, so nothing ties the counts to the list length or
 * makes the commands members of the list.
 */
using System.Collections.Generic;
using DRAVEVIO.PCM.UpdateManager.SolleLix.CommandBuilders;

namespace DRAVEVIO.PCM.UpdateManager.SolleLix.Utility
{
    public class InstallCommandEventArgs
    {
        private string _status;
        public string Status
        {
            get { return _status; }
            set { _status = value; }
        }

        private InstallCommand _command;
        public InstallCommand Command
        {
            get { return _command; }
            set { _command = value; }
        }
    }

    public class MultiFileInstallCommandEventArgs
    {
        private List<InstallCommand> _allCommands;
        private InstallCommand _completedCommand;
        private InstallCommand _currentCommand;
        private int _installCompletedCount;
        private int _totalUpdatesCount;

        public List<InstallCommand> AllCommands
        {
            get { return _allCommands; }
            set { _allCommands = value; }
        }

        public InstallCommand CompletedCommand
        {
            get { return _completedCommand; }
            set { _completedCommand = value; }
        }

        public InstallCommand CurrentCommand
        {
            get { return _currentCommand; }
            set { _currentCommand = value; }
        }

        /// <summary>
        /// Together with TotalUpdatesCount this gives a progress ratio; for example, 3 completed of
        /// 5 total is 60 percent.
        /// </summary>
        public int InstallCompletedCount
        {
            get { return _installCompletedCount; }
            set { _installCompletedCount = value; }
        }

        public int TotalUpdatesCount
        {
            get { return _totalUpdatesCount; }
            set { _totalUpdatesCount = value; }
        }
    }
}
