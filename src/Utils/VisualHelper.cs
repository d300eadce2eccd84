using System.Windows;
using System.Windows.Media;

namespace HivModellingTool.Utils
{
    public static class VisualHelper
    {
        /// <summary>
        /// Searches the visual tree below parent, depth first, for the first T whose Name is
        /// childName. Returns null when there is none.
        /// </summary>
        public static T FindChild<T>(DependencyObject parent, string childName) where T : DependencyObject
        {
            if (parent == null)
            {
                return null;
            }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                var element = child as FrameworkElement;
                if (child is T && element != null && element.Name == childName)
                {
                    return (T)child;
                }

                var found = FindChild<T>(child, childName);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }
    }
}
