/*
 * Advances the new-model wizard by one step, guarded by a check that keeps the first step closed
 * until both folder paths are filled in. Any parameter other than a NewModelViewModel, null
 * included, throws ArgumentException.
 */
using HivModellingTool.ViewModels;
using System;
using System.Windows.Input;

namespace HivModellingTool.Commands.NewModel
{
    /// <summary>
    /// Command object to move to the next step when creating a new model.
    /// </summary>
    public class NextStepCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            if (parameter is NewModelViewModel)
            {
                NewModelViewModel mdl = parameter as NewModelViewModel;
                // Step 0 needs both paths non-empty; later steps only need not to be the last one.
                // For example, Step 0 with an input path but an empty output path gives false.
                return !mdl.IsLastStep && (mdl.Step != 0 || (!(string.IsNullOrEmpty(mdl.InputDataPath) || string.IsNullOrEmpty(mdl.OutputResultsPath))));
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
                mdl.Step++;
            }
            else
            {
                throw new ArgumentException();
            }
        }
    }
}
