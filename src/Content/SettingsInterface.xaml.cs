/*
 * Code-behind for the interface settings view; it only loads its markup.
 */
using System.Windows.Controls;

namespace HivModellingTool.Content
{
    public partial class SettingsInterface
    {
        public SettingsInterface()
        {
            InitializeComponent();
        }
    }
}
