/*
 * Draws the sub-model passed as the parameter over the CD4Counts2 goodness-of-fit chart of the
 * current sub-model from MainViewModel.Instance. Execute gets the base plot from PlotCreator and
 * passes it by ref, with the other sub-model, to AddOverlayToGoodnessOfFitPlotModel. The returned
 * plot replaces CD4Counts2PlotModel.
 */
using System;
using System.Windows.Input;
using HivModellingTool.Models;
using HivModellingTool.Utils;
using HivModellingTool.ViewModels;

namespace HivModellingTool.Commands
{
    class OverlayCD4Count2ChartCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            if (parameter is HivSubModel)
            {
                var mainViewModel = MainViewModel.Instance;
                var thisHivSubModel = mainViewModel.CurrentHivModel.CurrentHivSubModel;
                var otherHivSubModel = parameter as HivSubModel;

                // The parameter must have incidence results and must differ from the current
                // sub-model. A parameter that is not a HivSubModel leaves the command enabled, and
                // Execute ignores it.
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

                var CD4Counts2PlotModel = PlotCreator.GetGoodnessOfFitPlotModel(PlotCreator.PlotType.CD4Counts2, thisHivSubModel);
                thisHivSubModel.CD4Counts2PlotModel = PlotCreator.AddOverlayToGoodnessOfFitPlotModel(ref CD4Counts2PlotModel, otherHivSubModel);
            }
        }
    }
}
