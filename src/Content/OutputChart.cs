using System;
using System.IO;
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
    /// Interaction logic for OutputChart.xaml
    /// </summary>
    public partial class OutputChart
    {
        /// <summary>
        /// Singleton view model, also used by the goodness-of-fit view; the plot context menus bind
        /// to it.
        /// </summary>
        private MainViewModel _vm = MainViewModel.Instance;

        public OutputChart()
        {
            InitializeComponent();
        }

        private void PlotContextMenu_Loaded(object sender, RoutedEventArgs e)
        {
            ContextMenu cm = sender as ContextMenu;
            // A ContextMenu opens in its own popup and does not inherit the page's DataContext, so
            // it is set here explicitly.
            cm.DataContext = _vm;
        }

        private void SaveMenuItem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem != null)
            {
                // The menu item's parent is the ContextMenu, and its PlacementTarget is the
                // PlotView the menu was opened on.
                var plot = ((ContextMenu)menuItem.Parent).PlacementTarget as PlotView;

                SaveFileDialog sfd = new SaveFileDialog();
                sfd.DefaultExt = ".png";
                sfd.Filter = "PNG files (*.png)|*.png";

                // ShowDialog returns true only when the user confirms a file name; a cancel gives
                // false and nothing is written.
                bool? result = sfd.ShowDialog();
                if (result == true)
                {
                    using (var fs = File.Create(sfd.FileName))
                    {
                        // No Width or Height is set, so the exporter's own default image size
                        // applies.
                        var pngExporter = new PngExporter();
                        pngExporter.Export(plot.Model, fs);
                    }
                }
            }
        }

        private void DataGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            var textColumn = e.Column as DataGridTextColumn;
            if (textColumn != null)
            {
                if (textColumn.Header.ToString().Equals("year"))
                {
                    textColumn.Binding.StringFormat = "{0}";
                    textColumn.Width = 60;
                }
                else
                {
                    textColumn.Binding.StringFormat = "{0:N2}";
                    textColumn.Width = 105;
                }
            }
        }
    }
}
