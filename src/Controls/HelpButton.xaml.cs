/*
 * A user control that carries two strings, HelpString and HelpContentId, for its own XAML and its
 * users to read and set. Apart from InitializeComponent it has no logic.
 */
using FirstFloor.ModernUI.Presentation;
using System.Windows;
using System.Windows.Controls;

namespace HivModellingTool.Controls
{
    /// <summary>
    /// Interaction logic for HelpButton.xaml
    /// </summary>
    public partial class HelpButton : UserControl
    {
        /// <summary>
        /// Both properties are registered as attached properties with no metadata, so each defaults
        /// to null until it is set.
        /// </summary>
        public static readonly DependencyProperty HelpStringProperty =
            DependencyProperty.RegisterAttached("HelpString", typeof(string), typeof(HelpButton));
        public static readonly DependencyProperty HelpContentIdProperty =
            DependencyProperty.RegisterAttached("HelpContentId", typeof(string), typeof(HelpButton));

        public HelpButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This wrapper reads and writes the attached property on this control instance.
        /// </summary>
        public string HelpString
        {
            set
            {
                SetValue(HelpStringProperty, value);
            }
            get
            {
                return (string)GetValue(HelpStringProperty);
            }
        }

        public string HelpContentId
        {
            set
            {
                SetValue(HelpContentIdProperty, value);
            }
            get
            {
                return (string)GetValue(HelpContentIdProperty);
            }

        }
    }
}
