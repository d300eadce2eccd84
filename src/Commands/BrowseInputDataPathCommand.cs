using HivModellingTool.ViewModels;
using System;
using System.Windows.Input;
using System.Windows.Forms;
using HivModellingTool.Models;
using System.Windows;

namespace HivModellingTool.Commands
{
    /// <summary>
    /// Command object to launch a file browser for the input data path section.
    /// </summary>
    internal class BrowseInputDataPathCommand : ICommand
    {
        /// <summary>
        /// Enabled only when a model is open, so Execute can use CurrentHivModel.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            //this method determines whether data can be passed to the Execute method defined below
            // and calling the Execute method
            if (parameter != null)
            {
                MainViewModel mmvm = parameter as MainViewModel;
                if (mmvm.CurrentHivModel != null)
                {
                    return true;
                }
                return false;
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
            if (parameter != null)
            {
                MainViewModel mmvm = parameter as MainViewModel;
                HivModel model = mmvm.CurrentHivModel;

                // Cancelling the folder dialog leaves InputDataPath unchanged.
                FolderBrowserDialog openFileDialog = new FolderBrowserDialog();
                DialogResult result = openFileDialog.ShowDialog();
                if (result == DialogResult.OK)
                {
                    model.InputDataPath = openFileDialog.SelectedPath;
                }
            }
        }
    }
}
