/*
 * A colour by hue, saturation and value in 0..1; it converts to other spaces and to a display
 * colour through RgbColor.
 */
using System;

namespace System.Windows.Art {
    /// <summary>
    /// A colour by hue, saturation and value, each 0..1, with alpha 0..1. A hue of 1 wraps to 0.
    /// </summary>
    public sealed class HsvColor : IColor {
        private HsvColor(Double a, Double h, Double s, Double v) {
            this.ScAlpha = a;
            // Only hue is wrapped: 1 gives 0, -0.25 gives 0.75 and 1.5 gives 0.5. Saturation and
            // value are kept as given, even outside 0..1.
            this.ScHue = h - Math.Floor(h);
            this.ScSaturation = s;
            this.ScValue = v;
        }

        public static HsvColor FromScHsv(Double a, Double h, Double s, Double v) {
            return new HsvColor(a, h, s, v);
        }

        public Double ScAlpha { get; private set; }
        public Double ScHue { get; private set; }
        public Double ScSaturation { get; private set; }
        public Double ScValue { get; private set; }

        public T Translate<T>(ColorSpace<T> space) where T : class, IColor {
            // Asked for HSV, it returns itself; asked for Lab, it goes through ToRgb and then the
            // space's From.
            return this as T ?? space.From(ColorSpaceConverter.ToRgb(this));
        }

        public Media.Color ToColor() {
            return ColorSpaceConverter.ToRgb(this).ToColor();
        }
    }
}
