/*
 * Builds the advanced inputs view from its XAML markup, calling InitializeComponent when the
 * control is constructed.
 */
using System.Windows;
using System.Windows.Controls;

using HivModellingTool.ViewModels;

namespace HivModellingTool.Content
{
    /// <summary>
	/// Interaction logic for AdvancedInputs.xaml
	/// </summary>
	public partial class AdvancedInputs
	{
		public AdvancedInputs()
		{
			InitializeComponent();
		}

        private void DataGrid_InitializingNewItem(object sender, InitializingNewItemEventArgs e)
        {

        }
	}
}
