using HivModellingTool.ViewModels;
using System;
using System.Windows;
using System.Windows.Input;

namespace HivModellingTool.Commands
{
    /// <summary>
    /// Command object to close the current model
    /// </summary>
    internal class CloseModelCommand : ICommand
    {
        /// <summary>
        /// Allowed only when no run is in progress and at least one model is open.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            //this method determines whether data can be passed to the Execute method defined below
            // and calling the Execute method
            MainViewModel model = parameter as MainViewModel;
            if (model != null)
            {
                if (model.ModelRunning)
                    return false;

                //there are open files, allow it
                return model.HivModels.Count > 0;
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
            if (parameter is MainViewModel)
            {
                try
                {
                    MainViewModel vm = parameter as MainViewModel;
                    // Any exception from removing the model is shown in a message box rather than
                    // leaving the command.
                    vm.DeleteModel(vm.CurrentHivModel);
                }
                catch(Exception e)
                {
                    MessageBox.Show(e.Message);
                }
            }
        }
    }
}
