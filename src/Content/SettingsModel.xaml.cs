/*
 * Code-behind for the model settings view; it only loads its markup.
 */
using System.Windows.Controls;

namespace HivModellingTool.Content
{
    public partial class SettingsModel
    {
        public SettingsModel()
        {
            InitializeComponent();
        }
    }
}
