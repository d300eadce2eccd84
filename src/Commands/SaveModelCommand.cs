using HivModellingTool.ViewModels;
using System;
using System.Windows;
using System.Windows.Input;

namespace HivModellingTool.Commands
{
    /// <summary>
    /// Command object to save the current model
    /// </summary>
    internal class SaveModelCommand : ICommand
    {
        /// <summary>
        /// Enabled only for an open model with unsaved changes and no run in progress.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            //this method determines whether data can be passed to the Execute method defined below
            // and calling the Execute method
            MainViewModel mvm = parameter as MainViewModel;

            if (mvm != null)
            {
                if (mvm.ModelRunning)
                    return false;

                return mvm.CurrentHivModel != null && mvm.CurrentHivModel.HasChanged;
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

        /// <summary>
        /// When invoked through the binding, CanExecute guarantees that a current model exists
        /// here.
        /// </summary>
        public void Execute(object parameter)
        {
            if (parameter is MainViewModel)
            {
                MainViewModel mvm = parameter as MainViewModel;
                mvm.CurrentHivModel.Save();
            }
        }
    }
}
