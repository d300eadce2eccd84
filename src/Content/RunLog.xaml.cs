/*
 * Code-behind for the run log view. It scrolls the log box to its end on every text change, so the
 * newest lines stay visible.
 */
using System.Windows.Controls;

namespace HivModellingTool.Content
{
    /// <summary>
    /// Interaction logic for RunLog.xaml
    /// </summary>
    public partial class RunLog
    {
        public RunLog()
        {
            InitializeComponent();
        }

        private void tbRunLog_TextChanged(object sender, TextChangedEventArgs e)
        {
            tbRunLog.ScrollToEnd();
        }
    }
}
