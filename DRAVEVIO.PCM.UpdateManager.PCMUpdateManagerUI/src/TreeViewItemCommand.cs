using System;
using System.Windows.Input;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI
{
    /// <summary>
    /// A command implementation for use by TreeView items.
    /// </summary>
    public class TreeViewItemCommand : ICommand
    {
        #region Fields (1)

        /// <summary>
        /// Every Execute call is forwarded to this delegate; the constructor does not check it for
        /// null.
        /// </summary>
        private Action<object> _treeViewItemChanged;

        #endregion Fields

        #region Events (1)

        /// <summary>
        /// 当出现影响是否应执行该命令的更改时发生。
        /// Occurs when changes occur that affect whether or not the command should execute.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        #endregion Events

        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of the <see cref="TreeViewItemCommand"/> class.
        /// </summary>
        /// <param name="treeViewItemChanged">
        /// The track selection changed function.	
        /// </param>
        public TreeViewItemCommand(Action<object> treeViewItemChanged)
        {
            this._treeViewItemChanged = treeViewItemChanged;
        }

        #endregion Constructors

        #region Methods (2)

        // Public Methods (2) 

        /// <summary>
        /// Determines whether this instance can execute the specified parameter.
        /// </summary>
        /// <param name="parameter">
        /// The parameter.
        /// </param>
        /// <returns>
        /// true if this instance can execute the specified parameter; otherwise, false.
        /// </returns>
        public bool CanExecute(Object parameter)
        {
            // Always executable, so CanExecuteChanged is never raised.
            return true;
        }

        /// <summary>
        /// Executes the specified parameter.
        /// </summary>
        /// <param name="parameter">
        /// The parameter.
        /// </param>
        public void Execute(Object parameter)
        {
            // A null delegate throws NullReferenceException at this point, not at construction.
            _treeViewItemChanged(parameter);
        }
        #endregion Methods
    }
}
