/*
 * Loads a saved model from an XML file chosen by the user and adds it to the main view model when
 * at least one run method can use it. A file that loads but supports neither method is rejected
 * with an error dialog, and any exception from loading is shown in a message box instead of
 * propagating. The command is disabled while a model is running.
 */
using FirstFloor.ModernUI.Windows.Controls;
using HivModellingTool.Models;
using HivModellingTool.ViewModels;
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Input;

namespace HivModellingTool.Commands
{
    /// <summary>
    /// Command object to open an existing model
    /// </summary>
    internal class OpenModelCommand : ICommand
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

        public void Execute(object parameter)//File -> Open
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.DefaultExt = ".xml";
            dlg.Filter = "HIV Incidence Model files (*.xml)|*.xml";

            // ShowDialog returns a nullable bool; only an explicit true, meaning the user picked a
            // file, goes on to load.
            bool? result = dlg.ShowDialog();
            if (result == true)
            {
                try
                {
                    string filename = dlg.FileName;

                    //load from specified file
                    HivModel model = HivModel.LoadFromFile(filename);                   

                    //any problems loading the data? - validation
                    if (model.CanRunIncidenceMethod || model.CanRunLondonMethod)
                    {
                        //Figure which model is being launched and assign appropriate index to each one if more than one
                        MainViewModel viewModel = MainViewModel.Instance;
                        // The model is added to the shared MainViewModel.Instance rather than to
                        // the command parameter.
                        viewModel.AddModel(model);
                    }
                    else
                    {
                        // Reached when both CanRunIncidenceMethod and CanRunLondonMethod are
                        // false; the loaded model is then dropped and not added.
                        ModernDialog dialog = new ModernDialog
                        {
                            Title = "Error",
                            Content = "Population input data contains errors.\nInput model cannot been loaded.\n\nTO BE IMPLEMENTED: Showing details of errors.",
                            Width = 300,
                            MinWidth = 300
                        };
                        dialog.ShowDialog();
                    }
                }
                catch(Exception e)
                {
                    MessageBox.Show(e.Message);
                }
            }
        }
    }
}
