using System.Windows.Forms;

namespace TemplateEditor
{
    /// <summary>
    /// Helpers for walking the control tree.
    /// </summary>
    public static class UIUtil
    {
        /// <summary>
        /// The nearest parent (not the control itself) of type T, or null.
        /// </summary>
        public static T FindFirstAncestor<T>(Control control) where T : Control
        {
            for (Control parent = control.Parent; parent != null; parent = parent.Parent)
            {
                T found = parent as T;
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
