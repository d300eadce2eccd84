/*
 * Shows the Windows Forms folder browser and stores the chosen folder as the current HIV model's
 * output results path. CanExecute turns the command on only when a non-null parameter, read as a
 * MainViewModel, has a current HIV model.
 */
using System;
using System.Windows.Input;
using System.Windows.Forms;

using HivModellingTool.Models;
using HivModellingTool.ViewModels;

namespace HivModellingTool.Commands
{
    class BrowseOutputResultsPathCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            if (parameter != null)
            {
                var mainViewModel = parameter as MainViewModel;
                if (mainViewModel.CurrentHivModel != null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Hooks into CommandManager.RequerySuggested, so WPF checks CanExecute again on its own
        /// requery triggers. This class raises no event of its own.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            if (parameter != null)
            {
                var mainViewModel = parameter as MainViewModel;
                var hivModel = mainViewModel.CurrentHivModel;

                var dialog = new FolderBrowserDialog();

                var dialogResult = dialog.ShowDialog();

                // When the dialog is cancelled, the existing output path is left as it was.
                if (dialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    hivModel.OutputResultsPath = dialog.SelectedPath;
                }
            }
        }
    }
}
