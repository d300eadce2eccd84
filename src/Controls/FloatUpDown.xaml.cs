/*
 * A WPF numeric spinner whose up and down buttons move the Value dependency property by Step while
 * keeping it within Minimum and Maximum. Every change to Value, whether from a button, code or a
 * binding, runs ValuePropertyChangeCallback, which raises the bubbling ValueChanged routed event
 * for parent elements to handle. The Minimum, Maximum and Step callbacks copy each new value into
 * static fields that all instances share. Increment and Decrement read the dependency properties
 * themselves, not those static fields.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace HivModellingTool.Controls
{
    /// <summary>
    /// Interaction logic for FloatUpDown.xaml
    /// </summary>
    public partial class FloatUpDown : UserControl
    {
        public FloatUpDown()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Value defaults to 0, and BindsTwoWayByDefault makes a binding with no explicit Mode
        /// write the spinner's changes back to its source.
        /// </summary>
        public static readonly DependencyProperty _value =
            DependencyProperty.Register("Value", typeof(double), typeof(FloatUpDown),
            new FrameworkPropertyMetadata((double)0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.None,
                new PropertyChangedCallback(ValuePropertyChangeCallback)));

        public double Value
        {
            get { return (double)GetValue(_value); }
            set { SetValue(_value, value); }
        }

        /// <summary>
        /// Because the field is static, it holds the last Minimum set on any FloatUpDown instance,
        /// not a value per control.
        /// </summary>
        private static double _minValue = double.MinValue;

        /// <summary>
        /// Minimum defaults to 0 and Maximum to 100, so a spinner with neither set ranges from 0 to
        /// 100.
        /// </summary>
        public static readonly DependencyProperty _minvalue =
            DependencyProperty.Register("Minimum", typeof(double), typeof(FloatUpDown),
            new FrameworkPropertyMetadata((double)0, FrameworkPropertyMetadataOptions.None,
                new PropertyChangedCallback(MinMaxValueCallback)));

        public double Minimum
        {
            get { return (double)GetValue(_minvalue); }
            set { SetValue(_minvalue, value); }
        }

        private static double _maxValue = double.MaxValue;

        public static readonly DependencyProperty _maxvalue =
            DependencyProperty.Register("Maximum", typeof(double), typeof(FloatUpDown),
            new FrameworkPropertyMetadata((double)100, FrameworkPropertyMetadataOptions.None, new PropertyChangedCallback(MinMaxValueCallback)));

        public double Maximum
        {
            get { return (double)GetValue(_maxvalue); }
            set { SetValue(_maxvalue, value); }
        }

        /// <summary>
        /// Static like the bounds, so it keeps the Step last assigned on any instance.
        /// </summary>
        private static double _stepValue = 1;

        public static readonly DependencyProperty _step =
           DependencyProperty.Register("Step", typeof(double), typeof(FloatUpDown),
           new FrameworkPropertyMetadata((double)1, FrameworkPropertyMetadataOptions.None, new PropertyChangedCallback(StepValueCallback)));

        public double Step
        {
            get { return (double)GetValue(_step); }
            set { SetValue(_step, value); }
        }

        /// <summary>
        /// This CLR event wrapper lets handlers be attached with += or in XAML, while delivery goes
        /// through the routed event system.
        /// </summary>
        public event RoutedEventHandler ValueChanged
        {
            add { this.AddHandler(ValueChangedEvent, value); }
            remove { this.RemoveHandler(ValueChangedEvent, value); }
        }

        //You must create a routed event in your user control for other class/classes to use the event.
        public static RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(FloatUpDown));

        /// <summary>
        /// Called only from the Value change callback, and WPF skips that callback when the new
        /// value equals the old one, so setting the same Value twice raises the event once.
        /// </summary>
        protected virtual void OnValueChanged()
        {
            RoutedEventArgs ValueChanged_args = new RoutedEventArgs();
            ValueChanged_args.RoutedEvent = FloatUpDown.ValueChangedEvent;
            RaiseEvent(ValueChanged_args);
        }

        /// <summary>
        /// The bound is checked before the step is added, and the sum is capped at Maximum. With
        /// Value 99.5, Step 1 and Maximum 100, the result is 100.
        /// </summary>
        public void Increment()
        {
            // Any ArgumentException raised while reading or setting the properties is caught and
            // ignored, so the click has no further effect.
            try
            {
                // If Value is already at or above Maximum, nothing is written and no ValueChanged
                // event is raised.
                if (Value < Maximum)
                {
                    Value = Math.Min(Value + Step, Maximum);
                }

            }
            catch (ArgumentException ae)
            {

            }

        }

        /// <summary>
        /// The bound is checked before the step is subtracted, and the difference is kept at or
        /// above Minimum. With Value 0.5, Step 1 and Minimum 0, the result is 0.
        /// </summary>
        public void Decrement()
        {
            try
            {
                if (Value > Minimum)
                {
                    // With Value 3, Step 1 and Minimum 0, the result is 2.
                    Value = Math.Max(Value - Step, Minimum);
                }
            }
            catch (ArgumentException ae)
            {

            }
        }

        /// <summary>
        /// Pressing the up button does the same as calling Increment from code.
        /// </summary>
        private void btnUp_Click(object sender, RoutedEventArgs e)
        {
            Increment();
        }

        private void btnDown_Click(object sender, RoutedEventArgs e)
        {
            Decrement();
        }

        private static void ValuePropertyChangeCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as FloatUpDown;
            if (control != null)
            {
                control.OnValueChanged();
            }
        }

        /// <summary>
        /// Minimum and Maximum share this callback, and e.Property tells which of the two changed.
        /// Since the target fields are static, a second spinner with different bounds overwrites
        /// the values stored for the first.
        /// </summary>
        private static void MinMaxValueCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.Property == _minvalue)
            {
                _minValue = System.Convert.ToDouble(e.NewValue);
            }
            else if (e.Property == _maxvalue)
            {
                _maxValue = System.Convert.ToDouble(e.NewValue);
            }
        }

        /// <summary>
        /// Stores the new Step in the static field, which is shared by all instances.
        /// </summary>
        private static void StepValueCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.Property == _step)
            {
                _stepValue = System.Convert.ToDouble(e.NewValue);
            }
        }
    }
}
