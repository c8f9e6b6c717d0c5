using System;
using System.Globalization;
using System.Windows.Data;

namespace System.Windows.Art {
    /// <summary>
    /// Converts between a picker's colour and one channel's value in classic units (RGB and alpha
    /// 0-255, hue 0-360, saturation, value and lightness 0-100, Lab a and b about -128..127), for a
    /// NumericBox. ConvertBack sets that channel through the accumulator and returns its colour; a
    /// null value changes nothing.
    /// </summary>
    public class ClassicChannelSplitter : IValueConverter {
        private readonly ColorChannel channel;
        private readonly ColorAccumulator accumulator;

        public ClassicChannelSplitter(ColorChannel channel, ColorAccumulator accumulator) {
            this.channel = channel;
            this.accumulator = accumulator;
        }

        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture) {
            IColor color = value as IColor;
            if (color == null) {
                return null;
            }
            // The accumulator keeps channels the colour leaves undefined, such as the hue of a grey.
            Double channelValue = ReferenceEquals(color, this.accumulator.Color)
                ? this.accumulator.GetValue(this.channel)
                : this.channel.Space.Components(color)[this.channel.Index];
            return (Decimal?)Math.Round((Decimal)(channelValue * this.channel.ClassicScale));
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture) {
            Decimal? classic = value as Decimal?;
            if (classic == null) {
                return Binding.DoNothing;
            }
            return this.accumulator.SetValue(this.channel, (Double)classic.Value / this.channel.ClassicScale);
        }
    }
}
