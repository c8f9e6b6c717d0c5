/*
 * An sRGB colour whose channels are not clamped when created; every space reads it through its
 * From method, and ToColor clamps only when it displays.
 */
using System;

namespace System.Windows.Art {
    /// <summary>
    /// An sRGB colour; every channel, alpha included, runs 0..1.
    /// </summary>
    public sealed class RgbColor : IColor {
        private RgbColor(Double a, Double r, Double g, Double b) {
            this.ScAlpha = a;
            this.ScRed = r;
            this.ScGreen = g;
            this.ScBlue = b;
        }

        public static RgbColor FromScRgb(Double a, Double r, Double g, Double b) {
            return new RgbColor(a, r, g, b);
        }

        public Double ScAlpha { get; private set; }
        public Double ScRed { get; private set; }
        public Double ScGreen { get; private set; }
        public Double ScBlue { get; private set; }

        public T Translate<T>(ColorSpace<T> space) where T : class, IColor {
            // There is no shortcut here, because RgbColorSpace.From returns its argument, so
            // asking for RGB still yields this same object.
            return space.From(this);
        }

        public Media.Color ToColor() {
            return Media.Color.FromArgb(ToByte(this.ScAlpha), ToByte(this.ScRed), ToByte(this.ScGreen), ToByte(this.ScBlue));
        }

        private static Byte ToByte(Double value) {
            // Clamps, then rounds to even: 0.5 gives 127.5 and then 128, -0.2 gives 0, and 1.3
            // gives 255.
            return (Byte)Math.Round(255 * Math.Max(0, Math.Min(1, value)));
        }
    }
}
