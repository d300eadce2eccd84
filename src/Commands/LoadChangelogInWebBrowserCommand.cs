/*
 * Opens the help page in the main window's "ContentFrame" and jumps to a numbered
 * table-of-contents anchor. If a visible help page is already shown, its browser navigates
 * straight to the anchor. Otherwise the frame is pointed at the help page, and two one-shot
 * handlers run in turn. The first waits for the navigation to finish. The second waits for the
 * page to become visible before navigating the page's browser. Each handler unsubscribes itself.
 */
using FirstFloor.ModernUI.Presentation;
using FirstFloor.ModernUI.Windows.Controls;
using FirstFloor.ModernUI.Windows.Navigation;
using HivModellingTool.Pages;
using HivModellingTool.Properties;
using HivModellingTool.Utils;
using System;
using System.Windows;

namespace HivModellingTool.Commands
{
    public class LoadChangelogInWebBrowserCommand : CommandBase
    {
        /// <summary>
        /// Kept in fields because navigation finishes after OnExecute returns and the handlers need
        /// both values.
        /// </summary>
        private ModernFrame _mainFrame;
        private int _helpId;

        protected override void OnExecute(object parameter)
        {
            var mainWindow = Application.Current.MainWindow as ModernWindow;
            _mainFrame = VisualHelper.FindChild<ModernFrame>(mainWindow, "ContentFrame");
            // The parameter counts from 1: with a start id of 100 and parameter 3, the id is 102
            // and the anchor is "#_Toc102".
            _helpId = Settings.Default.HelpTocStartId + Convert.ToInt32(parameter) - 1;
            // Setting the source of the help page already shown neither navigates nor changes its
            // visibility, so that page is moved to the section here.
            var shownHelpPage = _mainFrame.Content as HelpPage;
            if (shownHelpPage != null && shownHelpPage.IsVisible)
            {
                shownHelpPage.helpNavigator.Navigate(new Uri(shownHelpPage.ExecutablePath + Settings.Default.HelpFilePath + ".html#_Toc" + $"{_helpId}"));
                return;
            }
            _mainFrame.Navigated += mainFrame_Navigated;
            _mainFrame.Source = new Uri("/Pages/Help.xaml", UriKind.Relative);
        }

        void mainFrame_Navigated(object sender, NavigationEventArgs e)
        {
            var helpPage = e.Content as HelpPage;
            helpPage.IsVisibleChanged += helpPage_IsVisibleChanged; //Creates a safe waiting time before trying to access the helpNavigator.
            _mainFrame.Navigated -= mainFrame_Navigated;
        }

        void helpPage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var helpPage = sender as HelpPage;
            if (helpPage.IsVisible)
            {
                helpPage.helpNavigator.Navigate(new Uri(helpPage.ExecutablePath + Settings.Default.HelpFilePath + ".html#_Toc" + $"{_helpId}"));
            }
            // The handler is removed even when the page became hidden, in which case no anchor
            // navigation happens.
            helpPage.IsVisibleChanged -= helpPage_IsVisibleChanged;
        }
    }
}
