/*
 * Keeps an optional run-log tab in the page's tab strip in step with the ShowRunLog user setting,
 * and passes tab and tree selections to the shared MainViewModel instance. The constructor syncs
 * the tab once and then follows every settings change. The remaining handlers run named entries
 * from the view model's Commands table, each with the view model as its parameter.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.ModernUI.Windows.Controls;
using FirstFloor.ModernUI.Windows.Navigation;
using HivModellingTool.Models;
using HivModellingTool.ViewModels;

namespace HivModellingTool.Pages {
    public partial class ModelsPage : UserControl, IComponentConnector {

        /// <summary>
        /// Mirrors whether the run-log link is in Tabs.Links; it starts false, matching a tab strip
        /// that does not yet hold that link.
        /// </summary>
        private bool _runLogShown;

        public ModelsPage() {
            InitializeComponent();
            ManageRunLogTab(HivModellingTool.Properties.Settings.Default);
            // Fires for any setting, not just ShowRunLog; the comparison in ManageRunLogTab turns
            // unrelated changes into no-ops.
            HivModellingTool.Properties.Settings.Default.PropertyChanged += new PropertyChangedEventHandler(Default_PropertyChanged);
        }

        void Default_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ManageRunLogTab(sender as HivModellingTool.Properties.Settings);
        }

        private void ManageRunLogTab(Properties.Settings settings)
        {
            // Acting only on a change keeps insert and remove paired: false to true inserts once,
            // and true to true does nothing, so the link is never added twice and a different link
            // is never removed.
            if (_runLogShown != settings.ShowRunLog)
            {
                if (settings.ShowRunLog)
                {
                    // Index 2 puts the link third and needs at least two links before it; the
                    // removal below relies on the link still being at that index.
                    Tabs.Links.Insert(2, new Link { DisplayName = "RUN LOG", Source = new Uri("/Content/RunLog.xaml", UriKind.Relative) });
                    Tabs.SelectedSource = new Uri("/Content/RunLog.xaml", UriKind.Relative);
                }
                else
                {
                    // Selection moves to the inputs view before the link goes, so the selected
                    // source never points at a removed link.
                    Tabs.SelectedSource = new Uri("/Content/Inputs.xaml", UriKind.Relative);
                    Tabs.Links.RemoveAt(2);
                }
                _runLogShown = settings.ShowRunLog;
            }
        }

        private void Tabs_SelectedSourceChanged(object sender, SourceEventArgs e)
        {
            MainViewModel viewModel = MainViewModel.Instance;
            ModernTab tabs = sender as ModernTab;
            // A null source is skipped, leaving the view model on its last view.
            if (tabs.SelectedSource != null)
            {
                viewModel.SelectedModelView = tabs.SelectedSource;
            }
        }

        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            MainViewModel viewModel = MainViewModel.Instance;
            if (e.NewValue is HivModel)
            {
                viewModel.CurrentHivModel = (HivModel)e.NewValue;
            }
            else if (e.NewValue is HivSubModel)
            {
                // Selecting a sub-model also makes its parent the current model. The sub-model is
                // set on the parent first, so the view model follows the run progress of this
                // sub-model when the parent becomes current.
                var newValue = (HivSubModel)e.NewValue;

                newValue.Parent.CurrentHivSubModel = newValue;
                viewModel.CurrentHivModel = newValue.Parent;
            }
        }

        private void ModernButton_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = MainViewModel.Instance;
            var ctxMenu = new ContextMenu();
            // InputGestureText only shows the shortcut beside the entry and binds no keys; the
            // menu is rebuilt on each click.
            ctxMenu.Items.Add(new MenuItem{Header = "New", Command = viewModel.Commands["NewModelCommand"], CommandParameter = viewModel, InputGestureText = "Ctrl+N"});
            ctxMenu.Items.Add(new MenuItem{Header = "Open", Command = viewModel.Commands["OpenModelCommand"], CommandParameter = viewModel, InputGestureText = "Ctrl+O"});
            ctxMenu.Items.Add(new MenuItem{Header = "Save As", Command = viewModel.Commands["SaveAsModelCommand"], CommandParameter = viewModel, InputGestureText = "Ctrl+Shift+S"});
            ctxMenu.Items.Add(new MenuItem { Header = "Close", Command = viewModel.Commands["CloseModelCommand"], CommandParameter = viewModel, InputGestureText = "Ctrl+W" });
            ctxMenu.IsOpen = true;
        }

        private void AddNewRiskGroup_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = MainViewModel.Instance;
            viewModel.Commands["AddNewRiskGroupCommand"].Execute(viewModel);
        }

        private void DeleteRiskGroup_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = MainViewModel.Instance;
            // The command refuses the last risk group and the groups created by default.
            if (viewModel.Commands["DeleteRiskGroupCommand"].CanExecute(viewModel))
                viewModel.Commands["DeleteRiskGroupCommand"].Execute(viewModel);
        }
    }
}
