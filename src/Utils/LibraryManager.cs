/*
 * Wraps a native modelling library through P/Invoke so a model can be run inside a
 * BackgroundWorker. RunModel gives the library a progress callback and a cancellation callback
 * that both go through the worker held in a static field. It then calls the native initialize step
 * and pushes the separator settings and the model's parameters through ModelAdapter's setter
 * imports. After processing the run, it reads a fitted minimum year back into the current
 * sub-model and finalizes. Run state lives on the native side and in static fields, so it is
 * process-wide and each RunModel replaces the previous registrations. Smaller helpers read the
 * library's version string and copy a native array of doubles.
 */
using HivModellingTool.Models;
using HivModellingTool.Properties;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace HivModellingTool.Utils
{
    /// <summary>
    /// Every method and field here is static, so the worker and callback delegates are shared by
    /// all callers rather than held per instance.
    /// </summary>
    public class LibraryManager
    {
        /// <summary>
        /// Every DllImport in this class and in ModelAdapter resolves against this one file name,
        /// so pointing at a different native library means changing only this constant.
        /// </summary>
        private const string DLLEngineName = "HIVModellingLibrary.dll";

        #region Properties
        /// <summary>
        /// RunModel overwrites this on each call, and the cancellation callback reads the field at
        /// the moment the library polls, not when the callback was created.
        /// </summary>
        private static BackgroundWorker wk = null;
        #endregion

        #region Callback Definiton
        /// <summary>
        /// Declared Cdecl so the function pointer handed to the library follows that convention;
        /// the int is marshalled as a 4-byte integer and the text as a null-terminated ANSI string.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void ProgressProviderType([MarshalAs(UnmanagedType.I4)] int value, [MarshalAs(UnmanagedType.LPStr)] string text);

        /// <summary>
        /// Returns an int rather than bool so the native side receives a plain 1 or 0 instead of a
        /// marshalled Boolean.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CancellationPendingType();

        /// <summary>
        /// Kept in static fields so the delegates stay reachable while the native side holds their
        /// function pointers; a delegate referenced only by a local could be garbage-collected
        /// while the library still calls it.
        /// </summary>
        private static ProgressProviderType progressProvider;
        private static CancellationPendingType cancellationPending;

        /// <summary>
        /// Passes a function pointer made from the delegate, which is why the managed delegate has
        /// to outlive the registration.
        /// </summary>
        [DllImport(DLLEngineName, EntryPoint = "registerProgressProvider", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void RegisterProgressProvider(ProgressProviderType fn);

        [DllImport(DLLEngineName, EntryPoint = "registerCancellationPending", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void RegisterCancellationPending(CancellationPendingType fn);
        #endregion

        /// <summary>
        /// These five imports give no calling convention, so the DllImport default applies, unlike
        /// the explicit Cdecl declarations elsewhere; GetLibraryVersion returns a raw pointer that
        /// GetString reads as ANSI text.
        /// </summary>
        [DllImport(DLLEngineName)]
        private static extern IntPtr GetLibraryVersion();

        /// <summary>
        /// Returns a double that RunModel truncates to ushort after processing.
        /// </summary>
        [DllImport(DLLEngineName)]
        private static extern double GetFitMinYear();

        /// <summary>
        /// RunModel calls initialize, process and finalize in that order, with the ModelAdapter
        /// setters placed between the first two.
        /// </summary>
        [DllImport(DLLEngineName)]
        private static extern void InitializeModelRun();

        [DllImport(DLLEngineName)]
        private static extern void ProcessModelRun();

        [DllImport(DLLEngineName)]
        private static extern void FinalizeModelRun();

        /// <summary>
        /// Groups the setter imports that copy settings and model values into the library's state;
        /// RunModel calls its two public methods between InitializeModelRun and ProcessModelRun.
        /// </summary>
        public class ModelAdapter
        {
            #region Model Adapter DllImports
            /// <summary>
            /// Each setter takes a single value: booleans are sent as int 1 or 0, strings as
            /// null-terminated ANSI (LPStr), and years as int or double depending on the entry
            /// point.
            /// </summary>
            [DllImport(DLLEngineName, EntryPoint = "jalbetorSetModelType", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            private static extern void JalbetorSetModelType(int value);

            [DllImport(DLLEngineName, EntryPoint = "jalbetorSetModelVersion", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            private static extern void JalbetorSetModelVersion([MarshalAs(UnmanagedType.LPStr)] string value);

            [DllImport(DLLEngineName, EntryPoint = "jalbetorSetModelInputDataPath", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            private static extern void JalbetorSetModelInputDataPath([MarshalAs(UnmanagedType.LPStr)] string value);

            [DllImport(DLLEngineName, EntryPoint = "jalbetorSetModelOutputResultsPath", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            private static extern void JalbetorSetModelOutputResultsPath([MarshalAs(UnmanagedType.LPStr)] string value);

            [DllImport(DLLEngineName, EntryPoint = "jalbetorSetModelCountry", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            private static extern void JalbetorSetModelCountry([MarshalAs(UnmanagedType.LPStr)] string value);

            [DllImport(DLLEngineName, EntryPoint = "jalbetorSetAutoThetaFix", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            private static extern void JalbetorSetAutoThetaFix(int value);

            [DllImport(DLLEngineName, EntryPoint = "jalbetorSetMinYear", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            private static extern void JalbetorSetMinYear(int value);

            [DllImport(DLLEngineName, EntryPoint = "jalbetorSetMaxYear", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            private static extern void JalbetorSetMaxYear(int value);

            [DllImport(DLLEngineName, EntryPoint = "jalbetorSetFitPosMinYear", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            private static extern void JalbetorSetFitPosMinYear(double value);

            [DllImport(DLLEngineName, EntryPoint = "jalbetorSetFitPosMaxYear", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            private static extern void JalbetorSetFitPosMaxYear(double value);

            [DllImport(DLLEngineName, EntryPoint = "jalbetorSetFitAIDSPosMinYear", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            private static extern void JalbetorSetFitAIDSPosMinYear(double value);

            [DllImport(DLLEngineName, EntryPoint = "jalbetorSetFitAIDSPosMaxYear", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            private static extern void JalbetorSetFitAIDSPosMaxYear(double value);

            [DllImport(DLLEngineName, EntryPoint = "jalbetorSetFitAIDSMinYear", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            private static extern void JalbetorSetFitAIDSMinYear(double value);

            [DllImport(DLLEngineName, EntryPoint = "jalbetorSetFitAIDSMaxYear", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            private static extern void JalbetorSetFitAIDSMaxYear(double value);

            [DllImport(DLLEngineName, EntryPoint = "jalbetorSetFitPosCD4MinYear", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            private static extern void JalbetorSetFitPosCD4MinYear(double value);

            [DllImport(DLLEngineName, EntryPoint = "jalbetorSetFitPosCD4MaxYear", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            private static extern void JalbetorSetFitPosCD4MaxYear(double value);

            [DllImport(DLLEngineName, EntryPoint = "jalbetorSetFitLMMinYear", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            private static extern void JalbetorSetFitLMMinYear(double value);

            [DllImport(DLLEngineName, EntryPoint = "jalbetorSetFitLMMaxYear", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            private static extern void JalbetorSetFitLMMaxYear(double value);

            [DllImport(DLLEngineName, EntryPoint = "jalbetorSetModelNoKnots", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            private static extern void JalbetorSetModelNoKnots(int value);

            [DllImport(DLLEngineName, EntryPoint = "jalbetorSetModelNoTime", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            private static extern void JalbetorSetModelNoTime(int value);

            [DllImport(DLLEngineName, EntryPoint = "jalbetorSetModelCD4Rate", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            private static extern void JalbetorSetModelCD4Rate(int value);

            [DllImport(DLLEngineName, EntryPoint = "jalbetorSetStartIncZero", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            private static extern void JalbetorSetStartIncZero(int value);

            [DllImport(DLLEngineName, EntryPoint = "jalbetorSetModelFitDist", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            private static extern void JalbetorSetModelFitDist(int value);

            [DllImport(DLLEngineName, EntryPoint = "jalbetorSetDelta4Fac", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            private static extern void JalbetorSetDelta4Fac(double value);

            [DllImport(DLLEngineName, EntryPoint = "jalbetorSetMaxIncCorr", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            private static extern void JalbetorSetMaxIncCorr(int value);

            [DllImport(DLLEngineName, EntryPoint = "jalbetorSetSplineType", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            private static extern void JalbetorSetSplineType(int value);

            [DllImport(DLLEngineName, EntryPoint = "jalbetorSetModelDoLHS", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            private static extern void JalbetorSetModelDoLHS(int value);

            [DllImport(DLLEngineName, EntryPoint = "jalbetorSetModelDoBS", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            private static extern void JalbetorSetModelDoBS(int value);

            [DllImport(DLLEngineName, EntryPoint = "jalbetorSetModelNoBootstrap", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            private static extern void JalbetorSetModelNoBootstrap(int value);

            [DllImport(DLLEngineName, EntryPoint = "jalbetorSetModelNoRunLHS", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            private static extern void JalbetorSetModelNoRunLHS(int value);

            [DllImport(DLLEngineName, EntryPoint = "jalbetorSetModelNoRunBS", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            private static extern void JalbetorSetModelNoRunBS(int value);

            [DllImport(DLLEngineName, EntryPoint = "jalbetorSetModelDoLondonMethod", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            private static extern void JalbetorSetModelDoLondonMethod(int value);

            [DllImport(DLLEngineName, EntryPoint = "jalbetorSetModelDoLondonType1Method", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            private static extern void JalbetorSetModelDoLondonType1Method(int value);

            [DllImport(DLLEngineName, EntryPoint = "jalbetorSetModelDoLondonType2Method", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            private static extern void JalbetorSetModelDoLondonType2Method(int value);

            [DllImport(DLLEngineName, EntryPoint = "jalbetorSetLMType", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            private static extern void JalbetorSetLMType(int value);

            [DllImport(DLLEngineName, EntryPoint = "jalbetorSetLMRateW", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            private static extern void JalbetorSetLMRateW(double value);

            [DllImport(DLLEngineName, EntryPoint = "jalbetorSetLMNoBootstrap", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            private static extern void JalbetorSetLMNoBootstrap(int value);

            [DllImport(DLLEngineName, EntryPoint = "jalbetorSetModelDoIncidenceMethod", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            private static extern void JalbetorSetModelDoIncidenceMethod(int value);

            [DllImport(DLLEngineName, EntryPoint = "jalbetorSetRDisp", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            private static extern void JalbetorSetRDisp(double value);

            /// <summary>
            /// Called once per entry of the model's Tc list with that entry's interval, a 1/0 flag,
            /// a main value and a min and max range.
            /// </summary>
            [DllImport(DLLEngineName, EntryPoint = "jalbetorSetModelTc", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            private static extern void JalbetorSetModelTc(
                int id, int lhs, double valmain, double rangemin, double rangemax);

            [DllImport(DLLEngineName, EntryPoint = "jalbetorSetModelTheta", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            private static extern void JalbetorSetModelTheta(int index, int value);

            /// <summary>
            /// The row and column here, like the index passed to JalbetorSetModelTheta, are 1-based
            /// because SetModel adds one to each zero-based C# index.
            /// </summary>
            [DllImport(DLLEngineName, EntryPoint = "jalbetorSetModelDelta", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            private static extern void JalbetorSetModelDelta(int r, int c, int value);

            [DllImport(DLLEngineName, EntryPoint = "jalbetorSetCILowerBoundPerc", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            private static extern void JalbetorSetCILowerBoundPerc(double value);

            [DllImport(DLLEngineName, EntryPoint = "jalbetorSetCIUpperBoundPerc", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            private static extern void JalbetorSetCIUpperBoundPerc(double value);

            [DllImport(DLLEngineName, EntryPoint = "jalbetorSetNIterMax", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            private static extern void JalbetorSetNIterMax(int value);

            [DllImport(DLLEngineName, EntryPoint = "jalbetorSetStartRandom", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            private static extern void JalbetorSetStartRandom(int value);

            [DllImport(DLLEngineName, EntryPoint = "jalbetorSetDecimalSeparator", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            private static extern void JalbetorSetDecimalSeparator([MarshalAs(UnmanagedType.LPStr)] string value);

            [DllImport(DLLEngineName, EntryPoint = "jalbetorSetListSeparator", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            private static extern void JalbetorSetListSeparator([MarshalAs(UnmanagedType.LPStr)] string value);
            #endregion

            #region Model Adapter functions
            /// <summary>
            /// Sends the decimal and list separators from application settings; it reads nothing
            /// from the model, and RunModel calls it before SetModel.
            /// </summary>
            public static void SetSettings()
            {
                JalbetorSetDecimalSeparator(Settings.Default.DecimalSeparator);
                JalbetorSetListSeparator(Settings.Default.ListSeparator);
            }

            /// <summary>
            /// UpdateParameters runs before any property is read, so every value sent below is
            /// taken after that update.
            /// </summary>
            public static void SetModel(HivModel model, TemporaryFilesManager tempFilesMgr)
            {
                model.UpdateParameters();

                // The input and output folders come from the temporary files manager, not from the
                // model.
                JalbetorSetModelInputDataPath(tempFilesMgr.TempFilesDataPath);
                JalbetorSetModelOutputResultsPath(tempFilesMgr.TempFilesResultsPath);
                JalbetorSetModelDoIncidenceMethod(model.IncidenceModelRun ? 1 : 0);
                // Inverted flag: full data sends 0, anything else sends 1.
                JalbetorSetAutoThetaFix(model.IncidenceModelFullData ? 0 : 1);
                JalbetorSetModelDoLondonMethod(model.LondonModelRun ? 1 : 0);
                JalbetorSetModelDoLondonType1Method(model.LondonType1ModelRun ? 1 : 0);
                JalbetorSetModelDoLondonType2Method(model.LondonType2ModelRun ? 1 : 0);
                JalbetorSetMinYear(model.IncidenceModelMinYear);
                // The library receives one year past the model's maximum, e.g. a max year of 2015
                // is sent as 2016, while the min year is sent unchanged.
                JalbetorSetMaxYear(model.IncidenceModelMaxYear + 1);
                JalbetorSetFitPosMinYear(model.IncidenceModelMinFitPos);
                JalbetorSetFitPosMaxYear(model.IncidenceModelMaxFitPos);
                JalbetorSetFitPosCD4MinYear(model.IncidenceModelMinFitCD4);
                JalbetorSetFitPosCD4MaxYear(model.IncidenceModelMaxFitCD4);
                JalbetorSetFitAIDSMinYear(model.IncidenceModelMinFitAIDS);
                JalbetorSetFitAIDSMaxYear(model.IncidenceModelMaxFitAIDS);
                JalbetorSetFitAIDSPosMinYear(model.IncidenceModelMinFitHIVAIDS);
                JalbetorSetFitAIDSPosMaxYear(model.IncidenceModelMaxFitHIVAIDS);
                JalbetorSetModelNoTime(model.IncidenceModelNumTimeIntervals);

                // Reused for both the delta and the theta array sizes.
                int rows, cols;

                // One native call per Tc entry; an empty list sends none.
                foreach (var lhsVar in model.IncidenceModelTc)
                {
                    JalbetorSetModelTc(lhsVar.Interval, lhsVar.Lhs ? 1 : 0,
                            lhsVar.ValMain, lhsVar.RangeMin, lhsVar.RangeMax);
                }

                // Delta is sent cell by cell, row by row, with 1-based indices: a 2x3 array yields
                // six calls, from (1,1) to (2,3).
                rows = model.IncidenceModelDelta.GetLength(0);
                cols = model.IncidenceModelDelta.GetLength(1);

                for (int r = 0; r < rows; r++)
                {
                    for (int c = 0; c < cols; c++)
                    {
                        JalbetorSetModelDelta(r + 1, c + 1, model.IncidenceModelDelta[r, c]);
                    }
                }

                // Only row 0 of theta is sent; with four columns the calls use indices 1 to 4, and
                // any further rows are not read.
                cols = model.IncidenceModelTheta.GetLength(1);
                for (int c = 0; c < cols; c++)
                {
                    JalbetorSetModelTheta(c + 1, model.IncidenceModelTheta[0, c]);
                }

                JalbetorSetModelCountry(model.IncidenceModelCountry);
                // Enums are sent as their underlying integers, so renumbering or reordering their
                // members changes what the library receives.
                JalbetorSetModelFitDist((int)model.IncidenceModelDistributionFit);
                JalbetorSetRDisp(model.IncidenceModelRDisp);
                JalbetorSetModelNoKnots(model.IncidenceModelKnotsCount);
                JalbetorSetStartIncZero(model.IncidenceModelStartIncZero ? 1 : 0);
                JalbetorSetDelta4Fac(model.IncidenceModelDelta4Fac);
                JalbetorSetMaxIncCorr(model.IncidenceModelMaxIncCorr ? 1 : 0);
                JalbetorSetSplineType((int)model.IncidenceModelSplineType);

                JalbetorSetLMRateW(model.LondonModelRateW);
                JalbetorSetLMNoBootstrap(model.LondonModelBSIterCount);

                // Bootstrap sends a run flag, an iteration count and a start iteration; the LHS
                // block below sends only a flag and a start iteration.
                JalbetorSetModelDoBS(model.IncidenceModelBSRun ? 1 : 0);
                JalbetorSetModelNoBootstrap(model.IncidenceModelBSIterCount);
                JalbetorSetModelNoRunBS(model.IncidenceModelBSStartIter);

                JalbetorSetModelDoLHS(model.IncidenceModelLHSRun ? 1 : 0);
                JalbetorSetModelNoRunLHS(model.IncidenceModelLHSStartIter);

                JalbetorSetFitLMMinYear(model.LondonModelMinYear);
                JalbetorSetFitLMMaxYear(model.LondonModelMaxYear);
                // Fixed bounds giving a central 95% interval (0.975 − 0.025 = 0.95); they are read
                // from neither the model nor the settings.
                JalbetorSetCILowerBoundPerc(0.025);
                JalbetorSetCIUpperBoundPerc(0.975);

                // Global settings
                JalbetorSetNIterMax(Settings.Default.NIterMax);
                // The Boolean setting is converted to 1 or 0, the same way as the model flags.
                JalbetorSetStartRandom(Settings.Default.StartRandom ? 1 : 0);
            }
            #endregion
        }

        /// <summary>
        /// Runs model.
        /// </summary>
        /// <param name="model">object containing information about the model</param>
        /// <param name="tempFilesMgr">object that manages temporary files used in the model</param>
        /// <param name="worker">background worker that receives progress and signals cancellation</param>
        public static void RunModel(HivModel model, TemporaryFilesManager tempFilesMgr, BackgroundWorker worker)
        {
            // The worker has to be stored before the callbacks are built, because the cancellation
            // lambda reads this field every time the library polls it.
            wk = worker;
            // BackgroundWorker.ReportProgress(int, object) binds to this (int, string) delegate
            // because a string can be passed where object is expected; the library's text arrives
            // as the progress event's UserState.
            progressProvider = new ProgressProviderType(wk.ReportProgress);
            RegisterProgressProvider(progressProvider);

            // Turns the worker's Boolean CancellationPending into the 1/0 int the delegate
            // returns; e.g. after CancelAsync on a worker that supports cancellation, the next
            // poll returns 1.
            cancellationPending = () =>
                {
                    if (wk.CancellationPending)
                    {
                        return 1;
                    }
                    else
                    {
                        return 0;
                    }
                };
            RegisterCancellationPending(cancellationPending);

            // Both callbacks are registered before initialization, and SetSettings is sent before
            // SetModel.
            InitializeModelRun();
            LibraryManager.ModelAdapter.SetSettings();
            LibraryManager.ModelAdapter.SetModel(model, tempFilesMgr);

            // Blocks the calling thread until the native call returns; meanwhile progress and
            // cancellation pass only through the registered callbacks.
            ProcessModelRun();

            // Update the model
            model.CurrentHivSubModel.RunIncidenceModelFitMinYear = (ushort)GetFitMinYear();

            // Finalizing comes after the fitted minimum year has been copied into the current
            // sub-model; that double is cast to ushort, so 1990.0 becomes 1990 and any fraction is
            // dropped.
            FinalizeModelRun();
        }

        /// <summary>
        /// Asks the library to drop both callbacks; the delegates stay in their static fields, and
        /// the next RunModel registers new ones.
        /// </summary>
        public static void UnregisterCallbacks()
        {
            UnRegisterProgressProvider();
            UnRegisterCancellationPending();
        }

        /// <summary>
        /// Writes the value and the message to the console on separate lines; its parameters match
        /// ProgressProviderType.
        /// </summary>
        private static void ProgressHandler(int value, string text)
        {
            Console.WriteLine("Value: " + value);
            Console.WriteLine("Message: " + text);
        }

        /// <summary>
        /// Copies the null-terminated ANSI text at the pointer into a new managed string and leaves
        /// the native buffer as it is.
        /// </summary>
        private static string GetString(IntPtr pointer)
        {
            return Marshal.PtrToStringAnsi(pointer);
        }

        /// <summary>
        /// The library returns a pointer, and GetString turns it into text.
        /// </summary>
        public static string GetVersion()
        {
            return GetString(GetLibraryVersion());
        }

        /// <summary>
        /// Gets the dimensions first, then allocates one flat array of rows times columns, e.g. 3
        /// rows and 4 columns give 12 doubles, and lets the library write directly into it.
        /// </summary>
        public static double[] GetNativeArray()
        {
            int rowCount, colCount;
            GetArraySize(out rowCount, out colCount);
            double[] result = new double[rowCount * colCount];
            // Pinning stops the garbage collector from moving the array while native code writes
            // through its address; the handle is freed as soon as GetArray returns, so the pin
            // lasts only for that call.
            GCHandle handle = GCHandle.Alloc(result, GCHandleType.Pinned);
            IntPtr pointer = handle.AddrOfPinnedObject();
            GetArray(pointer, rowCount, colCount);
            handle.Free();
            return result;
        }

        /// <summary>
        /// GetNativeArray passes a buffer of rowCount * colCount doubles together with the same
        /// sizes that GetArraySize reported.
        /// </summary>
        [DllImport(DLLEngineName, EntryPoint = "GetArray", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetArray(IntPtr result, int rowCount, int colCount);

        /// <summary>
        /// Returns both dimensions through out parameters rather than a return value.
        /// </summary>
        [DllImport(DLLEngineName, EntryPoint = "GetArraySize", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetArraySize(out int rowCount, out int colCount);

        [DllImport(DLLEngineName, EntryPoint = "TestJoin", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern void TestJoin();

        /// <summary>
        /// Counterparts of the two register imports; UnregisterCallbacks calls both of them
        /// together.
        /// </summary>
        [DllImport(DLLEngineName, EntryPoint = "unRegisterProgressProvider", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void UnRegisterProgressProvider();

        [DllImport(DLLEngineName, EntryPoint = "unRegisterCancellationPending", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void UnRegisterCancellationPending();
    }
}
