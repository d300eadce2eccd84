/*
 * Overlays another sub-model's total-number-of-HIV-infections results on the current sub-model's
 * chart. A sub-model parameter enables the command only when it has incidence results and is not
 * the current sub-model. Execute builds a new base plot for the current sub-model, passes it by
 * reference to the overlay method, and stores the returned model on the current sub-model.
 */
using HivModellingTool.Models;
using HivModellingTool.Utils;
using HivModellingTool.ViewModels;
using System;
using System.Windows.Input;

namespace HivModellingTool.Commands
{
    class OverlayTotNumHIVInfChartCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            if (parameter is HivSubModel)
            {
                MainViewModel mvm = MainViewModel.Instance;
                HivSubModel currentHivSubModel = mvm.CurrentHivModel.CurrentHivSubModel;
                HivSubModel ovelayHivSubModel = parameter as HivSubModel;
                return ovelayHivSubModel.IncidenceHasResults && !Equals(currentHivSubModel, ovelayHivSubModel);
            }
            // Parameters that are not a sub-model, null included, leave the command enabled, and
            // Execute ignores them.
            return true;
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public void Execute(object parameter)
        {
            if (parameter is HivSubModel)
            {
                HivSubModel ovelayHivSubModel = parameter as HivSubModel;
                MainViewModel mvm = MainViewModel.Instance;
                HivSubModel currentHivSubModel = mvm.CurrentHivModel.CurrentHivSubModel;

                // The base plot comes from the current sub-model on every execution, and the
                // overlay is added on top.
                HivPlotModel plotModel = PlotCreator.GetTotNumHIVInfPlotModel(PlotCreator.PlotType.TotNumHIVInf, currentHivSubModel);
                currentHivSubModel.TotNumHIVInfPlotModel = PlotCreator.AddOverlayToTotNumHIVInfPlotModel(ref plotModel, ovelayHivSubModel);
            }
        }
    }
}
