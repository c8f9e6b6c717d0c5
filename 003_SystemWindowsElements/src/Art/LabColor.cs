using System;

namespace System.Windows.Art {
    /// <summary>
    /// A CIE L*a*b* colour (D65): lightness 0..1 for L* 0..100, and a and b as a* and b* over 256,
    /// about -0.5..0.5; alpha 0..1.
    /// </summary>
    public sealed class LabColor : IColor {
        private LabColor(Double alpha, Double l, Double a, Double b) {
            this.ScAlpha = alpha;
            this.ScLightness = l;
            this.ScA = a;
            this.ScB = b;
        }

        public static LabColor FromScLab(Double alpha, Double l, Double a, Double b) {
            return new LabColor(alpha, l, a, b);
        }

        public Double ScAlpha { get; private set; }
        public Double ScLightness { get; private set; }
        public Double ScA { get; private set; }
        public Double ScB { get; private set; }

        public T Translate<T>(ColorSpace<T> space) where T : class, IColor {
            return this as T ?? space.From(ColorSpaceConverter.ToRgb(this));
        }

        public Media.Color ToColor() {
            return ColorSpaceConverter.ToRgb(this).ToColor();
        }
    }
}
