using FirstFloor.ModernUI.Presentation;
using HivModellingTool.Models;
using HivModellingTool.Properties;
using HivModellingTool.ViewModels;
using Microsoft.Win32;
using OxyPlot;
using OxyPlot.Wpf;
using System;
using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace HivModellingTool.Content
{
    /// <summary>
    /// Interaction logic for OutputCharts.xaml
    /// </summary>
    public partial class OutputCharts
    {
        public OutputCharts()
        {
            InitializeComponent();
        }

        private void PlotContextMenu_Loaded(object sender, RoutedEventArgs e)
        {
            // A context menu sits outside the window's visual tree and does not inherit its
            // DataContext, so it is given the main view model when it loads.
            MainViewModel mvm = MainViewModel.Instance;
            (sender as ContextMenu).DataContext = mvm;
        }

        private void CopyImageToClipboardMenuItem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem != null)
            {
                // The menu item's parent is the context menu, and PlacementTarget is the plot view
                // it was opened on.
                var plotView = ((ContextMenu)menuItem.Parent).PlacementTarget as PlotView;
                using (var ms = new MemoryStream())
                {
                    // Export the plot view to the memory stream
                    int width = Settings.Default.ChartWidth;
                    int height = Settings.Default.ChartHeight;
                    // The export size comes from the settings, not from the plot's on-screen size.
                    var pngExporter = new PngExporter { Width = width, Height = height };
                    pngExporter.Export(plotView.Model, ms);

                    // Copy the image to the clipboard
                    var obj = new DataObject("PNG", ms);
                    // Passing true keeps the image on the clipboard after the application exits.
                    Clipboard.SetDataObject(obj, true);
                }
            }
        }

        private void SaveMenuItem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            PlotView targetPlotView = null;
            if (menuItem != null)
            {
                targetPlotView = ((ContextMenu)menuItem.Parent).PlacementTarget as PlotView;
                var saveFileDialog = new SaveFileDialog
                {
                    DefaultExt = ".png", // Default file extension,
                    Filter = "PNG files (*.png)|*.png" // Filter files by extension
                };

                // Get the save file dialog to save
                if (saveFileDialog.ShowDialog() == true)
                {
                    // File.Create overwrites a file that already exists at the chosen path.
                    using (var fs = File.Create(saveFileDialog.FileName))
                    {
                        int width = Settings.Default.ChartWidth;
                        int height = Settings.Default.ChartHeight;
                        var pngExporter = new PngExporter { Width = width, Height = height };

                        pngExporter.Export(targetPlotView.Model, fs);
                    }
                }
            }
        }

        private void DataGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            var dataGridTextColumn = e.Column as DataGridTextColumn;
            if (dataGridTextColumn != null)
            {
                // Apply format to all bound columns.
                var header = dataGridTextColumn.Header.ToString();
                // For example, "year" shows 2015 with no separator, a header ending in "_D" shows
                // 1234.6 as "1,235", and any other header shows it as "1,234.60", with separators
                // set by the current culture.
                if (header.Equals("year"))
                    dataGridTextColumn.Binding.StringFormat = "{0}";
                else if (Regex.IsMatch(header, @"_D$"))
                    dataGridTextColumn.Binding.StringFormat = "{0:N0}";
                else
                    dataGridTextColumn.Binding.StringFormat = "{0:N2}";
            }
        }
    }
}
