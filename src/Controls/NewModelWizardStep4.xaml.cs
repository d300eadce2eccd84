/*
 * Code-behind for a user control whose constructor only loads the content defined in its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace HivModellingTool.Controls
{
    /// <summary>
    /// Interaction logic for NewModelWizardStep4.xaml
    /// </summary>
    public partial class NewModelWizardStep4 : UserControl
    {
        public NewModelWizardStep4()
        {
            InitializeComponent();
        }
    }
}
