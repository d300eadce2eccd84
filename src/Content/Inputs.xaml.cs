/*
 * Code-behind for the inputs view. Its one working handler makes the mouse wheel scroll the
 * hosting ScrollViewer directly.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace HivModellingTool.Content
{
    public partial class Inputs
    {
        public Inputs()
        {
            InitializeComponent();
        }
        
        private void DataGrid_InitializingNewItem(object sender, InitializingNewItemEventArgs e)
        {
        }

        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrollViewer = (ScrollViewer)sender;
            // A positive delta (usually 120 per notch upward) lowers the offset and scrolls up.
            // Marking the event handled keeps inner controls from scrolling as well.
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
            e.Handled = true;
        }
    }
}
