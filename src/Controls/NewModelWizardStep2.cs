/*
 * Builds the second wizard page from XAML and scrolls its ScrollViewer by the raw mouse-wheel
 * delta.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using FirstFloor.ModernUI.Presentation;
using HivModellingTool.ViewModels;
using Microsoft.Win32;
using OfficeOpenXml;
using OxyPlot.Wpf;

namespace HivModellingTool.Controls
{
    /// <summary>
    /// Interaction logic for NewModelWizardStep2.xaml
    /// </summary>
    public partial class NewModelWizardStep2
    {
        public NewModelWizardStep2()
        {
            InitializeComponent();
		}

		private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			ScrollViewer scv = (ScrollViewer)sender;
			// Subtracting Delta makes a wheel-up (positive delta) scroll toward the top. Marking
			// the event handled stops the tunnelling event from reaching child controls.
			scv.ScrollToVerticalOffset(scv.VerticalOffset - e.Delta);
			e.Handled=true;
		}
    }
}
