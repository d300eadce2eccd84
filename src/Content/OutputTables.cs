using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using HivModellingTool.ViewModels;
using Microsoft.Win32;
using OxyPlot.Wpf;
using MenuItem = System.Windows.Controls.MenuItem;

namespace HivModellingTool.Content
{
	/// <summary>
	/// Interaction logic for OutputTables.xaml
	/// </summary>
    public partial class OutputTables
    {
		public OutputTables()
		{
			InitializeComponent();
		}

        private void PlotContextMenu_Loaded(object sender, RoutedEventArgs e)
        {
            ContextMenu cm = sender as ContextMenu;
            // Uses the singleton directly, because the menu's popup would otherwise lack the
            // view's DataContext.
            cm.DataContext = MainViewModel.Instance;
        }

        private void DataGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            var textColumn = e.Column as DataGridTextColumn;
            if (textColumn != null)
            {
                // Only text columns are adjusted. The header is compared exactly and
                // case-sensitively, so Year falls through to the two-decimal format.
                string colHeader = textColumn.Header.ToString();
                if (colHeader.Equals("year"))
                {
                    textColumn.Binding.StringFormat = "{0}";
                    textColumn.Width = 50;
                }
                else
                {
                    if (Regex.IsMatch(colHeader, "_D$"))
                    {
                        textColumn.Binding.StringFormat = "{0:N0}";
                        // Columns with a trailing _D get the whole-number format and the narrowest
                        // width, 80.
                        textColumn.Width = 80;
                    }
                    else
                    {
                        textColumn.Binding.StringFormat = "{0:N2}";
                        textColumn.Width = 100;
                    }
                }
            }
        }
    }
}
