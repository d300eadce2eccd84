/*
 * Builds a sub-model for a new risk group in the current HIV model from the current sub-model's
 * risk group, then adds it and selects it. CanExecute is always true, so Execute does its own
 * checks: the parameter must be a MainViewModel that has a current HIV model.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

using HivModellingTool.ViewModels;
using HivModellingTool.Models;
using HivModellingTool.Commands;

namespace HivModellingTool.Commands
{
    class AddNewRiskGroupCommand : ICommand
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
            if (parameter is MainViewModel)
            {
                var mainViewModel = parameter as MainViewModel;
                var hivModel = mainViewModel.CurrentHivModel;

                if (hivModel == null)
                    return;

                var riskGroup = hivModel.CurrentHivSubModel.RiskGroup;

                var riskCategories = new ObservableCollection<RiskCategoryModel>();
                // Only the names are copied from the current risk group. Each new category gets
                // true as its second argument, and no other value of the old categories is passed
                // on.
                foreach (var riskCategory in riskGroup.RiskCategories)
                {
                    var riskCategoryModel = new RiskCategoryModel(riskCategory.Name, true);
                    riskCategories.Add(riskCategoryModel);
                }
                
                var newRiskGroup = new RiskGroupModel(hivModel.GenerateNewRiskGroupName(""), false, riskCategories);
                var newHivSubModel = new HivSubModel(newRiskGroup, hivModel, true, 0);
                
                // The sub-model is added before it is selected, so CurrentHivSubModel is set to a
                // sub-model the model already holds.
                hivModel.AddHivSubModel(newHivSubModel);
                hivModel.CurrentHivSubModel = newHivSubModel;
            }
            }
    }
}
