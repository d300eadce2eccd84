/*
 * Finishes the new-model wizard: the button is enabled only on the last step with valid input, and
 * executing hands control to the view model's Final method. Both methods accept only a
 * NewModelViewModel and throw otherwise.
 */
using HivModellingTool.ViewModels;
using System;
using System.Windows.Input;

namespace HivModellingTool.Commands.NewModel
{
    /// <summary>
    /// Command object to move to the last step when creating a new model.
    /// </summary>
    public class LastStepCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            if (parameter is NewModelViewModel)
            {
                NewModelViewModel mdl = parameter as NewModelViewModel;
                // Both conditions must hold, so a last step whose input is invalid stays disabled.
                return mdl.IsLastStep && mdl.IsInputDataValid;
            }
            else
            {
                // A null parameter also lands here, because the is test fails for null.
                throw new ArgumentException();
            }
        }

        public event EventHandler CanExecuteChanged;

        public void OnCanExecuteChanged(object o, EventArgs e)
        {
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(o, e);
            }
        }

        public void Execute(object parameter)
        {
            if (parameter is NewModelViewModel)
            {
                NewModelViewModel mdl = parameter as NewModelViewModel;
                mdl.Final();
            }
            else
            {
                throw new ArgumentException();
            }
        }
    }
}
