/*
 * Code-behind for the settings page; its constructor only loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using HivModellingTool.Properties;

namespace HivModellingTool.Pages {
    public partial class SettingsPage : UserControl {
        public SettingsPage() {
            InitializeComponent();
        }
    }
}
