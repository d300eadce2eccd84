/*
 * An OxyPlot plot model that also records its plot type, model names and overlay count, starting
 * at zero with empty names.
 */
using HivModellingTool.Utils;
using OxyPlot;

namespace HivModellingTool.Models
{
    public class HivPlotModel : PlotModel
    {
        public HivPlotModel(PlotCreator.PlotType plotType)
        {
            HivPlotType = plotType;

            Padding = new OxyThickness(0, 5, 5, 0);
            // OxyThickness takes left, top, right, bottom, so only the left and bottom borders are
            // drawn.
            PlotAreaBorderThickness = new OxyThickness(1, 0, 0, 1);

            OverlayCount = 0;
            HivModelName = "";
            HivSubModelName = "";
        }

        public PlotCreator.PlotType HivPlotType { get; set; }
        public string HivModelName { get; set; }
        public string HivSubModelName { get; set; }
        public ushort OverlayCount { get; set; }
    }
}
