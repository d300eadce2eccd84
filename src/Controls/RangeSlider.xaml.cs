/*
 * Implements a two-thumb range control from the LowerSlider and UpperSlider declared in its XAML.
 * Once the control is loaded, each slider's value-change handler copies its value to a matching
 * up-down box. The handler also pushes the other slider so the lower value stays at or below the
 * upper, and it can cap the upper value at MaximumMove. A shape marking the invalid selection
 * range is sized from the lower slider's track on load, on each arrange and when either
 * invalid-selection bound changes.
 */
using System;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace HivModellingTool.Controls
{
    /// <summary>
    /// Interaction logic for RangeSlider.xaml
    /// </summary>
    public partial class RangeSlider : UserControl
    {

        public RangeSlider()
        {
            InitializeComponent();
            // The invalid-range shape needs the lower slider's Track and its rendered sizes, and
            // the update method skips its work while they are null, so the first placement waits
            // for Loaded.
            this.Loaded += RangeSlider_Loaded;
        }

        void RangeSlider_Loaded(object sender, RoutedEventArgs e)
        {
            LowerSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(LowerSlider_ValueChanged);
            UpperSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(UpperSlider_ValueChanged);
            UpdateInvalidSelectionRangeElementPositionAndSize();
        }

        void UpperSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // A MaximumMove of 0, the default, disables the cap. With MaximumMove 30, a drag to 45
            // is set back to 30, which raises this handler once more with the capped value.
            if (MaximumMove > 0)
            {
                UpperSlider.Value = Math.Min(UpperSlider.Value, MaximumMove);
            }
            
                // The cast to short truncates toward zero, so 12.7 shows as 12.
                UpperUpDown.Value = (short)UpperSlider.Value;
                // Lowering LowerSlider here raises its own handler, which leaves the upper value
                // unchanged because it is already the larger, so the two handlers do not loop.
                LowerSlider.Value = Math.Min(UpperSlider.Value, LowerSlider.Value);
            

        }

        void LowerSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            
                LowerUpDown.Value = (short)LowerSlider.Value;
                // Mirror of the upper handler: raising the lower value past the upper drags the
                // upper along. For example, lower 60 with upper 40 makes both 60 when no cap
                // applies.
                UpperSlider.Value = Math.Max(UpperSlider.Value, LowerSlider.Value);
            

        }

        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum",
                        typeof(double), typeof(RangeSlider),
                        new UIPropertyMetadata((double)0));

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum",
                        typeof(double), typeof(RangeSlider),
                        new UIPropertyMetadata((double)1));

        public static readonly DependencyProperty LowerValueProperty =
            DependencyProperty.Register("LowerValue", typeof(double),
                        typeof(RangeSlider),
                        new UIPropertyMetadata((double)1));

        /// <summary>
        /// Only HigherValue binds two-way by default; bindings to the other properties need
        /// Mode=TwoWay to write back.
        /// </summary>
        public static readonly DependencyProperty HigherValueProperty =
            DependencyProperty.Register("HigherValue", typeof(double),
                        typeof(RangeSlider),
                        new FrameworkPropertyMetadata((double)0,
                                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Changing either end of the invalid selection re-places the shape through
        /// OnInvalidSelectionChanged.
        /// </summary>
        public static readonly DependencyProperty InvalidSelectionStartProperty =
            DependencyProperty.Register("InvalidSelectionStart", typeof(double),
                        typeof(RangeSlider),
                        new FrameworkPropertyMetadata((double)0, OnInvalidSelectionChanged));
        public static readonly DependencyProperty InvalidSelectionEndProperty =
            DependencyProperty.Register("InvalidSelectionEnd", typeof(double),
                        typeof(RangeSlider),
                        new FrameworkPropertyMetadata((double)0,OnInvalidSelectionChanged));

        public static readonly DependencyProperty MaximumMoveProperty = 
            DependencyProperty.Register("MaximumMove", typeof(double),
                        typeof(RangeSlider),
                        new FrameworkPropertyMetadata((double)0));

        public static readonly DependencyProperty ErrorMessageProperty =
            DependencyProperty.Register("ErrorMessage",
                        typeof(string), typeof(RangeSlider),
                        new FrameworkPropertyMetadata((string)null));

        /// <summary>
        /// Gets or sets the minimum.
        /// </summary>
        /// <value>The minimum.</value>
        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        /// <summary>
        /// Gets or sets the maximum.
        /// </summary>
        /// <value>The maximum.</value>
        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        /// <summary>
        /// Gets or sets the lower value.
        /// </summary>
        /// <value>The lower value.</value>
        public double LowerValue
        {
            get { return (double)GetValue(LowerValueProperty); }
            set { SetValue(LowerValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets the higher value.
        /// </summary>
        /// <value>The higher value.</value>
        public double HigherValue
        {
            get { return (double)GetValue(HigherValueProperty); }
            set { SetValue(HigherValueProperty, value); }
        }
        
        public double InvalidSelectionStart
        {
            get { return (double)GetValue(InvalidSelectionStartProperty); }
            set { SetValue(InvalidSelectionStartProperty, value); }
        }
        public double InvalidSelectionEnd
        {
            get { return (double)GetValue(InvalidSelectionEndProperty); }
            set { SetValue(InvalidSelectionEndProperty, value); }
        }

        public double MaximumMove
        {
            get { return (double)GetValue(MaximumMoveProperty); }
            set { SetValue(MaximumMoveProperty, value); }
        }
        public string ErrorMessage
        {
            get { return (string)GetValue(ErrorMessageProperty); }
            set { SetValue(ErrorMessageProperty, value); }
        }

        private void UpdateInvalidSelectionRangeElementPositionAndSize()         
        {
            // Both the shape and the track are read from the lower slider; if either is not yet
            // created, the method does nothing.
            FrameworkElement invalidSelectionRangeShape = LowerSlider.InvalidSelectionRangeElement;
            Track track = LowerSlider.Track;

            if (track == null || invalidSelectionRangeShape == null)
                return;

            Size trackSize = track.RenderSize;
            Size thumbSize = (track.Thumb != null) ? track.Thumb.RenderSize : new Size(0, 0);

            double range = this.Maximum - this.Minimum;
            // stepLength converts value units to layout units over the track width less the thumb.
            // For example, track 210, thumb 10, Minimum 0 and Maximum 100 give 2 per unit.
            double stepLength = Math.Max(0, (trackSize.Width - thumbSize.Width) / range);
            invalidSelectionRangeShape.Width = Math.Max(0, (this.InvalidSelectionEnd - this.InvalidSelectionStart) * stepLength);
            // Continuing the example, a selection from 20 to 50 is 60 wide and starts at 5 + 20 ×
            // 2 = 45, offset by half a thumb. A start below Minimum is clamped to the left edge.
            Canvas.SetLeft(invalidSelectionRangeShape, thumbSize.Width * 0.5 + Math.Max((this.InvalidSelectionStart - this.Minimum), 0) * stepLength);
            
        }

        private static void OnInvalidSelectionChanged(
                                DependencyObject d,
                                DependencyPropertyChangedEventArgs e)
        {
            RangeSlider rangeSlider = (RangeSlider)d;
            double oldValue = (double)e.OldValue;
            double newValue = (double)e.NewValue;
            // Static callback registered for both invalid-selection properties; it recomputes the
            // shape from the instance's current values.
            rangeSlider.UpdateInvalidSelectionRangeElementPositionAndSize();
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Size size = base.ArrangeOverride(finalSize);
            // Re-placing the shape after each arrange keeps it in step with resizes, since the
            // track's RenderSize changes with layout.
            UpdateInvalidSelectionRangeElementPositionAndSize();
            return size;
        }
    }
}
