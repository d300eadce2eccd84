/*
 * Draws another sub-model, passed as the parameter, over the HIV diagnoses goodness-of-fit chart
 * of the current sub-model from MainViewModel.Instance. Execute gets the base plot from
 * PlotCreator and adds the overlay through AddOverlayToGoodnessOfFitPlotModel. It then stores the
 * result in HIVDiagnosesPlotModel.
 */
using System;
using System.Windows.Input;

using HivModellingTool.Models;
using HivModellingTool.Utils;
using HivModellingTool.ViewModels;

namespace HivModellingTool.Commands
{
    class OverlayHivDiagnosisChartCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            if (parameter is HivSubModel)
            {
                var mainViewModel = MainViewModel.Instance;
                var thisHivSubModel = mainViewModel.CurrentHivModel.CurrentHivSubModel;
                var otherHivSubModel = parameter as HivSubModel;

                // The other sub-model must have incidence results and must not be the current one,
                // so a chart is never overlaid with itself. A parameter of any other type keeps
                // the command enabled, but Execute then does nothing.
                return otherHivSubModel.IncidenceHasResults && !object.Equals(thisHivSubModel, otherHivSubModel);
            }
            else 
            {
                return true;
            }
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            if (parameter is HivSubModel)
            {
                var otherHivSubModel = parameter as HivSubModel;
                var mainViewModel = MainViewModel.Instance;
                var thisHivSubModel = mainViewModel.CurrentHivModel.CurrentHivSubModel;

                var hivDiagnosesplotModel = PlotCreator.GetGoodnessOfFitPlotModel(PlotCreator.PlotType.HIVDiagnoses, thisHivSubModel);
                thisHivSubModel.HIVDiagnosesPlotModel = PlotCreator.AddOverlayToGoodnessOfFitPlotModel(ref hivDiagnosesplotModel, otherHivSubModel);
            }
        }
    }
}
