using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace HivModellingTool.Commands
{
    /// <summary>
    /// Command object to remove a row from a table, e.g. 'remove plot in outcomes section' 
    /// or 'case load observation time point' rows.
    /// </summary>
    public class RemoveRowCommand<T> : ICommand
    {
        /// <summary>
        /// Only an ObservableCollection of exactly T enables the command, and only when it is not
        /// empty.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            if (parameter is ObservableCollection<T>)
            {
                ObservableCollection<T> collection = parameter as ObservableCollection<T>;
                return collection.Count > 0;
            }
            
            return false;
        }

        /// <summary>
        /// Not tied to RequerySuggested. Callers must invoke OnCanExecuteChanged after the
        /// collection changes, or the button state goes stale.
        /// </summary>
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
            if (parameter is ObservableCollection<T>)
            {
                ObservableCollection<T> collection = parameter as ObservableCollection<T>;
                // Always removes the last row. CanExecute keeps this from running on an empty
                // collection, where RemoveAt would throw.
                collection.RemoveAt(collection.Count - 1);
            }
        }
    }
}
