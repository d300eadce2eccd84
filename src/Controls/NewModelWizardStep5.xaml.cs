using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace HivModellingTool.Controls
{
    /// <summary>
    /// Interaction logic for NewModelWizardStep5.xaml
    /// </summary>
    public partial class NewModelWizardStep5 : UserControl
    {
        public NewModelWizardStep5()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Forumla pane scrollviewer needs to be scrolled outside of the widget
        /// </summary>
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Only valid when this handler is attached to a ScrollViewer.
            ScrollViewer scv = (ScrollViewer)sender;
            // A wheel Delta of 120 moves the content up 120 units.
            scv.ScrollToVerticalOffset(scv.VerticalOffset - e.Delta);
            // Stops child controls from also handling the wheel event.
            e.Handled = true;
        }
    }
}
