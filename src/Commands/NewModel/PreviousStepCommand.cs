/*
 * Moves the new-model wizard back one step; the view model's Step property is the only state read
 * or changed. Passing anything other than a NewModelViewModel, null included, throws
 * ArgumentException.
 */
using HivModellingTool.ViewModels;
using System;
using System.Windows.Input;

namespace HivModellingTool.Commands.NewModel
{
    /// <summary>
    /// Command object to move to the previous step when creating a new model.
    /// </summary>
    public class PreviousStepCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            if (parameter is NewModelViewModel)
            {
                NewModelViewModel mdl = parameter as NewModelViewModel;
                // Keeps Step from going below zero: on step 0 the command is disabled, so the
                // decrement in Execute runs only from step 1 or later when the UI honours
                // CanExecute.
                return mdl.Step > 0;
            }
            else
            {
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
                mdl.Step--;
            }
            else
            {
                throw new ArgumentException();
            }
        }
    }
}
