using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using HivModellingTool.Models;
using HivModellingTool.Properties;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Annotations;
using OxyPlot.Series;

namespace HivModellingTool.Utils
{
    public static class PlotCreator
    {
        #region Fields and Enums
        /// <summary>
        /// The accepted export file that will be used when exporting plots to a file
        /// </summary>
        [Flags]
        public enum ExportFormat
        {
            /// <summary>
            /// The only member has the value 0. So (exportFormat &amp; Png) == Png is always true,
            /// and every call writes PNG files whatever flag is passed in.
            /// </summary>
            Png = 0,
        }

        /// <summary>
        /// Defines types of plots. Not all plots will have confidence intervals or the ability to be overlaid
        /// </summary>
        /// <remarks>MUST BE THE SAME AS GetColumnNames()</remarks>
        public enum PlotType
        {
            HIVDiagnoses,
            CD4Counts1,
            CD4Counts2,
            CD4Counts3,
            CD4Counts4,
            AIDSCasesCount,
            HIVAIDSCasesCount,
            NumHIVInf,
            TimeToDiagnosis,
            AvgTimeToDiagnosis,
            TotNumHIVInf,
            PropUndiag,
            London200,
            London350
        }

        private static OxyColor _color1 = OxyColor.FromRgb(105, 176, 35);
        private static OxyColor _color1_ci = OxyColor.FromAColor(50, _color1);
        private static OxyColor _color2 = OxyColor.FromRgb(199, 199, 199);
        /// <summary>
        /// The model band gets a higher alpha than the others so that the grey model band stands
        /// out against the green data lines.
        /// </summary>
        private static OxyColor _color2_ci = OxyColor.FromAColor(70, _color2);    //Note: alpha = 70 to make model oustanding
        private static OxyColor _color3 = OxyColor.FromRgb(123, 188, 192);
        private static OxyColor _color3_ci = OxyColor.FromAColor(50, _color3);
        private static OxyColor _color4 = OxyColor.FromRgb(157, 139, 86);
        private static OxyColor _color4_ci = OxyColor.FromAColor(50, _color4);
        private static OxyColor _color5 = OxyColor.FromRgb(206, 128, 206);
        private static OxyColor _color5_ci = OxyColor.FromAColor(50, _color5);
        static OxyColor _baseDataColor = _color1;
        static OxyColor _baseModelColor = _color2;
        static OxyColor _baseConfIntervalColor = OxyColor.FromAColor(50, _baseModelColor);
        static OxyColor _overlayDataColor = _color4;
        /// <summary>
        /// The overlay model color is the overlay data color at alpha 50, and its band is alpha 50
        /// on top of that. This makes the overlay band very faint.
        /// </summary>
        static OxyColor _overlayModelColor = OxyColor.FromAColor(50, _overlayDataColor);
        static OxyColor _overlayConfIntervalColor = OxyColor.FromAColor(50, _overlayModelColor);



        /// <summary>
        /// An annotation that draws one line of free text, such as a version or run end time, below
        /// the plot area. The position comes from the model height, not from data coordinates.
        /// </summary>
        public class TimeStampAnnotation : Annotation
        {
            private int _line = 1;   // number 1 or 2

            public TimeStampAnnotation(int line = 1)
            {
                _line = line;
            }

            public string Text { get; set; }
            

            public override void Render(IRenderContext rc)
            {
                // Any value other than 1 is drawn on the lower line, not just 2.
                double bottomMargin = 6;

                if (_line == 1)
                {
                    bottomMargin = 20;
                }
                else
                {
                    bottomMargin = 6;
                }

                // The base renders first, then the text is drawn on top at a fixed position near
                // the bottom-left corner. Where it lands does not depend on the axes, so it does
                // not move when the data changes.
                base.Render(rc);
                var x = 7;
                // Y is measured from the top of the whole plot model, so line 1 (margin 20) sits
                // above line 2 (margin 6). Both stay inside the 30 units of extra padding from
                // AdjustBottomMargin.
                var y = PlotModel.Height - bottomMargin;
                var hAlignment = OxyPlot.HorizontalAlignment.Left;
                var vAlignment = OxyPlot.VerticalAlignment.Bottom;
                rc.DrawText(new ScreenPoint(x, y), Text, OxyColors.Black,
                            "Arial", 10, 400, 0, hAlignment, vAlignment);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Export plots to outputPath. Helper method to ExportAllPlotsToFile
        /// </summary>
        /// <param name="hivSubModel">The HivSubModel for exporting the plots</param>
        /// <param name="outputPath">The file save location to export plots to</param>
        /// <param name="width">The width of saved plot image</param>
        /// <param name="height">The height of saved plot image</param>
        /// <param name="exportFormat">The format to save the plots as. PNG is default</param>
        public static void ExportAllPlotsToFile(HivSubModel hivSubModel, string outputPath, int width, int height, ExportFormat exportFormat = ExportFormat.Png)
        {
            string outputName = hivSubModel.Name;
            // Only the models listed in _plotNames are exported. Each one is read from a
            // HivSubModel property by name through reflection, so renaming a property without
            // updating the list makes GetProperty return null and the next line throw.
            foreach (var plotName in _plotNames)
            {
                var propName = plotName.Item1;
                var plotNameSuffix = plotName.Item2;
                var incOrLon = plotName.Item3;
                var checkIfHasResult = false;
                // A plot is exported only when its group ("Incidence" or "London") has results.
                // Any other group string is never exported.
                if ((incOrLon == "Incidence" && hivSubModel.IncidenceHasResults) || (incOrLon == "London" && hivSubModel.LondonHasResults))
                {
                    checkIfHasResult = true;
                }
                // This check is applied after the results check so that it can only turn the
                // export off, never on.
                if (!hivSubModel.Parent.IncidenceModelFullData && propName.Equals("PropUndiagPlotModel"))
                {
                    // user does NOT want results from undiagnosed population (propUndiagn), so skip printing this plot
                    checkIfHasResult = false;
                }
                if (!checkIfHasResult)
                {
                    continue;
                }
                var propInfo = hivSubModel.GetType().GetProperty(propName);
                // If the property exists but holds null or another type, the plot is skipped
                // without an error.
                var plot = propInfo.GetValue(hivSubModel, null) as HivPlotModel;
                if (plot != null)
                {
                    if ((exportFormat & ExportFormat.Png) == ExportFormat.Png)
                    {
                        // Export to a PNG format. For example, HIVDiagnoses_HIV_diagnoses.png
                        var pngExporter = new OxyPlot.Wpf.PngExporter { Width = width, Height = height };
                        // File.Create overwrites an existing file with the same name. The name is
                        // built from the sub-model name and the suffix, so two sub-models with the
                        // same name overwrite each other's images. An invalid path or name throws
                        // out of the loop, so plots later in the list are not written.
                        using (var fs = File.Create(Path.Combine(outputPath, outputName + "_" + plotNameSuffix + ".png")))
                        {
                            pngExporter.Export(plot, fs);
                        }
                    }
                }
            }
        }

        #region Incidence Plots

        /// <summary>
        /// Get the goodness of fit HivPlotModel for the given plot type and HivSubModel
        /// </summary>
        /// <param name="plotType">The HIV plot type. Example: PlotType.CD4Counts1</param>
        /// <param name="hivSubModel">The current HivSubModel of goodness of fit to use</param>
        /// <returns>The goodness of fit HivPlotModel initialised with the given plot type and HivSubModel</returns>
        public static HivPlotModel GetGoodnessOfFitPlotModel(PlotType plotType, HivSubModel hivSubModel)
        {
            var plotModel = new HivPlotModel(plotType)
            {
                HivModelName = hivSubModel.Parent.Name,
                HivSubModelName = hivSubModel.Name
            };
            var columnNames = GetColumnNames(plotType);
            // Only the four-column fit plot types are built. For any other type the model is
            // returned with no series, axes or legend.
            if (columnNames.Length == 4) // 4 = using None CI model
            {
                var minYear = hivSubModel.Parent.IncidenceModelMinYear;
                var maxYear = hivSubModel.Parent.IncidenceModelMaxYear;
                var minFitYear = hivSubModel.Parent.IncidenceModelMinYear;
                var maxFitYear = hivSubModel.Parent.IncidenceModelMaxYear;
                if (plotType == PlotType.HIVDiagnoses)
                {
                    minFitYear = hivSubModel.Parent.IncidenceModelMinFitPos;
                    maxFitYear = hivSubModel.Parent.IncidenceModelMaxFitPos;
                }
                else if (plotType == PlotType.CD4Counts1 ||
                         plotType == PlotType.CD4Counts2 ||
                         plotType == PlotType.CD4Counts3 ||
                         plotType == PlotType.CD4Counts4)
                {
                    minFitYear = hivSubModel.Parent.IncidenceModelMinFitCD4;
                    maxFitYear = hivSubModel.Parent.IncidenceModelMaxFitCD4;
                }
                else if (plotType == PlotType.AIDSCasesCount)
                {
                    minFitYear = hivSubModel.Parent.IncidenceModelMinFitAIDS;
                    maxFitYear = hivSubModel.Parent.IncidenceModelMaxFitAIDS;
                    // The AIDS plot also limits the model lines to its own fit window, not to the
                    // full model years.
                    minYear = hivSubModel.Parent.IncidenceModelMinFitAIDS;
                    maxYear = hivSubModel.Parent.IncidenceModelMaxFitAIDS;
                }
                else if (plotType == PlotType.HIVAIDSCasesCount)
                {
                    minFitYear = hivSubModel.Parent.IncidenceModelMinFitHIVAIDS;
                    maxFitYear = hivSubModel.Parent.IncidenceModelMaxFitHIVAIDS;
                }

                // Without full data, the lines start at the run's fit start year, but the fit
                // window used for the "Data used" line is left as it is.
                if (!hivSubModel.Parent.IncidenceModelFullData)
                {
                    minYear = GetMinYear(hivSubModel);
                    // min fit year and max fit year remain the same
                }
                // get plot data
                var modelPoints = GetDataPoints(hivSubModel.IncidenceOutputTable, columnNames[0], minYear, maxYear);
                var modelMinPoints = GetDataPoints(hivSubModel.ConfIntervalsTable, columnNames[1], minYear, maxYear);
                var modelMaxPoints = GetDataPoints(hivSubModel.ConfIntervalsTable, columnNames[2], minYear, maxYear);

                AddAreaSeries(ref plotModel, "Min-max", modelMinPoints, modelMaxPoints, _baseConfIntervalColor);
                AddLineSeries(ref plotModel, "Mean", modelPoints, _baseModelColor, LineStyle.Dash, 2);

                var dataPoints = GetDataPoints(hivSubModel.IncidenceOutputTable, columnNames[3], minFitYear, maxFitYear);
                // 0 to 10000 takes every row. The dotted "NOT used" line is drawn first, so the
                // solid "Data used" line over the fit window covers it, and only years outside the
                // window still show as dotted.
                var allDataPoints = GetDataPoints(hivSubModel.IncidenceOutputTable, columnNames[3], 0, 10000);
                AddLineSeries(ref plotModel, "Data NOT used", allDataPoints, _baseDataColor, LineStyle.Dot, 2);
                AddLineSeries(ref plotModel, "Data used", dataPoints, _baseDataColor, LineStyle.Solid, 2);

                // The x axis always spans the parent's full model years, even when the series are
                // cut to a shorter range. This keeps the main chart and overlays on the same
                // scale.
                AddAxis(ref plotModel, "Year", AxisPosition.Bottom, "", false, hivSubModel.Parent.IncidenceModelMinYear, hivSubModel.Parent.IncidenceModelMaxYear);
                AddAxis(ref plotModel, "Count", AxisPosition.Left);
                AddLegend(ref plotModel);
                AddVersionTimestamp(ref plotModel, hivSubModel.RunVersion, hivSubModel.RunEndTimeStr);
                AdjustBottomMargin(ref plotModel);
            }

            return plotModel;
        }

        /// <summary>
        /// Add the overlay plot to the given current goodness of fit HivPlotModel
        /// </summary>
        /// <param name="plotModel">The goodness of fit HivPlotModel that will have the overlay plot added to it</param>
        /// <param name="hivSubModel">The overlay HivSubModel</param>
        /// <returns>The goodness of fit HivPlotModel with the overlay plot added</returns>
        /// <remarks>If the overlay is not possible, plotModel is returned unmoodified</remarks>
        public static HivPlotModel AddOverlayToGoodnessOfFitPlotModel(ref HivPlotModel plotModel, HivSubModel hivSubModel)
        {
            var plotType = plotModel.HivPlotType;
            var columnNames = GetColumnNames(plotType);
            if (columnNames.Length == 4) // 4 = using None CI model
            {
                var minYear = hivSubModel.Parent.IncidenceModelMinYear;
                var maxYear = hivSubModel.Parent.IncidenceModelMaxYear;
                var minFitYear = hivSubModel.Parent.IncidenceModelMinYear;
                var maxFitYear = hivSubModel.Parent.IncidenceModelMaxYear;
                if (plotType == PlotType.HIVDiagnoses)
                {
                    minFitYear = hivSubModel.Parent.IncidenceModelMinFitPos;
                    maxFitYear = hivSubModel.Parent.IncidenceModelMaxFitPos;
                }
                else if (plotType == PlotType.CD4Counts1 ||
                         plotType == PlotType.CD4Counts2 ||
                         plotType == PlotType.CD4Counts3 ||
                         plotType == PlotType.CD4Counts4)
                {
                    minFitYear = hivSubModel.Parent.IncidenceModelMinFitCD4;
                    maxFitYear = hivSubModel.Parent.IncidenceModelMaxFitCD4;
                }
                else if (plotType == PlotType.AIDSCasesCount)
                {
                    minFitYear = hivSubModel.Parent.IncidenceModelMinFitAIDS;
                    maxFitYear = hivSubModel.Parent.IncidenceModelMaxFitAIDS;
                    minYear = hivSubModel.Parent.IncidenceModelMinFitAIDS;
                    maxYear = hivSubModel.Parent.IncidenceModelMaxFitAIDS;
                }
                else if (plotType == PlotType.HIVAIDSCasesCount)
                {
                    minFitYear = hivSubModel.Parent.IncidenceModelMinFitHIVAIDS;
                    maxFitYear = hivSubModel.Parent.IncidenceModelMaxFitHIVAIDS;
                }
                
                // Unlike the main plot, without full data the overlay cuts both ends of its model
                // lines to the fit window.
                if (!hivSubModel.Parent.IncidenceModelFullData)
                {
                    // for overlay, set minYear and maxYear to IncidenceModelMinFit and IncidenceModelMaxFit if running with + check
                    minYear = minFitYear;
                    maxYear = maxFitYear;
                }
                // get plot data
                var modelPoints = GetDataPoints(hivSubModel.IncidenceOutputTable, columnNames[0], minYear, maxYear);
                var modelMinPoints = GetDataPoints(hivSubModel.ConfIntervalsTable, columnNames[1], minYear, maxYear);
                var modelMaxPoints = GetDataPoints(hivSubModel.ConfIntervalsTable, columnNames[2], minYear, maxYear);

                AddAreaSeries(ref plotModel, "Overlay Min-max", modelMinPoints, modelMaxPoints, _overlayConfIntervalColor);
                AddLineSeries(ref plotModel, "Overlay Mean", modelPoints, _overlayModelColor, LineStyle.Dash, 2);

                var dataPoints = GetDataPoints(hivSubModel.IncidenceOutputTable, columnNames[3], minFitYear, maxFitYear);
                var allDataPoints = GetDataPoints(hivSubModel.IncidenceOutputTable, columnNames[3], 0, 10000);
                AddLineSeries(ref plotModel, "Overlay Data NOT used", allDataPoints, _overlayDataColor, LineStyle.Dot, 2);
                AddLineSeries(ref plotModel, "Overlay Data used", dataPoints, _overlayDataColor, LineStyle.Solid, 2);

                // Each call replaces the legend title, so only the most recent overlay is named
                // even though OverlayCount keeps growing. Callers that need to allow only one
                // overlay can check OverlayCount.
                plotModel.LegendTitleColor = _color4;
                plotModel.LegendTitle = string.Format("Overlay:\n {0}\n  {1}\n", hivSubModel.Parent.Name, hivSubModel.Name);
                // This count changes only when series were actually added. A model whose type is
                // not a fit type comes back unchanged.
                plotModel.OverlayCount += 1;
            }
            return plotModel;
        }

        /// <summary>
        /// Get the number of HIV infections plot between 1981 - 2000
        /// </summary>
        /// <param name="plotType">The HIV plot type. Example: PlotType.CD4Counts1</param>
        /// <param name="hivSubModel">The current HivSubModel of number of HIV infections to use</param>
        /// <returns>The number of HIV infections HivPlotModel initialised with the given plot type and HivSubModel</returns>
        public static HivPlotModel GetNumHIVInfPlotModel(PlotType plotType, HivSubModel hivSubModel)
        {
            var plotModel = new HivPlotModel(plotType);
            var minYear = GetMinYear(hivSubModel);

            // Get plot data
            var modelPoints = GetDataPoints(hivSubModel.IncidenceOutputTable, "N_Inf_M", minYear, 10000);
            var modelMinPoints = GetDataPoints(hivSubModel.ConfIntervalsTable, "N_Inf_M_LB", minYear, 10000);
            var modelMaxPoints = GetDataPoints(hivSubModel.ConfIntervalsTable, "N_Inf_M_UB", minYear, 10000);

            AddAreaSeries(ref plotModel, "Min-max", modelMinPoints, modelMaxPoints, _color1_ci);
            AddLineSeries(ref plotModel, "Mean", modelPoints, _color1, LineStyle.Solid, 2);

            AddAxis(ref plotModel, "Year", AxisPosition.Bottom, "", false, hivSubModel.Parent.IncidenceModelMinYear, hivSubModel.Parent.IncidenceModelMaxYear);
            AddAxis(ref plotModel, "Count", AxisPosition.Left);
            AddLegend(ref plotModel);
            AddVersionTimestamp(ref plotModel, hivSubModel.RunVersion, hivSubModel.RunEndTimeStr);
            AdjustBottomMargin(ref plotModel);

            // Axes[1] is the count axis because AddAxis is called for Bottom first and Left
            // second. Changing that order would move this floor onto the year axis.
            plotModel.Axes[1].Minimum = 0;
            return plotModel;
        }

        /// <summary>
        /// Add the overlay plot to the given current number of HIV infections HivPlotModel
        /// </summary>
        /// <param name="plotModel">The number of HIV infections HivPlotModel that will have the overlay plot added to it</param>
        /// <param name="hivSubModel">The overlay HivSubModel</param>
        /// <returns>The number of HIV infections HivPlotModel with the overlay plot added</returns>
        public static HivPlotModel AddOverlayToNumHIVInfPlotModel(ref HivPlotModel plotModel, HivSubModel hivSubModel)
        {
            var minYear = GetMinYear(hivSubModel);

            // get plot data
            var modelPoints = GetDataPoints(hivSubModel.IncidenceOutputTable, "N_Inf_M", minYear, 10000);
            var modelMinPoints = GetDataPoints(hivSubModel.ConfIntervalsTable, "N_Inf_M_LB", minYear, 10000);
            var modelMaxPoints = GetDataPoints(hivSubModel.ConfIntervalsTable, "N_Inf_M_UB", minYear, 10000);

            AddAreaSeries(ref plotModel, "Overlay Min-max", modelMinPoints, modelMaxPoints, _color4_ci);
            AddLineSeries(ref plotModel, "Overlay Mean", modelPoints, _color4, LineStyle.Dash, 2);

            plotModel.LegendTitleColor = _color4;
            plotModel.LegendTitle = string.Format("Overlay:\n {0}\n  {1}\n", hivSubModel.Parent.Name, hivSubModel.Name);
            plotModel.OverlayCount += 1;
            return plotModel;
        }

        /// <summary>
        /// Get the time to diagnosis plot
        /// </summary>
        /// <param name="plotType">The HIV plot type. Example: PlotType.CD4Counts1</param>
        /// <param name="hivSubModel">The current HivSubModel of time to diagnosis to use</param>
        /// <returns>The time to diagnosis HivPlotModel initialised with the given plot type and HivSubModel</returns>
        public static HivPlotModel GetTimeToDiagnosisPlotModel(PlotType plotType, HivSubModel hivSubModel)
        {
            var plotModel = new HivPlotModel(plotType);
            var minYear = GetMinYear(hivSubModel);
            // Stays 0 when the setting is neither "MEAN" nor "MEDIAN". The chart then has no
            // series and a Y axis from 0 to 0.
            double maxYTick = 0;    // maximum Y value - used for panning and zooming

            // The comparison is case-sensitive, so "mean" matches neither branch.
            if (Settings.Default.TimeDiagPlotType.Equals("MEAN"))
            {
                // Get plot data
                var modelPoints = GetDataPoints(hivSubModel.IncidenceOutputTable, "t_diag", minYear, 10000);
                var modelMinPoints = GetDataPoints(hivSubModel.ConfIntervalsTable, "t_diag_LB", minYear, 10000);
                var modelMaxPoints = GetDataPoints(hivSubModel.ConfIntervalsTable, "t_diag_UB", minYear, 10000);

                AddAreaSeries(ref plotModel, "Min-max", modelMinPoints, modelMaxPoints, _color1_ci);
                AddLineSeries(ref plotModel, "Mean", modelPoints, _color1, LineStyle.Solid, 2);

                maxYTick = GetMaxPoint(modelPoints, modelMaxPoints);
            }
            else if (Settings.Default.TimeDiagPlotType.Equals("MEDIAN"))
            {
                // Get plot data
                var modelPoints = GetDataPoints(hivSubModel.IncidenceOutputTable, "t_diag_p50", minYear, 10000);
                var modelMinPoints = GetDataPoints(hivSubModel.ConfIntervalsTable, "t_diag_p50_LB", minYear, 10000);
                var modelMaxPoints = GetDataPoints(hivSubModel.ConfIntervalsTable, "t_diag_p50_UB", minYear, 10000);

                var model25Points = GetDataPoints(hivSubModel.IncidenceOutputTable, "t_diag_p25", minYear, 10000);
                var model25MinPoints = GetDataPoints(hivSubModel.ConfIntervalsTable, "t_diag_p25_LB", minYear, 10000);
                var model25MaxPoints = GetDataPoints(hivSubModel.ConfIntervalsTable, "t_diag_p25_UB", minYear, 10000);

                var model75Points = GetDataPoints(hivSubModel.IncidenceOutputTable, "t_diag_p75", minYear, 10000);
                var model75MinPoints = GetDataPoints(hivSubModel.ConfIntervalsTable, "t_diag_p75_LB", minYear, 10000);
                var model75MaxPoints = GetDataPoints(hivSubModel.ConfIntervalsTable, "t_diag_p75_UB", minYear, 10000);

                OxyColor color1 = _color1;
                OxyColor color1_ci = OxyColor.FromAColor(50, color1);
                OxyColor color2 = _color5;
                OxyColor color2_ci = OxyColor.FromAColor(50, color2);
                OxyColor color3 = _color3;
                OxyColor color3_ci = OxyColor.FromAColor(50, color3);

                // Here the line is added before its band, unlike the mean branch, so the band is
                // drawn on top of the line.
                AddLineSeries(ref plotModel, "Median", modelPoints, color1, LineStyle.Solid, 2);
                AddAreaSeries(ref plotModel, " Min-max", modelMinPoints, modelMaxPoints, color1_ci);

                AddLineSeries(ref plotModel, "25%", model25Points, color2, LineStyle.Solid, 2);
                AddAreaSeries(ref plotModel, " Min-max", model25MinPoints, model25MaxPoints, color2_ci);

                AddLineSeries(ref plotModel, "75%", model75Points, color3, LineStyle.Solid, 2);
                AddAreaSeries(ref plotModel, " Min-max", model75MinPoints, model75MaxPoints, color3_ci);

                // Only the 75% curve and its upper bound set the axis top. This relies on the p75
                // values lying above the median and p25 curves; if they do not, those curves are
                // clipped.
                maxYTick = GetMaxPoint(model75Points, model75MaxPoints);
            }
            AddAxis(ref plotModel, "Year", AxisPosition.Bottom, "", false, hivSubModel.Parent.IncidenceModelMinYear, hivSubModel.Parent.IncidenceModelMaxYear);
            AddAxis(ref plotModel, "Years", AxisPosition.Left);
            AddLegend(ref plotModel);
            AddVersionTimestamp(ref plotModel, hivSubModel.RunVersion, hivSubModel.RunEndTimeStr);
            AdjustBottomMargin(ref plotModel);

            plotModel.Axes[1].Minimum = 0;
            // This is set after AddAxis, so it overrides the unset maximum that AddAxis leaves
            // when axisMax is 0. Axes[1] is the left axis only because it is added second.
            plotModel.Axes[1].Maximum = maxYTick;
            return plotModel;
        }

        /// <summary>
        /// Add the overlay plot to the given current time to diagnosis HivPlotModel
        /// </summary>
        /// <param name="plotModel">The time to diagnosis HivPlotModel that will have the overlay plot added to it</param>
        /// <param name="hivSubModel">The overlay HivSubModel</param>
        /// <returns>The time to diagnosis HivPlotModel with the overlay plot added</returns>
        public static HivPlotModel AddOverlayToTimeToDiagnosisPlotModel(ref HivPlotModel plotModel, HivSubModel hivSubModel)
        {
            var minYear = GetMinYear(hivSubModel);
            
            // get plot data
            var modelPoints = GetDataPoints(hivSubModel.IncidenceOutputTable, "t_diag", minYear, 10000);
            // The overlay always uses the mean columns, even when the base chart was drawn as
            // MEDIAN.
            var modelMinPoints = GetDataPoints(hivSubModel.ConfIntervalsTable, "t_diag_LB", minYear, 10000);
            var modelMaxPoints = GetDataPoints(hivSubModel.ConfIntervalsTable, "t_diag_UB", minYear, 10000);

            AddAreaSeries(ref plotModel, "Overlay Min-max", modelMinPoints, modelMaxPoints, _overlayConfIntervalColor);
            AddLineSeries(ref plotModel, "Overlay Mean", modelPoints, _overlayModelColor, LineStyle.Dash, 2);

            plotModel.LegendTitleColor = _color4;
            plotModel.LegendTitle = string.Format("Overlay:\n {0}\n  {1}\n", hivSubModel.Parent.Name, hivSubModel.Name);
            plotModel.OverlayCount += 1;
            return plotModel;
        }

        /// <summary>
        /// Get the average time to diagnosis plot
        /// </summary>
        /// <param name="plotType">The HIV plot type. Example: PlotType.CD4Counts1</param>
        /// <param name="hivSubModel">The current HivSubModel of average time to diagnosis to use</param>
        /// <returns>The average time to diagnosis HivPlotModel initialised with the given plot type and HivSubModel</returns>
        public static HivPlotModel GetAvgTimeToDiagnosisPlotModel(PlotType plotType, HivSubModel hivSubModel)
        {
            var plotModel = new HivPlotModel(plotType);

            var minYear = GetMinYear(hivSubModel);

            // Get plot data
            var modelPoints = GetDataPoints(hivSubModel.IncidenceOutputTable, "D_Avg_Time", minYear, 10000);
            var modelMinPoints = GetDataPoints(hivSubModel.ConfIntervalsTable, "D_Avg_Time_LB", minYear, 10000);
            var modelMaxPoints = GetDataPoints(hivSubModel.ConfIntervalsTable, "D_Avg_Time_UB", minYear, 10000);

            AddAreaSeries(ref plotModel, "Min-max", modelMinPoints, modelMaxPoints, _color1_ci);
            AddLineSeries(ref plotModel, "Mean", modelPoints, _color1, LineStyle.Solid, 2);

            AddAxis(ref plotModel, "Year", AxisPosition.Bottom, "", false, hivSubModel.Parent.IncidenceModelMinYear, hivSubModel.Parent.IncidenceModelMaxYear);
            AddAxis(ref plotModel, "Years", AxisPosition.Left);
            AddLegend(ref plotModel);
            AddVersionTimestamp(ref plotModel, hivSubModel.RunVersion, hivSubModel.RunEndTimeStr);
            AdjustBottomMargin(ref plotModel);

            plotModel.Axes[1].Minimum = 0;
            plotModel.Axes[1].Maximum = GetMaxPoint(modelPoints, modelMaxPoints);
            return plotModel;
        }

        /// <summary>
        /// Add the overlay plot to the given average time to diagnosis HivPlotModel
        /// </summary>
        /// <param name="plotModel">The average time to diagnosis HivPlotModel that will have the overlay plot added to it</param>
        /// <param name="hivSubModel">The overlay HivSubModel</param>
        /// <returns>The average time to diagnosis HivPlotModel with the overlay plot added</returns>
        public static HivPlotModel AddOverlayToAvgTimeToDiagnosisPlotModel(ref HivPlotModel plotModel, HivSubModel hivSubModel)
        {
            var minYear = GetMinYear(hivSubModel);

            // get plot data
            var modelPoints = GetDataPoints(hivSubModel.IncidenceOutputTable, "D_Avg_Time", minYear, 10000);
            var modelMinPoints = GetDataPoints(hivSubModel.ConfIntervalsTable, "D_Avg_Time_LB", minYear, 10000);
            var modelMaxPoints = GetDataPoints(hivSubModel.ConfIntervalsTable, "D_Avg_Time_UB", minYear, 10000);

            AddAreaSeries(ref plotModel, "Overlay Min-max", modelMinPoints, modelMaxPoints, _overlayConfIntervalColor);
            AddLineSeries(ref plotModel, "Overlay Mean", modelPoints, _overlayModelColor, LineStyle.Dash, 2);

            plotModel.LegendTitleColor = _color4;
            plotModel.LegendTitle = string.Format("Overlay:\n {0}\n  {1}\n", hivSubModel.Parent.Name, hivSubModel.Name);
            plotModel.OverlayCount += 1;
            return plotModel;
        }

        /// <summary>
        /// Get the total number of HIV in the population plot
        /// </summary>
        /// <param name="plotType">The HIV plot type. Example: PlotType.CD4Counts1</param>
        /// <param name="hivSubModel">The current HivSubModel of total number of HIV infections to use</param>
        /// <returns>The total number of HIV infections HivPlotModel initialised with the given plot type and HivSubModel</returns>
        public static HivPlotModel GetTotNumHIVInfPlotModel(PlotType plotType, HivSubModel hivSubModel)
        {
            var plotModel = new HivPlotModel(plotType);

            var minYear = GetMinYear(hivSubModel);

            // Get plot data
            if (hivSubModel.Parent.IncidenceModelFullData)
            {
                var modelPointsAll = GetDataPoints(hivSubModel.IncidenceOutputTable, "N_Alive", minYear, 10000);
                var modelMinPointsAll = GetDataPoints(hivSubModel.ConfIntervalsTable, "N_Alive_LB", minYear, 10000);
                var modelMaxPointsAll = GetDataPoints(hivSubModel.ConfIntervalsTable, "N_Alive_UB", minYear, 10000);
                var modelPointsAllDiag = GetDataPoints(hivSubModel.IncidenceOutputTable, "N_Alive_Diag_M", minYear, 10000);
                var modelMinPointsAllDiag = GetDataPoints(hivSubModel.ConfIntervalsTable, "N_Alive_Diag_M_LB", minYear, 10000);
                var modelMaxPointsAllDiag = GetDataPoints(hivSubModel.ConfIntervalsTable, "N_Alive_Diag_M_UB", minYear, 10000);

                AddLineSeries(ref plotModel, "Alive", modelPointsAll, _color5, LineStyle.Solid, 2);
                AddAreaSeries(ref plotModel, " Min-max", modelMinPointsAll, modelMaxPointsAll, _color5_ci);
                AddLineSeries(ref plotModel, "Diagnosed", modelPointsAllDiag, _color3, LineStyle.Solid, 2);
                AddAreaSeries(ref plotModel, " Min-max", modelMinPointsAllDiag, modelMaxPointsAllDiag, _color3_ci);
            }
            var modelPointsUndiagn = GetDataPoints(hivSubModel.IncidenceOutputTable, "N_Und", minYear, 10000);
            var modelMinPointsUndiagn = GetDataPoints(hivSubModel.ConfIntervalsTable, "N_Und_LB", minYear, 10000);
            var modelMaxPointsUndiagn = GetDataPoints(hivSubModel.ConfIntervalsTable, "N_Und_UB", minYear, 10000);

            AddLineSeries(ref plotModel, "Undiagnosed", modelPointsUndiagn, _color1, LineStyle.Solid, 2);
            AddAreaSeries(ref plotModel, " Min-max", modelMinPointsUndiagn, modelMaxPointsUndiagn, _color1_ci);

            AddAxis(ref plotModel, "Year", AxisPosition.Bottom, "", false, hivSubModel.Parent.IncidenceModelMinYear, hivSubModel.Parent.IncidenceModelMaxYear);
            AddAxis(ref plotModel, "Count", AxisPosition.Left);
            AddLegend(ref plotModel);
            AddVersionTimestamp(ref plotModel, hivSubModel.RunVersion, hivSubModel.RunEndTimeStr);
            AdjustBottomMargin(ref plotModel);

            plotModel.Axes[1].Minimum = 0;
            return plotModel;
        }

        /// <summary>
        /// Add the overlay plot to the given total number of HIV infections HivPlotModel
        /// </summary>
        /// <param name="plotModel">The total number of HIV infections HivPlotModel that will have the overlay plot added to it</param>
        /// <param name="hivSubModel">The overlay HivSubModel</param>
        /// <returns>The total number of HIV infections HivPlotModel with the overlay plot added</returns>
        public static HivPlotModel AddOverlayToTotNumHIVInfPlotModel(ref HivPlotModel plotModel, HivSubModel hivSubModel)
        {
            var minYear = GetMinYear(hivSubModel);

            // get plot data
            var modelPoints = GetDataPoints(hivSubModel.IncidenceOutputTable, "N_Und", minYear, 10000);
            var modelMinPoints = GetDataPoints(hivSubModel.ConfIntervalsTable, "N_Und_LB", minYear, 10000);
            var modelMaxPoints = GetDataPoints(hivSubModel.ConfIntervalsTable, "N_Und_UB", minYear, 10000);

            AddAreaSeries(ref plotModel, "Overlay Min-max", modelMinPoints, modelMaxPoints, _overlayConfIntervalColor);
            AddLineSeries(ref plotModel, "Overlay Undiagnosed", modelPoints, _overlayModelColor, LineStyle.Dash, 2);

            plotModel.LegendTitleColor = _color4;
            plotModel.LegendTitle = string.Format("Overlay:\n {0}\n  {1}\n", hivSubModel.Parent.Name, hivSubModel.Name);
            plotModel.OverlayCount += 1;
            return plotModel;
        }

        /// <summary>
        /// Get the undiagnosed from HIV sufferes proportion plot
        /// </summary>
        /// <param name="plotType">The HIV plot type. Example: PlotType.CD4Counts1</param>
        /// <param name="hivSubModel">The current HivSubModel of undiagnosed from HIV proportion to use</param>
        /// <returns>The undiagnosed from HIV sufferes proportion HivPlotModel initialised with the given plot type and HivSubModel</returns>
        public static HivPlotModel GetPropUndiagPlotModel(PlotType plotType, HivSubModel hivSubModel)
        {
            var plotModel = new HivPlotModel(plotType);

            var minYear = GetMinYear(hivSubModel);

            // Get plot data
            var modelPointsProp = GetDataPoints(hivSubModel.IncidenceOutputTable, "N_Und_Alive_p", minYear, 10000);
            var modelMinPointsProp = GetDataPoints(hivSubModel.ConfIntervalsTable, "N_Und_Alive_p_LB", minYear, 10000);
            var modelMaxPointsProp = GetDataPoints(hivSubModel.ConfIntervalsTable, "N_Und_Alive_p_UB", minYear, 10000);

            AddAreaSeries(ref plotModel, "Min-max", modelMinPointsProp, modelMaxPointsProp, _color1_ci);
            AddLineSeries(ref plotModel, "Mean", modelPointsProp, _color1, LineStyle.Solid, 2);

            AddAxis(ref plotModel, "Year", AxisPosition.Bottom, "", false, hivSubModel.Parent.IncidenceModelMinYear, hivSubModel.Parent.IncidenceModelMaxYear);
            AddAxis(ref plotModel, "Percentage", AxisPosition.Left);
            AddLegend(ref plotModel);
            AddVersionTimestamp(ref plotModel, hivSubModel.RunVersion, hivSubModel.RunEndTimeStr);
            AdjustBottomMargin(ref plotModel);

            plotModel.Axes[1].Minimum = 0;
            // The scale is fixed at 0 to 100, which assumes the proportion column holds
            // percentages rather than fractions.
            plotModel.Axes[1].Maximum = 100;
            return plotModel;
        }

        /// <summary>
        /// Add the overlay plot to the given current undiagnosed from HIV sufferes proportion HivPlotModel
        /// </summary>
        /// <param name="plotModel">The undiagnosed from HIV suferers proportion HivPlotModel that will have the overlay plot added to it</param>
        /// <param name="hivSubModel">The overlay HivSubModel</param>
        /// <returns>The undiagnosed from HIV sufferes proportion HivPlotModel with the overlay plot added</returns>
        public static HivPlotModel AddOverlayToPropUndiagPlotModel(ref HivPlotModel plotModel, HivSubModel hivSubModel)
        {
            var minYear = GetMinYear(hivSubModel);

            // get plot data
            var modelPoints = GetDataPoints(hivSubModel.IncidenceOutputTable, "N_Und_Alive_p", minYear, 10000);
            var modelMinPoints = GetDataPoints(hivSubModel.ConfIntervalsTable, "N_Und_Alive_p_LB", minYear, 10000);
            var modelMaxPoints = GetDataPoints(hivSubModel.ConfIntervalsTable, "N_Und_Alive_p_UB", minYear, 10000);

            AddAreaSeries(ref plotModel, "Overlay Min-max", modelMinPoints, modelMaxPoints, _overlayConfIntervalColor);
            AddLineSeries(ref plotModel, "Overlay Mean", modelPoints, _overlayModelColor, LineStyle.Dash, 2);

            plotModel.LegendTitleColor = _color4;
            plotModel.LegendTitle = string.Format("Overlay:\n {0}\n  {1}\n", hivSubModel.Parent.Name, hivSubModel.Name);
            plotModel.OverlayCount += 1;
            return plotModel;
        }
        #endregion
        #region London Plots
        /// <summary>
        /// Get the London plot model for the given static back calculation, incidence, and HivSubModel
        /// </summary>
        /// <param name="plotType">PlotType.London200 or PlotType.London350</param>
        /// <param name="hivSubModel">The current HivSubModel to use</param>
        /// <returns>The London plot model initialised with the current HivSubModel and PlotType</returns>
        public static HivPlotModel GetLondonPlotModel(PlotType plotType, HivSubModel hivSubModel)
        {
            var plotModel = new HivPlotModel(plotType);
            // For any type other than London200 or London350, nCount stays 0 and nIncidence stays
            // empty. The column lookups below would then ask for columns like "N_0_ALL_M" and ""
            // and throw.
            ushort nCount = 0;
            string nIncidence = "";
            if (plotType == PlotType.London200)
            {
                nCount = 200;
                nIncidence = $"N_Und_CD4_4_M";
            }
            else if (plotType == PlotType.London350)
            {
                nCount = 350;
                nIncidence = $"N_Und_CD4_3p4_M";
            }

            OxyColor color1 = _color1;
            OxyColor color1_ci = OxyColor.FromAColor(50, color1);
            OxyColor color2 = _color2;
            OxyColor color2_ci = OxyColor.FromAColor(50, color2);
            OxyColor color3 = _color3;
            OxyColor color3_ci = OxyColor.FromAColor(50, color3);

            // Get plot data
            // Two types of London plots
            if (hivSubModel.LondonType1HasResults)
            {
                // Static Back calculation: AIDS
                var modelPointsN = GetDataPoints(hivSubModel.LondonType1OutputTable, $"N_{nCount}_ALL_M");
                var modelMinPointsN = GetDataPoints(hivSubModel.LondonType1OutputTable, $"N_{nCount}_ALL_M_lcl");
                var modelMaxPointsN = GetDataPoints(hivSubModel.LondonType1OutputTable, $"N_{nCount}_ALL_M_ucl");

                AddLineSeries(ref plotModel, "London method: AIDS", modelPointsN, color1, LineStyle.Solid, 2);
                AddAreaSeries(ref plotModel, " Min-max", modelMinPointsN, modelMaxPointsN, color1_ci);
            }
            if (hivSubModel.LondonType2HasResults)
            {
                // Static Back calculation: HIV-related symptoms
                var modelPointsN = GetDataPoints(hivSubModel.LondonType2OutputTable, $"N_{nCount}_ALL_M");
                var modelMinPointsN = GetDataPoints(hivSubModel.LondonType2OutputTable, $"N_{nCount}_ALL_M_lcl");
                var modelMaxPointsN = GetDataPoints(hivSubModel.LondonType2OutputTable, $"N_{nCount}_ALL_M_ucl");

                AddLineSeries(ref plotModel, "London method:\nHIV-related symptoms", modelPointsN, color2, LineStyle.Solid, 2);
                AddAreaSeries(ref plotModel, " Min-max", modelMinPointsN, modelMaxPointsN, color2_ci);
            }
            // The incidence band for the London plots comes from the CD4 undiagnosed columns of
            // the incidence run, so it only appears when the incidence run has results too.
            if (hivSubModel.IncidenceHasResults)
            {
                // Incidence
                var modelPointsN = GetDataPoints(hivSubModel.IncidenceOutputTable, nIncidence);
                var modelMinPointsN = GetDataPoints(hivSubModel.ConfIntervalsTable, $"{nIncidence}_LB");
                var modelMaxPointsN = GetDataPoints(hivSubModel.ConfIntervalsTable, $"{nIncidence}_UB");

                AddLineSeries(ref plotModel, "Incidence method", modelPointsN, color3, LineStyle.Solid, 2);
                AddAreaSeries(ref plotModel, " Min-max", modelMinPointsN, modelMaxPointsN, color3_ci);
            }
            // No year limits are passed here, unlike the incidence plots. The x range comes from
            // whichever London or incidence tables have results.
            AddAxis(ref plotModel, "Year", AxisPosition.Bottom);
            AddAxis(ref plotModel, "Count", AxisPosition.Left);
            AddLegend(ref plotModel);
            AddVersionTimestamp(ref plotModel, hivSubModel.RunVersion, hivSubModel.RunEndTimeStr);
            AdjustBottomMargin(ref plotModel);

            plotModel.Axes[1].Minimum = 0;
            return plotModel;
        }
        #endregion
        #endregion
        #region Private Methods

        private static double GetMaxPoint(IList<DataPoint> modelPoints, IList<DataPoint> maxModelPoints)
        {
            double maxY = 0;
            if (modelPoints.Count > 0)
            {
                // Max on an empty sequence throws, which is why each list is checked before it is
                // used.
                maxY = modelPoints.Max(x => x.Y);
            }
            if (maxModelPoints.Count > 0)
            {
                maxY = Math.Max(maxY, maxModelPoints.Max(x => x.Y));
            }
            // Adds 1% headroom so the top of the tallest line or band is not clipped. For example,
            // a largest Y of 12.0 gives an axis maximum of 12.12. If both lists are empty this
            // returns 0, and the caller sets Maximum = 0 with Minimum = 0, which leaves a
            // zero-height axis.
            return maxY * 1.01;  // + there is a catch, min = 0
        }

        /// <summary>
        /// Get a list of all DataPoints from dataTable within minYear and maxYear for a given colName
        /// </summary>
        /// <param name="dataTable">The datatable to get all datapoints from</param>
        /// <param name="colName">The x values to take from dataTable</param>
        /// <param name="minYear">The lowest x value to be used in dataTable</param>
        /// <param name="maxYear">The highest x value to be used in dataTable</param>
        /// <returns>A list of DataPoints (x, y) from datatable. Bounded by minYear and maxYear</returns>
        private static IList<DataPoint> GetDataPoints(DataTable dataTable, string colName, double minYear = 0, double maxYear = 10000)
        {
            // On an empty table, or when no year falls inside [minYear, maxYear], the list comes
            // back empty rather than null. The area and max helpers check for this.
            IList<DataPoint> dataPoints = new List<DataPoint>();
            foreach (DataRow row in dataTable.Rows)
            {
                // Every table read here must have a "year" column that holds double values, and so
                // must colName. Field<double> throws if the column is missing or holds another
                // type, and it throws on DBNull, so one empty cell in a year or value stops the
                // whole plot.
                var year = row.Field<double>("year");
                if (year >= minYear && year <= maxYear)
                {
                    // Points keep the row order of the table. Nothing sorts them, so a line or
                    // band drawn from an unsorted table will zigzag.
                    dataPoints.Add(new DataPoint(year, row.Field<double>(colName)));
                }
            }
            return dataPoints;
        }

        /// <summary>
        /// Add an AreaSeries to the given HivPlotModel
        /// </summary>
        /// <param name="plotModel">The HivPlotModel of interest to add the area series to</param>
        /// <param name="title">The title of the area series</param>
        /// <param name="minDataPoints">A list of the min data points</param>
        /// <param name="maxDataPoints">A list of the max data points</param>
        /// <param name="color">The colour of the area series</param>
        /// <remarks>The minDataPoints and maxDataPoints lists MUST be the exact same length</remarks>
        private static void AddAreaSeries(ref HivPlotModel plotModel, string title, IList<DataPoint> minDataPoints, IList<DataPoint> maxDataPoints, OxyColor color)
        {
            // A band is added only when both edges have points. If either list is empty the series
            // is left out, with no error and no legend entry.
            if (minDataPoints.Count > 0 && maxDataPoints.Count > 0)
            {
                var series = new AreaSeries { Title = title, StrokeThickness = 0, Fill = color };
                // AreaSeries fills between Points and Points2 pair by pair. The two lists come
                // from the same year filter but can come from different tables (output table and
                // CI table), so a year present in only one table gives edges of different lengths.
                series.Points.AddRange(minDataPoints);
                series.Points2.AddRange(maxDataPoints);
                plotModel.Series.Add(series);
            }
        }

        /// <summary>
        /// Set the formatting of the legend in the given HivPlotModel
        /// </summary>
        /// <param name="plotModel">The HivPlotModel of interest to apply the legend to</param>
        private static void AddLegend(ref HivPlotModel plotModel)
        {
            // Places the legend outside the plot area at the top right, laid out horizontally,
            // with no spacing or border, so it takes up little room beside the plot.
            plotModel.LegendOrientation = LegendOrientation.Horizontal;
            plotModel.LegendPlacement = LegendPlacement.Outside;
            plotModel.LegendPosition = LegendPosition.RightTop;
            plotModel.LegendBackground = OxyColors.Transparent;
            plotModel.LegendBorderThickness = 0;
            plotModel.LegendColumnSpacing = 0;
            plotModel.LegendFontSize = 11;
            plotModel.LegendItemSpacing = 0;
            plotModel.LegendMargin = 5;
            plotModel.LegendPadding = 0;
            plotModel.LegendItemAlignment = OxyPlot.HorizontalAlignment.Left;
            plotModel.LegendTitleFontWeight = 1;
            plotModel.LegendTitleFontSize = 11;
        }

        /// <summary>
        /// Add a LineSeries to the given HivPlotModel
        /// </summary>
        /// <param name="plotModel">The HivPlotModel of interest to add the line series to</param>
        /// <param name="title">The title of the line series</param>
        /// <param name="dataPoints">The list of datapoints to add to the line series</param>
        /// <param name="color">The colour of the line series</param>
        /// <param name="lineStyle">The line style of the line series</param>
        /// <param name="strokeThickness">The stroke thickness of the line series</param>
        private static void AddLineSeries(ref HivPlotModel plotModel, string title, IList<DataPoint> dataPoints, OxyColor color, LineStyle lineStyle = LineStyle.Solid, double strokeThickness = 2)
        {
            var series = new LineSeries { StrokeThickness = strokeThickness, LineStyle = lineStyle };
            series.Title = title;
            series.Color = color;
            series.Points.AddRange(dataPoints);
            plotModel.Series.Add(series);
        }
        /// <summary>
        /// Add a LinearAxis to the given HivPlotModel
        /// </summary>
        /// <param name="plotModel">The HivPlotModel of interest to add the axis to</param>
        /// <param name="title">The title of the axis</param>
        /// <param name="position">The position of the axis</param>
        /// <param name="isXAxis">Not used</param>
        /// <param name="axisMin">The axis minimum, ignored when 0</param>
        /// <param name="axisMax">The axis maximum, ignored when 0</param>
        /// <param name="tooltip">The tooltip of the axis, ignored when empty</param>
        private static void AddAxis(ref HivPlotModel plotModel, string title, AxisPosition position, string tooltip = "", bool isXAxis = false, ushort axisMin = 0, ushort axisMax = 0)
        {
            // With zoom and pan turned off and padding set to 0, the axes stay exactly at the
            // limits set here or by the caller. Series touch the plot edges because no padding is
            // added.
            var axis = new LinearAxis
            {
                Position = position,
                Title = title,
                IsZoomEnabled = false,
                IsPanEnabled = false,
                TickStyle = TickStyle.Inside,
                MaximumPadding = 0,
                MinimumPadding = 0,
            };
            // A value of 0 leaves the limit unset so OxyPlot picks it from the data. Because of
            // this a real year or count of 0 cannot be pinned through this helper; callers set
            // Minimum directly after the axis is added.
            if (axisMin > 0)
            {
                axis.Minimum = axisMin;
            }
            if (axisMax > 0)
            {
                axis.Maximum = axisMax;
            }
            if (tooltip != "")
            {
                axis.ToolTip = tooltip;
            }
            plotModel.Axes.Add(axis);
        }

        /// <summary>
        /// Returns 0 with full data, which together with the 10000 upper bound used by callers
        /// means every row is kept. Otherwise plots start at the run's fit start year.
        /// </summary>
        private static ushort GetMinYear(HivSubModel hivSubModel)
        {
            ushort minYear = 0;
            if (!hivSubModel.Parent.IncidenceModelFullData)
            {
                minYear = hivSubModel.RunIncidenceModelFitMinYear;
            }
            return minYear;
        }

        /// <summary>
        /// The version goes on line 1 (upper) and the timestamp on line 2 (lower). Each builder
        /// must call AdjustBottomMargin afterwards so there is room for them.
        /// </summary>
        private static void AddVersionTimestamp(ref HivPlotModel plotModel, string versionString, string timeStamp)
        {
            plotModel.Annotations.Add(
                new TimeStampAnnotation() { Text = versionString });
            plotModel.Annotations.Add(
                new TimeStampAnnotation(line: 2) { Text = timeStamp });
        }

        /// <summary>
        /// Adds 30 units below the plot on top of the current padding. This makes room for the two
        /// timestamp lines, which are drawn 20 and 6 units above the bottom edge. Calling it twice
        /// would add 60.
        /// </summary>
        private static void AdjustBottomMargin(ref HivPlotModel plotModel)
        {
            var p = plotModel.Padding;
            OxyThickness newP = new OxyThickness(p.Left, p.Top, p.Right, p.Bottom + 30);
            plotModel.Padding = newP;
        }
        #endregion
        /// <summary>
        /// List of all plots that are used in this file, for the common save to file function
        /// </summary>
        private static readonly List<Tuple<string, string, string>> _plotNames = new List<Tuple<string, string, string>>()
        {
            Tuple.Create("HIVDiagnosesPlotModel", "HIVDiagnoses", "Incidence"),
            Tuple.Create("CD4Counts1PlotModel", "CD4Counts1", "Incidence"),
            Tuple.Create("CD4Counts2PlotModel", "CD4Counts2", "Incidence"),
            Tuple.Create("CD4Counts3PlotModel", "CD4Counts3", "Incidence"),
            Tuple.Create("CD4Counts4PlotModel", "CD4Counts4", "Incidence"),
            Tuple.Create("AIDSCasesCountPlotModel", "AIDSCasesCount", "Incidence"),
            Tuple.Create("HIVAIDSCasesCountPlotModel", "HIVAIDSCasesCount", "Incidence"),
            Tuple.Create("NumHIVInfPlotModel", "NumHIVInf", "Incidence"),
            Tuple.Create("TimeToDiagnosisPlotModel", "TimeToDiagnosis", "Incidence"),
            Tuple.Create("AvgTimeToDiagnosisPlotModel", "AverageTimeToDiagnosis", "Incidence"),
            Tuple.Create("TotNumHIVInfPlotModel", "TotNumHIVInf", "Incidence"),
            Tuple.Create("PropUndiagPlotModel", "PropUndiag", "Incidence"),
            Tuple.Create("London200PlotModel", "London200", "London"),
            Tuple.Create("London350PlotModel", "London350", "London"),
        };
        /// <summary>
        ///  Return the column names to use from the input data table for the plot data
        /// </summary>
        /// <remarks>
        /// The order retured is:
        /// 0 -> model points (or data points for HIVDiagnoses)
        /// 1 -> model min points
        /// 2 -> model max points
        /// 3 -> data points (if available, for (b) and (e))
        /// </remarks>
        private static string[] GetColumnNames(PlotType plotType)
        {
            // Plot types with no case here keep this empty array, and the goodness of fit builders
            // check for a length of 4, so they produce an empty model rather than failing. Adding
            // a fit plot means adding a case with exactly four names in the order listed in the
            // remarks.
            string[] columnNames = new string[0];
            switch (plotType)
            {
                case PlotType.HIVDiagnoses: // (a)
                    columnNames = new string[] { "N_HIV_Obs_M", "N_HIV_Obs_M_LB", "N_HIV_Obs_M_UB", "N_HIV_D" };
                    break;
                case PlotType.CD4Counts1: // (c)
                    columnNames = new string[] { "N_CD4_1_Obs_M", "N_CD4_1_Obs_M_LB", "N_CD4_1_Obs_M_UB", "N_CD4_1_D" };
                    break;
                case PlotType.CD4Counts2: // (c)
                    columnNames = new string[] { "N_CD4_2_Obs_M", "N_CD4_2_Obs_M_LB", "N_CD4_2_Obs_M_UB", "N_CD4_2_D" };
                    break;
                case PlotType.CD4Counts3: // (c)
                    columnNames = new string[] { "N_CD4_3_Obs_M", "N_CD4_3_Obs_M_LB", "N_CD4_3_Obs_M_UB", "N_CD4_3_D" };
                    break;
                case PlotType.CD4Counts4: // (c)
                    columnNames = new string[] { "N_CD4_4_Obs_M", "N_CD4_4_Obs_M_LB", "N_CD4_4_Obs_M_UB", "N_CD4_4_D" };
                    break;
                case PlotType.AIDSCasesCount: // (d)
                    columnNames = new string[] { "N_AIDS_M", "N_AIDS_M_LB", "N_AIDS_M_UB", "N_AIDS_D" };
                    break;
                case PlotType.HIVAIDSCasesCount: // (b)
                    columnNames = new string[] { "N_HIVAIDS_Obs_M", "N_HIVAIDS_Obs_M_LB", "N_HIVAIDS_Obs_M_UB", "N_HIVAIDS_D" };
                    break;
            }
            return columnNames;
        }
    }
}
