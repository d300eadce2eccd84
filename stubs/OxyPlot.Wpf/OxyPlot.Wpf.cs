// Stand-in for the OxyPlot.Wpf library (OxyPlot.Wpf.dll), which no package registry here serves.
// Both classes are renderers and are not rebuilt: PlotView shows the plot's title in place of the
// chart, and PngExporter writes a blank image of the requested size.
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;

[assembly: XmlnsDefinition("http://oxyplot.org/wpf", "OxyPlot.Wpf")]

namespace OxyPlot.Wpf
{
    public class PlotView : ContentControl
    {
        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register("Model", typeof(PlotModel), typeof(PlotView),
            new PropertyMetadata(null, (d, e) => ((PlotView)d).Content = (e.NewValue as PlotModel)?.Title));

        public PlotModel Model
        {
            get { return (PlotModel)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }
    }

    public class PngExporter
    {
        public PngExporter()
        {
            Width = 600;
            Height = 400;
        }

        public int Width { get; set; }
        public int Height { get; set; }

        /// <summary>Writes a white PNG of Width x Height; the model is not drawn.</summary>
        public void Export(IPlotModel model, Stream stream)
        {
            int stride = Width * 4;
            byte[] pixels = new byte[stride * Height];
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = 255;
            }
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(BitmapSource.Create(Width, Height, 96, 96, PixelFormats.Bgra32, null, pixels, stride)));
            encoder.Save(stream);
        }
    }
}
