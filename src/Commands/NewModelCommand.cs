/*
 * Opens the new-model dialog from the main window, enabled only when given a MainViewModel that
 * has no model run in progress; re-evaluation is driven by WPF's CommandManager.RequerySuggested.
 */
using HivModellingTool.Controls;
using HivModellingTool.ViewModels;
using System;
using System.Windows.Input;

namespace HivModellingTool.Commands
{
    /// <summary>
    /// Command object to create a new model
    /// </summary>
    internal class NewModelCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            MainViewModel mvm = parameter as MainViewModel;
            if (mvm != null)
            {
                if (mvm.ModelRunning)
                    return false;

                return true;
            }

            return false;
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                CommandManager.RequerySuggested += value;
            }
            remove
            {
                CommandManager.RequerySuggested -= value;
            }
        }

        public void Execute(object parameter)
        {
            // The parameter is not used here; ShowDialog blocks until the modal dialog closes.
            NewModelDialog dialog = new NewModelDialog();
            dialog.ShowDialog();
        }
    }
}
