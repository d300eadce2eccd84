/*
 * Navigates the main window's content frame to the help page and then points its embedded browser
 * at the anchor given as the command parameter. It works in two one-shot event steps: the frame's
 * Navigated event hooks the new page's IsVisibleChanged, and that handler builds the final URI;
 * each handler unsubscribes itself after running once.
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
    /// <summary>
    /// Command object to display the help portal, accessible at the 'help' section of the application,
    /// or when clicking the help button on a 'optimisation fit' method sections.
    /// </summary>
    public class ShowHelpCommand : CommandBase
    {
        private ModernFrame _mainFrame;
        private string _helpId;

        protected override void OnExecute(object parameter)
        {
            var modernWindow = Application.Current.MainWindow as ModernWindow;
            _mainFrame = VisualHelper.FindChild<ModernFrame>(modernWindow, "ContentFrame");
            // Kept in a field because the anchor is only used later in helpPage_IsVisibleChanged.
            _helpId = Convert.ToString(parameter);

            _mainFrame.Navigated += mainFrame_Navigated;
            _mainFrame.Source = new Uri("/Pages/Help.xaml", UriKind.Relative);
        }

        private void mainFrame_Navigated(object sender, NavigationEventArgs e)
        {
            HelpPage helpPage = e.Content as HelpPage;
            helpPage.IsVisibleChanged += helpPage_IsVisibleChanged;
            _mainFrame.Navigated -= mainFrame_Navigated;
        }

        private void helpPage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            HelpPage helpPage = sender as HelpPage;
            if (helpPage.IsVisible)
            {
                // For a parameter of "fit", the URI ends with the configured help path plus
                // ".html#fit".
                helpPage.helpNavigator.Navigate(new Uri(helpPage.ExecutablePath + Settings.Default.HelpFilePath + ".html#" + _helpId));
            }
            helpPage.IsVisibleChanged -= helpPage_IsVisibleChanged;
        }
    }
}
