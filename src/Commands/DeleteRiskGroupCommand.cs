/*
 * Removes the current sub-model from the current HIV model. CanExecute allows this only when the
 * model holds more than one sub-model and the current one was not created by default. Used this
 * way, the command always leaves at least one sub-model in place.
 */
using System;
using System.Windows.Input;

using HivModellingTool.ViewModels;

namespace HivModellingTool.Commands
{
    class DeleteRiskGroupCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            bool canDeleteHivSubModel = false;
            if (parameter is MainViewModel)
            {
                var mainViewModel = parameter as MainViewModel;
                var hivModel = mainViewModel.CurrentHivModel;
                if (hivModel != null)
                {
                    // Example: with two sub-models and a current one the user added, this is true.
                    // With a single sub-model it is false, however that sub-model was created.
                    canDeleteHivSubModel = hivModel.HivSubModels.Count > 1 && !hivModel.CurrentHivSubModel.CreatedByDefault;
                }
            }

            return canDeleteHivSubModel;
        }
        
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            if (parameter is MainViewModel)
            {
                var mainViewModel = parameter as MainViewModel;
                var hivModel = mainViewModel.CurrentHivModel;
                var hivSubModel = hivModel.CurrentHivSubModel;
                hivModel.DeleteHivSubModel(hivSubModel);
            }
        }
    }
}
