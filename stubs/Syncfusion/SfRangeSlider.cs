// Replacement for Syncfusion's SfRangeSlider (not served here): a Xamarin.Forms view whose Value stays within
// Minimum..Maximum, snaps to the ticks (Minimum, Minimum + TickFrequency, ...) when SnapsTo is Ticks, and raises
// ValueChanging when it changes on screen.
using System;
using Xamarin.Forms;

namespace Syncfusion.SfRangeSlider.XForms
{
	public enum TickPlacement { None, Inline, Outside, BottomRight, TopLeft }

	public enum ValuePlacement { Auto, BottomRight, TopLeft }

	public enum Orientation { Horizontal, Vertical }

	public enum ToolTipPlacement { None, Inline, BottomRight, TopLeft }

	public enum SnapsTo { None, Ticks, StepValues }

	public class ValueEventArgs : EventArgs
	{
		public double Value { get; set; }
	}

	public class SfRangeSlider : View
	{
		double value;

		public event EventHandler<ValueEventArgs> ValueChanging;

		public double Minimum { get; set; }
		public double Maximum { get; set; } = 100;
		public double RangeStart { get; set; }
		public double RangeEnd { get; set; }
		public double TickFrequency { get; set; }
		public TickPlacement TickPlacement { get; set; }
		public ValuePlacement ValuePlacement { get; set; }
		public Orientation Orientation { get; set; }
		public ToolTipPlacement ToolTipPlacement { get; set; }
		public SnapsTo SnapsTo { get; set; }
		public bool ShowValueLabel { get; set; }
		public bool ShowRange { get; set; }
		public Color KnobColor { get; set; }
		public Color TrackSelectionColor { get; set; }
		public Color TrackColor { get; set; }

		public double Value
		{
			get { return value; }
			set
			{
				double v = value;
				if (SnapsTo == SnapsTo.Ticks && TickFrequency > 0)
				{
					v = Minimum + Math.Round((v - Minimum) / TickFrequency) * TickFrequency;
				}
				v = Math.Min(Maximum, Math.Max(Minimum, v));
				if (v == this.value)
				{
					return;
				}
				this.value = v;
				// The native slider reports the change, so there is none before the view is on screen.
				if (IsPlatformEnabled)
				{
					ValueChanging?.Invoke(this, new ValueEventArgs { Value = v });
				}
			}
		}
	}
}
