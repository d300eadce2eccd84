/*
 * Code-behind for the welcome page, which only loads its XAML content.
 */
using System.Windows;
using System.Windows.Controls;

namespace HivModellingTool.Pages {
    public partial class WelcomePage : UserControl {
        public WelcomePage()
        {
            InitializeComponent();
        }
    }
}
