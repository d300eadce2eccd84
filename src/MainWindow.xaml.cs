using FirstFloor.ModernUI.Windows.Controls;
using HivModellingTool.ViewModels;

namespace HivModellingTool
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : ModernWindow
    {
        public MainWindow()
        {
            InitializeComponent();
            Title = App.LongVersionString;
            DataContext = MainViewModel.Instance;
            // Offers to save changed models before the window closes.
            Closing += MainViewModel.Instance.OnWindowClosing;
        }
    }
}
