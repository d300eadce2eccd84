using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using HivModellingTool.Properties;
using HivModellingTool.ViewModels;
using Microsoft.Win32;
using OxyPlot.Wpf;

namespace HivModellingTool.Content
{
    /// <summary>
    /// Interaction logic for OutputGoodnessOfFit.xaml
    /// </summary>
    public partial class OutputGoodnessOfFit
    {
        private MainViewModel _vm = MainViewModel.Instance;

        public OutputGoodnessOfFit()
        {
            InitializeComponent();
        }

        private void PlotContextMenu_Loaded(object sender, RoutedEventArgs e)
        {
            ContextMenu cm = sender as ContextMenu;
            // The menu's popup does not inherit the view's DataContext, so the shared view model
            // is set on it directly.
            cm.DataContext = _vm;
        }

        private void CopyImageToClipboardMenuItem_Click(object sender, RoutedEventArgs e) {
            System.Windows.Controls.MenuItem menuItem = sender as System.Windows.Controls.MenuItem;
            if (menuItem != null) {
                // Resolves the PlotView that the context menu was opened on.
                var plot = ((ContextMenu) menuItem.Parent).PlacementTarget as PlotView;
                using (MemoryStream ms = new MemoryStream()) {
                    int width = Settings.Default.ChartWidth;
                    int height = Settings.Default.ChartHeight;

                    var pngExporter = new PngExporter();
                    pngExporter.Width = width;
                    pngExporter.Height = height;

                    // The image is rendered into memory first, so it can be handed to the
                    // clipboard as a PNG stream rather than as a file.
                    pngExporter.Export(plot.Model, ms);

                    var dataObj = new DataObject("PNG", ms);
                    // Passing true asks the clipboard to keep the data after the application
                    // exits.
                    Clipboard.SetDataObject(dataObj, true);
                }
            }
        }

        private void SaveImageAsPngMenuItem_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.MenuItem menuItem = sender as System.Windows.Controls.MenuItem;
            if (menuItem != null)
            {
                var plot = ((ContextMenu)menuItem.Parent).PlacementTarget as PlotView;

                SaveFileDialog sfd = new SaveFileDialog();
                sfd.DefaultExt = ".png";
                sfd.Filter = "PNG files (*.png)|*.png";

                bool? result = sfd.ShowDialog();
                if (result == true)
                {
                    // File.Create overwrites any existing file with the chosen name.
                    using (var fs = File.Create(sfd.FileName))
                    {
                        int width = Settings.Default.ChartWidth;
                        int height = Settings.Default.ChartHeight;

                        var pngExporter = new PngExporter();
                        pngExporter.Width = width;
                        pngExporter.Height = height;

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
                string colHeader = textColumn.Header.ToString();
                if (colHeader.Equals("year"))
                {
                    textColumn.Binding.StringFormat = "{0}";
                    textColumn.Width = 38;
                }
                else
                {
                    // The pattern matches only a trailing _D. Such columns show 1234.6 as 1,235
                    // under N0 in a culture that uses commas, while other columns show it as
                    // 1,234.60.
                    if (Regex.IsMatch(colHeader, "_D$"))
                    {
                        textColumn.Binding.StringFormat = "{0:N0}";
                        textColumn.Width = 100;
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
