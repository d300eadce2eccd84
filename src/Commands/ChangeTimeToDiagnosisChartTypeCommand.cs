/*
 * Switches the time-to-diagnosis chart between its mean and median forms. CanExecute accepts only
 * the strings "MEAN" or "MEDIAN", and only while a current model exists whose current sub-model
 * has incidence results. Execute stores the choice in the application settings, rebuilds the
 * sub-model's time-to-diagnosis table, then replaces its plot model.
 */
using HivModellingTool.Models;
using HivModellingTool.Properties;
using HivModellingTool.Utils;
using HivModellingTool.ViewModels;
using System;
using System.Windows.Input;

namespace HivModellingTool.Commands
{
    class ChangeTimeToDiagnosisChartTypeCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            // With no current model there is no chart to switch.
            if (parameter is string && MainViewModel.Instance.CurrentHivModel != null)
            {
                // The null check on the current model comes first in the condition, so the
                // sub-model is only looked up when a model exists.
                string plotType = (string)parameter;
                MainViewModel mvm = MainViewModel.Instance;
                HivSubModel currentHivSubModel = mvm.CurrentHivModel.CurrentHivSubModel;
                return currentHivSubModel.IncidenceHasResults && (plotType.Equals("MEAN") || plotType.Equals("MEDIAN"));
            }
            return false;
        }

        public event EventHandler CanExecuteChanged
        {
            // Hooking RequerySuggested lets WPF re-run CanExecute by itself, for example after
            // input or focus changes.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            // There are no checks here; a parameter that is not a string fails this cast.
            string plotType = (string)parameter;
            Settings.Default.TimeDiagPlotType = plotType;
            MainViewModel mvm = MainViewModel.Instance;
            HivSubModel currentHivSubModel = mvm.CurrentHivModel.CurrentHivSubModel;
            currentHivSubModel.UpdateTimeDiagTable();
            currentHivSubModel.TimeToDiagnosisPlotModel = PlotCreator.GetTimeToDiagnosisPlotModel(PlotCreator.PlotType.TimeToDiagnosis, currentHivSubModel);
        }
    }
}
