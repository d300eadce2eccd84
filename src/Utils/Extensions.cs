/*
 * Extension helpers: one copies a sequence into a HashSet, the other finds the templated parent of
 * an element's nearest logical ancestor.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace HivModellingTool.Utils
{
    public static class Extensions
    {
        public static HashSet<T> ToHashSet<T>(this IEnumerable<T> source)
        {
            return new HashSet<T>(source);
        }

        public static T GetTemplatedParent<T>(this FrameworkElement o) where T: DependencyObject
        {
            DependencyObject depObj = o;
            DependencyObject parent = null;
            // Visual parents are followed only until some ancestor has a logical parent, and that
            // parent, not the element itself, supplies the result.
            while (depObj != null && (parent = LogicalTreeHelper.GetParent(depObj)) == null)
            {
                depObj = VisualTreeHelper.GetParent(depObj);
            }

            var fe = parent as FrameworkElement;

            if (fe == null)
            {
                return null;
            }

            return fe.TemplatedParent as T;
        }
    }
}
