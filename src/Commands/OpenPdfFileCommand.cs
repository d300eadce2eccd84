/*
 * Opens the help PDF through Process.Start. The path is the application executable path, then the
 * HelpFilePath setting, then ".pdf". The command is always enabled.
 */
using System;
using System.Windows.Input;
using System.Diagnostics;

using HivModellingTool.Properties;

namespace HivModellingTool.Commands
{
    class OpenPdfFileCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }
        
        public event EventHandler CanExecuteChanged;

        void OnCanExecuteChanged(object o, EventArgs e)
        {
            if (CanExecuteChanged != null)
                CanExecuteChanged(o, e);
        }

        
        public void Execute(object parameter)
        {
            Process.Start(App.ExecutablePath + Settings.Default.HelpFilePath + ".pdf");
        }
    }
}
