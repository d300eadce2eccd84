using FirstFloor.ModernUI.Windows.Controls;
using HivModellingTool.Controls;
using HivModellingTool.Models;
using HivModellingTool.Properties;
using HivModellingTool.Utils;
using HivModellingTool.ViewModels;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace HivModellingTool.Commands
{
    /// <summary>
    /// Command object to start a new model run
    /// </summary>
    internal class StartLibraryRunCommand : ICommand
    {
        private BackgroundWorker _worker;

        /// <summary>
        /// Disabled while a run is in progress. Otherwise enabled only when the current model, the
        /// one that Execute runs, has a run method flag set, so an empty model list gives false.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            //check for an existing steering file
            if (parameter is MainViewModel)
            {
                MainViewModel model = parameter as MainViewModel;

                if (model.ModelRunning)
                    return false;

                //check that the filename has been set or the changed flag is true
                // -- enable the run button
                bool canRun = false;

                //check if files is open (1st run will be false as files list will be zero)
                foreach (HivModel hivModel in model.HivModels)
                    if (hivModel == model.CurrentHivModel && (hivModel.IncidenceModelRun || hivModel.LondonModelRun))
                    {
                        canRun = true;
                        break;
                    }

                return canRun;
            }

            return false;
        }

        /// <summary>
        /// Relies on CommandManager.RequerySuggested, so WPF re-queries CanExecute on input and
        /// focus changes without an explicit raise.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                CommandManager.RequerySuggested += value;
            }
            remove
            {
                CommandManager.RequerySuggested -= value;
            }
        }

        /// <summary>
        /// Null until Execute has been called at least once.
        /// </summary>
        public BackgroundWorker Worker { get { return _worker; } }

        /// <summary>
        /// Reset at the start of every DoWork. It is read after the library call and in the
        /// completion handler, where it decides whether results are processed.
        /// </summary>
        public bool RunCancelled { get; set; }

        public void Execute(object parameter)
        {
            if (parameter is MainViewModel)
            {
                MainViewModel vm = parameter as MainViewModel;

                HivModel currentModel = vm.CurrentHivModel;
                HivSubModel currentHivSubModel = currentModel.CurrentHivSubModel;

                TemporaryFilesManager tempFilesMgr = new TemporaryFilesManager(currentModel);

                _worker = new BackgroundWorker() { WorkerReportsProgress = true, WorkerSupportsCancellation = true };

                // Captured on the thread that calls Execute, so DoWork, which runs on a pool
                // thread, can marshal view changes back to it.
                Dispatcher uiThreadDispatcher = Dispatcher.CurrentDispatcher;
                // Raised on the thread that started the worker. The iteration is capped at 1000
                // before the ushort cast, so a report of 1500 shows as 1000.
                _worker.ProgressChanged += (sender, eventsArgs) =>
                {
                    currentHivSubModel.RunLog += eventsArgs.UserState.ToString();
                    currentHivSubModel.RunCurrentIteration = (ushort)Math.Min(1000, eventsArgs.ProgressPercentage);
                };

                _worker.DoWork += (sender, eventsArgs) =>
                {
                    // Invoke is synchronous, so the view has switched before the run begins.
                    if (Settings.Default.ShowRunLog)
                        uiThreadDispatcher.Invoke(new Action(() => { vm.SelectedModelView = new Uri("/Content/RunLog.xaml", UriKind.Relative); }));
                    else
                        uiThreadDispatcher.Invoke(new Action(() => { vm.SelectedModelView = new Uri("/Content/Inputs.xaml", UriKind.Relative); }));

                    vm.StartTimer();

                    RunCancelled = false;

                    // With neither method flag set, DoWork does nothing, but the completion
                    // handler still runs.
                    if (currentModel.IncidenceModelRun || currentModel.LondonModelRun)
                    {
                        // The temp folders and exported inputs must exist before the library is
                        // started.
                        tempFilesMgr.CreateTempFolders();

                        tempFilesMgr.ExportInputFilesForRiskGroup(currentModel.CurrentHivSubModel);

                        //update progress indicator
                        currentHivSubModel.RunCurrentIteration = -1;
                        // Set before the log line because that line formats the start time.
                        currentHivSubModel.RunStartTime = DateTime.Now;
                        currentHivSubModel.RunLog = string.Format("Start time: {0}\n", GenericUtils.ConvertDateToString(currentModel.CurrentHivSubModel.RunStartTime));

                        //run library routine
                        LibraryManager.RunModel(currentModel, tempFilesMgr, sender as BackgroundWorker);

                        //update log
                        if (RunCancelled)
                            currentHivSubModel.RunLog += "Run cancelled\n";
                    }
                };

                // Runs for every completion, whether the run succeeded, failed or was cancelled.
                // Callbacks are unregistered first, before any result handling.
                _worker.RunWorkerCompleted += (sender, eventsArgs) =>
                {
                    //unregister external libaray callbacks
                    LibraryManager.UnregisterCallbacks();

                    currentHivSubModel.RunEndTime = DateTime.Now;
                    // Elapsed time is end minus start. For example, 10:00:00 to 10:02:30 logs
                    // "00:02:30" in the "c" format.
                    currentHivSubModel.RunElapsedTime = currentHivSubModel.RunEndTime - currentHivSubModel.RunStartTime;
                    currentHivSubModel.RunLog += string.Format("End time: {0}\n", currentHivSubModel.RunEndTimeStr);
                    currentHivSubModel.RunLog += string.Format("Elapsed time: {0}\n", currentHivSubModel.RunElapsedTime.ToString("c"));

                    Exception error = eventsArgs.Error;

                    // Results are handled only for runs that were neither cancelled nor failed. The
                    // move comes before parsing because parsing is given the destination results
                    // path.
                    if (!RunCancelled && error == null)
                    {
                        try
                        {
                            //move process files from the temp folder to the destination folder

                            //move the outcomes and model output files too
                            tempFilesMgr.MoveResultsFromTempToDestFolder(currentHivSubModel);

                            //parse and create output tables
                            currentHivSubModel.CreateOutputTablesAndCharts(currentModel.AbsoluteOutputResultsPath);

                            // The spreadsheet template is copied only for incidence method runs.
                            if (Settings.Default.ExportExcelTemplate && currentModel.IncidenceModelRun)
                            {
                                tempFilesMgr.CopyExcelTemplateToDestFolder(currentHivSubModel);
                            }

                            if (Settings.Default.ExportCharts)
                            {
                                int chartWidth = Settings.Default.ChartWidth;
                                int chartHeight = Settings.Default.ChartHeight;
                                PlotCreator.ExportFormat chartExportFormat = PlotCreator.ExportFormat.Png;
                                PlotCreator.ExportAllPlotsToFile(currentHivSubModel, currentModel.AbsoluteOutputResultsPath, chartWidth, chartHeight, chartExportFormat);
                            }

                            uiThreadDispatcher.Invoke(new Action(() => { vm.SelectedModelView = new Uri("/Content/OutputGoodnessOfFit.xaml", UriKind.Relative); }));
                        }
                        catch (ExcelTemplLockedException ex)
                        {
                            // The export runs here, after DoWork, so its error never reaches
                            // eventsArgs.Error; it is shown below once the run is tidied up.
                            error = ex;
                        }
                    }

                    // The temp folders are deleted whether or not the run was cancelled.
                    tempFilesMgr.DeleteTempFolders();

                    vm.StopTimer();

                    // A locked spreadsheet template and a failed run each produce a message here.
                    if (error != null)
                    {
                        if (error is ExcelTemplLockedException)
                        {
                            //show a notification message
                            ModernDialog dialog = new ModernDialog
                            {
                                Title = "Data export information",
                                Content = "Excel template file for charts cannot be updated with\nthis run data because it is locked by another application."
                            };
                            dialog.Buttons = new Button[] { dialog.OkButton };
                            dialog.ShowDialog();
                        }
                        else
                        {
                            ModernDialog dialog = new ModernDialog { Title = "Run error", Content = "The model run failed:\n" + error.Message };
                            dialog.Buttons = new Button[] { dialog.OkButton };
                            dialog.ShowDialog();
                        }
                    }
                };

                _worker.RunWorkerAsync();

                _worker.Dispose();
            }
        }
    }
}
