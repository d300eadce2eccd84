using HivModellingTool.ViewModels;
using System;
using System.Windows.Input;
using System.Windows.Forms;
using HivModellingTool.Models;

namespace HivModellingTool.Commands.NewModel
{
    /// <summary>
    /// Command object that launches a file browser for the input data path section when creating new models.
    /// </summary>
    internal class BrowseInputDataPathCommand : ICommand
    {
        /// <summary>
        /// Always enabled. CanExecuteChanged fires only when a caller invokes OnCanExecuteChanged.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            //this method determines whether data can be passed to the Execute method defined below
            // and calling the Execute method
            return true;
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
            // Expects a NewModelViewModel. The chosen path feeds the step 0 check in
            // NextStepCommand.
            NewModelViewModel vm = parameter as NewModelViewModel;

            FolderBrowserDialog openFileDialog = new FolderBrowserDialog();
            DialogResult result = openFileDialog.ShowDialog();
            if (result == DialogResult.OK)
            {
                // Assigned only on OK, so cancelling the dialog keeps the previous path.
                vm.InputDataPath = openFileDialog.SelectedPath;
            }
        }
    }
}
