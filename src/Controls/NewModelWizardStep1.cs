/*
 * Builds the first page of the new-model wizard from its XAML markup; its only code-behind is the
 * constructor calling InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using FirstFloor.ModernUI.Presentation;
using HivModellingTool.ViewModels;
using Microsoft.Win32;
using OfficeOpenXml;
using OxyPlot.Wpf;

namespace HivModellingTool.Controls
{
    /// <summary>
    /// Interaction logic for NewModelWizardStep1.xaml
    /// </summary>
    public partial class NewModelWizardStep1
    {
        public NewModelWizardStep1()
        {
            InitializeComponent();
        }
    }
}
