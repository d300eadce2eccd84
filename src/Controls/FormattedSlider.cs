using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace HivModellingTool.Controls
{
    //A slider control which overides some basic slider functions to give it a nicere formatting
    //This is primarily removing the commas in the auto tool tip
    //http://stackoverflow.com/questions/7971903/customize-how-autotooltip-content-formatted-on-wpf-slider
    class FormattedSlider : Slider
    {
        private ToolTip _autoToolTip;
        private FrameworkElement _invalidSelectionRangeElement;
        private const string InvalidSelectionRangeElementName = "PART_InvalidSelectionRange";
        private const string TrackName = "PART_Track";
        private Track _track;

        private ToolTip AutoToolTip
        {
            get
            {
                // The field is caught only once it is non-null, so it is re-read on each access
                // until the slider creates its tooltip.
                if (this._autoToolTip == null)
                {
                    // Reads the base Slider's private "_autoToolTip" field, so this depends on
                    // that internal field name.
                    FieldInfo fieldInfo = typeof(Slider).GetField("_autoToolTip", BindingFlags.NonPublic | BindingFlags.Instance);
                    this._autoToolTip = fieldInfo.GetValue(this) as ToolTip;
                }
                return this._autoToolTip;
            }
        }

        public FrameworkElement InvalidSelectionRangeElement
        {
            get
            {
                return this._invalidSelectionRangeElement;
            }
            set
            {
                this._invalidSelectionRangeElement = value;
            }
        }

        public Track Track
        {
            get
            {
                return this._track;
            }
            set
            {
                this._track = value;
            }
        }

        protected override void OnThumbDragDelta(DragDeltaEventArgs e)
        {
            // The base call sets the tooltip text first; formatting afterwards overwrites it.
            base.OnThumbDragDelta(e);
            this.FormatAutoToolTipContent();
        }

        private void FormatAutoToolTipContent()
        {
            // Strips every comma from the displayed text, so "1,234" shows as "1234". Without an
            // auto tooltip placement the slider makes no tooltip, so there is nothing to format.
            if (this.AutoToolTip != null)
                this.AutoToolTip.Content = this.AutoToolTip.Content.ToString().Replace(",", "");
        }

        protected override void OnThumbDragStarted(DragStartedEventArgs e)
        {
            base.OnThumbDragStarted(e);
            // Formatting here too so the first value shown on drag start also lacks commas.
            this.FormatAutoToolTipContent();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Both parts are null when the template does not define them.
            this.InvalidSelectionRangeElement = (this.GetTemplateChild(InvalidSelectionRangeElementName) as FrameworkElement);
            this.Track = (this.GetTemplateChild(TrackName) as Track);
        }

    }
}
