/*
 * Replaces the average time to diagnosis plot of the HivSubModel passed as the parameter. The new
 * plot comes from PlotCreator's GetAvgTimeToDiagnosisPlotModel, which is given that sub-model
 * only.
 */
using System;
using System.Windows.Input;

using HivModellingTool.Models;
using HivModellingTool.Utils;

namespace HivModellingTool.Commands
{
    class ResetAvgTimeToDiagnosisChartCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {

            // Enabled only when the sub-model has incidence results. A parameter of any other type
            // keeps the command enabled, but Execute then does nothing.
            if (parameter is HivSubModel)
            {
                var hivSubModel = parameter as HivSubModel;
                return hivSubModel.IncidenceHasResults;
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
                var hivSubModel = parameter as HivSubModel;
                hivSubModel.AvgTimeToDiagnosisPlotModel = PlotCreator.GetAvgTimeToDiagnosisPlotModel(PlotCreator.PlotType.AvgTimeToDiagnosis, hivSubModel);
            }
        }
    }
}
