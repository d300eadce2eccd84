using HivModellingTool.Models;
using HivModellingTool.ViewModels;
using Microsoft.Win32;
using System;
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;

namespace HivModellingTool.Commands
{
    /// <summary>
    /// Command object to save the current model. Useful only if the model has been created from scrach.
    /// </summary>
    internal class SaveAsModelCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            //this method determines whether data can be passed to the Execute method defined below
            // and calling the Execute method
            MainViewModel mvm = parameter as MainViewModel;
            if (mvm != null)
            {
                if (mvm.ModelRunning)
                    return false;

                if (mvm.CurrentHivModel != null)
                    return true;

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

        public void Execute(object parameter)//File -> Save As Menu Option
        {
            if (parameter is MainViewModel)
            {
                MainViewModel mvm = parameter as MainViewModel;

                SaveFileDialog dlg = new SaveFileDialog();
                dlg.DefaultExt = ".xml";
                dlg.Filter = "XML Steering files (*.xml)|*.xml";

                // ShowDialog returns a nullable bool. Only true, meaning the user confirmed a
                // file, continues.
                bool? result = dlg.ShowDialog();

                if (result == true)
                {
                    try
                    {
                        // The new file name is assigned before writing, so the model keeps it even
                        // if the save then throws.
                        mvm.CurrentHivModel.InputFileName = dlg.FileName;

                        // The whole model becomes the single root element, and Save overwrites any
                        // existing file.
                        XDocument doc = new XDocument();
                        doc.Add(mvm.CurrentHivModel.ToXElement());
                        doc.Save(mvm.CurrentHivModel.InputFileName);

                        // Cleared only after a successful write, so Save stays enabled if writing
                        // fails.
                        mvm.CurrentHivModel.HasChanged = false;
                    }
                    catch(Exception e)
                    {
                        MessageBox.Show(e.Message);
                    }
                }
            }
        }
    }
}
