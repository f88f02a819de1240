using System.Windows;
using System.Windows.Media;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI
{
    /// <summary>
    /// Provides helper methods to obtain controls of the visual tree in MultiColumnTreeView
    /// </summary>
    public class MultiColumnTreeViewHelpers
    {
        #region Methods (3)

        // Public Methods (3) 

        /// <summary>
        /// Searches up the visual tree to find the first parent object of a dependency object based on the type.
        /// </summary>
        /// <typeparam name="T">T represents the specified type</typeparam>
        /// <param name="child">DependencyObject: The child element</param>
        /// <returns>The first parent element that matches the specified type.  If not matching type was found, null is retuned.</returns>
        public static T GetVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            // GetParent accepts only Visual or Visual3D elements, so a content element passed as
            // child throws.
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);

            //check if the parent matches the type we're looking for
            if (parentObject == null)
                return null;

            // The nearest ancestor wins, and the child itself is never tested.
            T parent = parentObject as T;
            if (parent != null)
                return parent;
            else
                return GetVisualParent<T>(parentObject);
        }

        /// <summary>
        /// Searches down the visual tree to find the first child based on the type.  If a child of the matching type 
        /// is not found the method attempts to find the child in the child's children.
        /// </summary>
        /// <typeparam name="T">T: Represents the child type</typeparam>
        /// <param name="parent">DependencyObject object representing the parent</param>
        /// <returns>The child object that matches the specified type.  Null is returned if a matching type is not found.</returns>
        public static T GetVisualChild<T>(DependencyObject parent) where T : Visual
        {
            T child = default(T);

            // The search is depth-first in child order, so the first match returned may be a deep
            // descendant of an earlier child and not a shallower node of a later one.
            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                // The direct cast assumes every child is a Visual; a Visual3D child would throw.
                Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                {
                    child = GetVisualChild<T>(v);
                }
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }


        /// <summary>
        /// A depth-first search for the first FrameworkElement of type T whose Name matches
        /// exactly; it returns null when none is found, and non-FrameworkElement children and their
        /// subtrees are skipped.
        /// </summary>
        public static T GetVisualChild<T>(FrameworkElement obj, string name) where T : FrameworkElement
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                FrameworkElement child = VisualTreeHelper.GetChild(obj, i) as FrameworkElement;
                if (child != null && child is T && child.Name == name)
                {
                    return (T)child;
                }

                if (child != null)
                {
                    T childOfChild = GetVisualChild<T>(child, name);
                    // The recursion only returns a match with this name, so the repeated name
                    // check never changes the result.
                    if (childOfChild != null && childOfChild.Name == name)
                    {
                        return childOfChild;
                    }
                }
            }
            return null;
        }

        #endregion Methods
    }
}
