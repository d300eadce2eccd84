/*
 * Asks a running library run to stop by using the command stored under "LibraryRunCommand" in the
 * main view model's Commands dictionary. The command is on only while ModelRunning is true and
 * that entry is a StartLibraryRunCommand.
 */
using System;
using System.Windows.Input;

using HivModellingTool.ViewModels;
using HivModellingTool.Models;

namespace HivModellingTool.Commands
{
    class CancelLibraryRunCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            if (parameter is MainViewModel)
            {
                var mainViewModel = parameter as MainViewModel;
                var startLibraryRunCommand = mainViewModel.Commands["LibraryRunCommand"] as StartLibraryRunCommand;
                if (mainViewModel.ModelRunning && startLibraryRunCommand != null)
                {
                    return true;
                }
            }

            return false;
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
                var startLibraryRunCommand = mainViewModel.Commands["LibraryRunCommand"] as StartLibraryRunCommand;
                // Cancellation is requested on the start command's Worker, and then the
                // RunCancelled flag is set on that same command object.
                startLibraryRunCommand.Worker.CancelAsync();
                startLibraryRunCommand.RunCancelled = true;
           }
        }
    }
}
