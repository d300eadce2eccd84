/*
 * Shows help content in an embedded browser. The constructor opens the local HTML manual, whose
 * path is built from the executable path and the configured help file path. It then wraps the
 * browser in a handler that turns off the context menu and script errors. Clicks on the navigation
 * list are resolved to a list item and routed by its text to the manual, the PDF copy or the
 * online releases page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using HivModellingTool.Properties;
using HivModellingTool.Utils;

namespace HivModellingTool.Pages {
    public partial class HelpPage : UserControl {

        private WebBrowserHostUIHandler _wbHandler;
        private readonly Uri releasesUri = new Uri("http://www.hivtool.example/media/hiv/releases.html");
        private string _executablePath;

        public HelpPage() {
            InitializeComponent();
            _executablePath = App.ExecutablePath;
            // The path is plain concatenation, so any separator needed must already be in the
            // executable path or in HelpFilePath.
            helpNavigator.Navigate(new Uri(_executablePath + Settings.Default.HelpFilePath + ".html"));

            _wbHandler = new WebBrowserHostUIHandler(helpNavigator);
            _wbHandler.IsWebBrowserContextMenuEnabled = false;
            _wbHandler.ScriptErrorsSuppressed = true;
            _wbHandler.Flags = HostUIFlags.NO3DBORDER | HostUIFlags.FLAT_SCROLLBAR;
        }

        public string ExecutablePath
        {
            get { return _executablePath; }
        }

        private void ListBoxItem_Manual_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            helpNavigator.Navigate(new Uri(_executablePath + Settings.Default.HelpFilePath + ".html"));
        }

        private void ListBoxItem_Changelog_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            helpNavigator.Navigate(releasesUri);
        }

        private void LstNavigation_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Maps the clicked visual back to its containing ListBoxItem; a click outside every
            // item gives null and does nothing.
            var item = ItemsControl.ContainerFromElement(sender as ListBox, e.OriginalSource as DependencyObject) as ListBoxItem;
            if (item != null)
                {
                // Routing compares the item's displayed text exactly, so renaming a label in the
                // XAML stops its action.
                if ((item.Content as TextBlock).Text == "BROWSE MANUAL")
                {
                    helpNavigator.Navigate(new Uri(_executablePath + Settings.Default.HelpFilePath + ".html"));
                }
                else if ((item.Content as TextBlock).Text == "OPEN PDF VERSION")
                    {
                    System.Diagnostics.Process.Start(App.ExecutablePath + Properties.Settings.Default.HelpFilePath + ".pdf");
                }
                else if ((item.Content as TextBlock).Text == "VIEW CHANGELOG")
                {
                    helpNavigator.Navigate(releasesUri);
                    }
                }
        }

        }
    }
