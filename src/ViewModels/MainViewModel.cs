/*
 * Holds the application-wide state that the WPF views bind to: the open models with a current-item
 * view, the named commands, the run progress text and an elapsed-time clock. The single instance
 * is built through Instance, which also sets up the collection view and the country list, so the
 * private constructor alone leaves it incomplete. AddModel and DeleteModel keep the model list,
 * the used names and ModelsDefined in step. The current sub-model of the current model pushes its
 * RunCurrentIteration here, and each change of that value rebuilds the run message and the
 * remaining-time estimate.
 */
using FirstFloor.ModernUI.Windows.Controls;
using HivModellingTool.Commands;
using System.Windows.Threading;
using HivModellingTool.Models;
using HivModellingTool.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace HivModellingTool.ViewModels
{
    class MainViewModel : BindableBase
    {
        #region Singleton

        private static MainViewModel _instance;
        /// <summary>
        /// The instance is created on first read. The collection view is attached here, not in the
        /// constructor, so CurrentHivModel and AddModel work only on the instance returned by this
        /// property.
        /// </summary>
        public static MainViewModel Instance
        {
            get
            {
                    if (_instance == null)
                    {
                        _instance = new MainViewModel();
                        _instance._hivModelsView = CollectionViewSource.GetDefaultView(_instance._hivModels);
                        _instance.InitializeCountries();
                    }
                    return _instance;
            }
        }

        #endregion

        private ICollectionView _hivModelsView;
        private ObservableCollection<HivModel> _hivModels = new ObservableCollection<HivModel>();

        private List<string> _countries = new List<string>();

        private bool _modelsDefined = false;

        private MainViewModel()
        {
            // Commands (e.g. actions with the core)
            Commands = new Dictionary<string, ICommand>()
            {
                {"NewModelCommand", new NewModelCommand()},
                {"OpenModelCommand", new OpenModelCommand()},
                {"SaveModelCommand", new SaveModelCommand()},
                {"SaveAsModelCommand", new SaveAsModelCommand()},
                {"CloseModelCommand", new CloseModelCommand()},
                {"SendNotificationEmailCommand", new SendNotificationEmailCommand()},
                {"BrowseInputDataPathCommand", new BrowseInputDataPathCommand()},
                {"BrowseOutputResultsPathCommand", new BrowseOutputResultsPathCommand()},
                {"LibraryRunCommand", new StartLibraryRunCommand()},
                {"CancelLibraryRunCommand", new CancelLibraryRunCommand()},
                {"AddNewRiskGroupCommand", new AddNewRiskGroupCommand()},
                {"DeleteRiskGroupCommand", new DeleteRiskGroupCommand()},
            };

            // Ticks every half second between StartTimer and StopTimer, and each tick refreshes
            // ElapsedTime.
            _dispatcherTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(0.5) };
            _dispatcherTimer.Tick += DispatcherTimer_Tick;

            // -1 means no iteration has been reported yet; 0 is the main fit and 1 onward are
            // bootstrap iterations, as read in MainViewModel_PropertyChanged.
            _runCurrentIteration = -1;
            // The view model listens to its own notifications, so that setting RunCurrentIteration
            // rebuilds RunMessage and RemainingRunTime.
            PropertyChanged += MainViewModel_PropertyChanged;
        }

        private void MainViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "RunCurrentIteration")
            {
                int runIterationsCount = CurrentHivModel.IncidenceModelBSIterCount;
                RunMessage = RunCurrentIteration == 0 ? "Performing the main fit" : string.Format("Running bootstrap iteration {0} of {1}", RunCurrentIteration, runIterationsCount);
                // RunMessage and RemainingRunTime are plain auto-properties, so their change
                // notifications are raised by hand here.
                OnPropertyChanged("RunMessage");

                RemainingRunTime = "Remaining time cannot be determined during the main fit";
                // Iteration 1 marks the start of bootstrapping, so its time becomes the base for
                // later estimates; iteration 0 keeps the main-fit text.
                if (RunCurrentIteration == 1)
                {
                    _bootstrapTimeStart = DateTime.Now;
                    RemainingRunTime = "Estimating remaining time";
                }
                else if (RunCurrentIteration > 1)
                {
                    // Average time per finished bootstrap iteration, times the total count, minus
                    // time already spent. Example: at iteration 5, 2 minutes after iteration 1,
                    // with 100 iterations: 120 s / 4 = 30 s, 30 s × 100 = 3000 s, minus 120 s
                    // gives 2880 s, shown as 48:00.
                    TimeSpan time = DateTime.Now - _bootstrapTimeStart;
                    TimeSpan estimatedTime = TimeSpan.FromTicks((time.Ticks / (RunCurrentIteration - 1)) * runIterationsCount) - time;
                    // Shown as whole minutes and seconds, so 1:05:00 remaining shows as 65:00.
                    RemainingRunTime = string.Format("Estimated remaining time: {0:00}:{1:00}", (int)estimatedTime.TotalMinutes, estimatedTime.Seconds);
                }

                OnPropertyChanged("RemainingRunTime");
            }
        }

        /// <summary>
        /// Loads two models from files in a fixed folder and adds each with AddModel, so clashing
        /// names are renamed and each becomes current in turn. The first model is then made current
        /// again.
        /// </summary>
        private void LoadModels()
        {
            string pathPrefix = @"d:\_REPOSITORIES\hiv_deploy\HivModellingTool_v0.2.20\Analysis\Models\";
            HivModel model1 = HivModel.LoadFromFile(pathPrefix + "Exercise_1.xml");
            HivModel model2 = HivModel.LoadFromFile(pathPrefix + "Exercise_2.xml");

            AddModel(model1);
            AddModel(model2);

            _hivModelsView.MoveCurrentToFirst();
        }

        public ObservableCollection<HivModel> HivModels { get { return _hivModels; } }

        /// <summary>
        /// Does nothing for a model that is not in the list. Otherwise it frees the model's name
        /// for reuse, returns the view to the inputs page and clears ModelsDefined when the last
        /// model is removed.
        /// </summary>
        public void DeleteModel(HivModel model)
        {

            if (_hivModels.Contains(model))
            {
                _usedModelNames.Remove(model.Name);
                _hivModels.Remove(model);
                this.SelectedModelView = new Uri("/Content/Inputs.xaml", System.UriKind.Relative);
                this.ModelsDefined = _hivModels.Count > 0;
            }
        }

        public void AddModel(HivModel model)
        {
            // A duplicate or empty name is replaced before it is recorded. For example, a second
            // "Baseline" becomes "Baseline1", or "Baseline2" if that is taken, and an empty name
            // becomes "Model 1".
            if (_usedModelNames.Contains(model.Name) || model.Name == "")
            {
                model.Name = GenerateNewModelName(model.Name);
            }

            _hivModels.Add(model);
            _usedModelNames.Add(model.Name);
            // Makes the new model current, which also subscribes to its current sub-model's
            // changes.
            CurrentHivModel = model;

            this.SelectedModelView = new Uri("/Content/Inputs.xaml", System.UriKind.Relative);
            this.ModelsDefined = _hivModels.Count > 0;
        }

        public List<string> Countries {
            get
            {
                return _countries;
            }
        }

        // ICommands for actions in GUI
        public Dictionary<string, ICommand> Commands { get; private set; }

        public HivModel CurrentHivModel {
            get
            {
                // Null when the view has no current item.
                return _hivModelsView.CurrentItem as HivModel;
            }

            set
            {
                // Value must be non-null with a current sub-model, since both are dereferenced
                // below; the sub-model is marked selected and its iteration changes are forwarded
                // here.
                _hivModelsView.MoveCurrentTo(value);
                value.CurrentHivSubModel.IsSelected = true;
                // Removed before it is added, so reselecting the same model does not subscribe
                // again.
                value.CurrentHivSubModel.PropertyChanged -= this.CurrentHivSubModel_PropertyChanged;
                value.CurrentHivSubModel.PropertyChanged += this.CurrentHivSubModel_PropertyChanged;
            }
        }

        private void CurrentHivSubModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Sub-models that are no longer current, or whose model was closed, stay subscribed
            // and are ignored here.
            if (e.PropertyName == "RunCurrentIteration" && CurrentHivModel != null && sender == CurrentHivModel.CurrentHivSubModel)
            {
                // Copying the iteration here lets MainViewModel_PropertyChanged update the run
                // text shown by the views.
                RunCurrentIteration = (sender as HivSubModel).RunCurrentIteration;
            }
        }


        #region Close window/models handling

        /// <summary>
        /// Lists each changed model by its 1-based position, e.g. "2. Model 1", and asks once
        /// whether to save; Yes saves every changed model. This handler leaves e.Cancel untouched,
        /// so the window closes whichever answer is given.
        /// </summary>
        public void OnWindowClosing(object sender, CancelEventArgs e)
        {
            List<string> unsavedModels = new List<string>();

            for (int i = 0; i < _hivModels.Count; i++)
            {
                if (_hivModels[i].HasChanged)
                    unsavedModels.Add((i + 1) + ". " + _hivModels[i].Name);
            }

            if (unsavedModels.Count > 0)
            {
                ModernDialog messageBox = new ModernDialog
                {
                    Title = "Close",
                    Content = "The following models have unsaved changes:" + "\n\n" + string.Join("\n", unsavedModels.ToArray()) + "\n\n" + "Do you want to save changes before exit?"
                };

                messageBox.Width = 300;
                messageBox.MinWidth = 300;
                // Only Yes and No are offered, and Yes has focus, so Enter saves.
                messageBox.Buttons = new Button[] { messageBox.YesButton, messageBox.NoButton };
                messageBox.YesButton.Focus();
                messageBox.ShowDialog();
                // The dialog has only Yes and No; a dialog closed another way leaves DialogResult
                // null, which saves nothing, as No does.
                bool result = messageBox.DialogResult == true;

                if (result)
                {
                    for (int i = 0; i < _hivModels.Count; i++)
                    {
                        if (_hivModels[i].HasChanged)
                        {
                            _hivModels[i].Save();
                        }
                    }
                }
            }
        }

        #endregion

        #region Timer

        /// <summary>
        /// Resets the elapsed-time base before the first tick and sets ModelRunning, which also
        /// notifies ModelNotRunning.
        /// </summary>
        public void StartTimer()
        {
            _timeStart = DateTime.Now;
            _dispatcherTimer.Start();

            this.ModelRunning = true;
        }

        public void StopTimer()
        {
            _dispatcherTimer.Stop();

            this.ModelRunning = false;
            // Cleared so that no time from the finished run stays on screen.
            ElapsedTime = "";
        }

        #endregion

        #region BindableProperties
        public string ElapsedTime
        {
            get { return _elapsedTime; }
            set
            {
                SetProperty(ref _elapsedTime, value);
            }
        }

        public string RemainingRunTime { get; set; }
        public string RunMessage { get; set; }

        public int RunCurrentIteration
        {
            get { return _runCurrentIteration; }
            set
            {
                SetProperty(ref _runCurrentIteration, value);
            }
        }

        // Used for System tab in Warnings&Errors window
        public string GUIVersion
        {
            // Set in App.OnStartup, so this is null if read before startup has run.
            get { return App.ShortVersionString; }
        }

        public string LibraryVersion
        {
            get { return GenericUtils.GetLibraryVersion(); }
        }

        public string EmailValidationResult
        {
            get { return _emailValidationResult; }
            set
            {
                SetProperty(ref _emailValidationResult, value);
            }
        }

        public bool ModelRunning
        {
            get { return _modelRunning; }
            set
            {
                // ModelNotRunning has no field of its own, so its change is announced here
                // whenever ModelRunning is set.
                SetProperty(ref _modelRunning, value);
                OnPropertyChanged("ModelNotRunning");
            }
        }

        public bool ModelNotRunning
        {
            get { return !ModelRunning; }
        }

        public Uri SelectedModelView
        {
            get { return _selectedModelView; }
            set
            {
                SetProperty(ref _selectedModelView, value);
            }
        }

        private Uri _selectedModelView = new Uri("/Content/Inputs.xaml", System.UriKind.Relative);

        /// <summary>
        /// Names of the models in the list, kept in step by AddModel and DeleteModel and checked by
        /// GenerateNewModelName. Replacing the list through the setter does not change the models
        /// themselves.
        /// </summary>
        public List<string> UsedModelNames
        {
            get { return _usedModelNames; }
            set
            {
                SetProperty(ref _usedModelNames, value);
            }
        }

        public string BuildDate
        {
            get { return GenericUtils.GetBuildTimestamp(); }
        }

        public bool ModelsDefined
        {
            get { return _modelsDefined; }
            set
            {
                SetProperty(ref _modelsDefined, value);
            }
        }
        #endregion

        #region Helpers
        private void InitializeCountries()
        {
            _countries.Add("NL");
            _countries.Add("Other");
        }

        private string GenerateNewModelName(string oldModelName)
        {
            // Appends the smallest counter from 1 that is not yet used, either to the old name or
            // to "Model " when the name is empty. For example, with "Model 1" and "Model 2" taken,
            // an empty name gives "Model 3".
            string modelName = oldModelName != "" ? oldModelName : "Model ";
            ushort i = 1;
            while (_usedModelNames.Contains(modelName + i))
            {
                i++;
            }

            return modelName + i;
        }

        #endregion

        #region Dispather Timer

        private DispatcherTimer _dispatcherTimer;
        /// <summary>
        /// Set by StartTimer; each tick shows the time since then.
        /// </summary>
        private DateTime _timeStart;
        private string _elapsedTime;

        private int _runCurrentIteration;
        private string _emailValidationResult;
        private List<string> _usedModelNames = new List<string>();
        private bool _modelRunning;
        /// <summary>
        /// Time at which bootstrap iteration 1 was reported, used as the base for the
        /// remaining-time estimate.
        /// </summary>
        private DateTime _bootstrapTimeStart;

        private void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Example: 75 seconds after StartTimer this shows "Elapsed time: 00:01:15".
            ElapsedTime = string.Format("Elapsed time: {0:hh\\:mm\\:ss}", DateTime.Now - _timeStart);
        }

        #endregion //Dispather Timer
    }
}
