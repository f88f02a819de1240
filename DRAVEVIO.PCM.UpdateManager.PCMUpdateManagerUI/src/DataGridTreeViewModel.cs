/*
 * Models one node of a checkable tree shown in a data grid and keeps each node's three-state check
 * in step with its descendants and ancestors. Setting IsChecked pushes the value down to every
 * descendant through ChangeIsChecked and raises the change. It then walks the parent chain, giving
 * each ancestor the same value when all of its visible-checkbox children agree, and null
 * otherwise. Nodes are linked both ways: the child stores its parent and the parent's Children
 * holds the child. Nodes whose checkbox is not Visible are skipped when states are pushed to them
 * and are ignored when ancestors work out theirs.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI
{
    public class DataGridTreeViewModel : INotifyPropertyChanged
    {
        private bool? _isChecked = false;
        private bool _isExpanded;
        private bool _disabledStyle = false;
        private DataGridTreeViewModel _parent;
        private ObservableCollection<DataGridTreeViewModel> _children;
        /// <summary>
        /// The default is Visible, the zero value of Visibility, so a new node takes part in check
        /// propagation until it is hidden.
        /// </summary>
        private Visibility _checkBoxVisibility;
        private bool _checkBoxEnabled = true;
        private string _text = "";
        /// <summary>
        /// This also defaults to Visible, because no constructor sets it.
        /// </summary>
        private Visibility _nodeVisibility;
        private object _tag;

        #region Properties

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (_isExpanded != value)
                {
                    _isExpanded = value;
                    NotifyPropertyChanged("IsExpanded");
                }
            }
        }

        //this is to retrieve the parent node
        public DataGridTreeViewModel Parent
        {
            get { return _parent; }
        }

        public bool? IsChecked
        {
            get { return _isChecked; }
            set
            {
                // The node stores its own value even when its checkbox is hidden. Only descendants
                // and ancestors go through ChangeIsChecked, which skips hidden nodes.
                _isChecked = value;

                // Descendants are updated before the ancestors are re-evaluated, so the
                // parent-chain walk compares against children that are already current.
                SetIsCheckedForChildren(value);

                NotifyPropertyChanged("IsChecked");

                // For example, take a parent with two visible children where one is true. Setting
                // the other to true makes them agree, so the parent becomes true. Setting it to
                // false gives the parent null.
                SetIsCheckedForParents(value);
            }
        }

        public bool DisabledStyle
        {
            get { return _disabledStyle; }
            set
            {
                if (_disabledStyle != value)
                {
                    _disabledStyle = value;
                    NotifyPropertyChanged("DisabledStyle");
                }
            }
        }

        public Visibility CheckBoxVisibility
        {
            get { return _checkBoxVisibility; }
            set
            {
                _checkBoxVisibility = value;
                NotifyPropertyChanged("CheckBoxVisibility");
            }

        }

        public bool CheckBoxEnabled
        {
            get { return _checkBoxEnabled; }
            set
            {
                _checkBoxEnabled = value;
                NotifyPropertyChanged("CheckBoxEnabled");
            }
        }

        public ObservableCollection<DataGridTreeViewModel> Children
        {
            get { return _children; }
        }

        public bool IsRootNode
        {
            // Only a node with no parent counts as a root. This covers nodes built with the
            // parameterless constructor that were never passed to AddChild.
            get { return _parent == null; }
        }

        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                NotifyPropertyChanged("Text");
            }
        }

        public Visibility NodeVisibility
        {
            get { return _nodeVisibility; }
            set
            {
                if (_nodeVisibility != value)
                {
                    _nodeVisibility = value;
                    NotifyPropertyChanged("NodeVisibility");
                }
            }
        }

        public object Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        #endregion

        #region Constructor

        public DataGridTreeViewModel()
        {
            _isChecked = false;
            _children = new ObservableCollection<DataGridTreeViewModel>();
            _checkBoxEnabled = true;
            _text = "";
            _parent = null;
        }

        public DataGridTreeViewModel(DataGridTreeViewModel parentNode)
        {
            _isChecked = false;
            _children = new ObservableCollection<DataGridTreeViewModel>();
            _checkBoxEnabled = true;
            _text = "";

            // A root must be built with the parameterless constructor instead.
            if (parentNode == null)
                throw new System.ArgumentNullException("parentNode", "The new parent node can not be null");

            _parent = parentNode;
            // The node joins the parent's Children directly. Unlike AddChild, this does not
            // recompute the parent's check state.
            _parent._children.Add(this);
        }

        #endregion

        #region Methods
        //This method used to Add the child node to current node
        public void AddChild(DataGridTreeViewModel childNode)
        {
            _children.Add(childNode);
            childNode._parent = this;
            bool? isChecked;
            // Hidden-checkbox children count as agreeing. For example, children {true, hidden
            // false} give true, visible {true, false} give null, and visible {false, false} give
            // false. The collection is never empty here, because the new child was just added.
            if (_children.All(child => child.IsChecked == true || child.CheckBoxVisibility != Visibility.Visible))
            {
                isChecked = true;
            }
            else if (_children.Any(child => child.IsChecked != false && child.CheckBoxVisibility == Visibility.Visible))
            {
                isChecked = null;
            }
            else
            {
                isChecked = false;
            }
            // This node takes the computed state only if its own checkbox is visible. The
            // ancestors are then re-evaluated against that same state.
            ChangeIsChecked(isChecked);
            SetIsCheckedForParents(isChecked);
        }

        public void AddChildren(IEnumerable<DataGridTreeViewModel> childrenNode)
        {
            foreach (DataGridTreeViewModel child in childrenNode)
            {
                // Each child triggers its own recomputation and parent walk, so the final state
                // reflects all the children added.
                AddChild(child);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged == null)
                return;
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        // this is used to set the ischecked of node
        private void ChangeIsChecked(bool? isChecked)
        {
            // Only the field is written, not the IsChecked setter, so this never starts a new
            // round of propagation. Hidden nodes keep whatever value they had.
            if (CheckBoxVisibility == Visibility.Visible)
            {
                _isChecked = isChecked;
                NotifyPropertyChanged("IsChecked");
            }
        }

        // this is used to set the check state for Node
        private void SetIsCheckedForChildren(bool? isChecked)
        {
            // Setting same to child node.
            foreach (DataGridTreeViewModel child in _children)
            {
                SetIsCheckedForChildren(child, isChecked);
            }
        }

        private void SetIsCheckedForChildren(DataGridTreeViewModel parent, bool? isChecked)
        {
            foreach (DataGridTreeViewModel child in parent._children)
            {
                SetIsCheckedForChildren(child, isChecked);
            }
            // This is post-order: deeper descendants are set before the node that contains them.
            parent.ChangeIsChecked(isChecked);
        }

        private void SetIsCheckedForParents(bool? isChecked)
        {
            DataGridTreeViewModel parentNode = Parent;
            while (parentNode != null)
            {
                // Every level is compared with the value being propagated, not with the level
                // below. For example, pushing false up past a sibling that is true makes the
                // parent null. The grandparent then also sees a child that is not false and
                // becomes null.
                if (parentNode.Children.All(child => child.IsChecked == isChecked || child.CheckBoxVisibility != Visibility.Visible))
                {
                    parentNode.ChangeIsChecked(isChecked);
                }
                else
                {
                    parentNode.ChangeIsChecked(null);
                }
                // The walk ends after the root, whose Parent is null.
                parentNode = parentNode.Parent;
            }
        }

        #endregion
    }
}
