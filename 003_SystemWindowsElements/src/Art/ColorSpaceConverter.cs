/*
 * Converts colours among sRGB, HSV and CIE L*a*b*, with every channel held as 0..1 (Lab lightness
 * divided by 100, a and b by 256). Lab passes through linear RGB and XYZ relative to the D65 white
 * in WhiteX/Y/Z. Every conversion starts or ends at RgbColor, so HSV to Lab goes through RGB.
 * Alpha passes through each conversion unchanged.
 */
using System;

namespace System.Windows.Art {
    /// <summary>
    /// Conversions between sRGB, HSV and CIE L*a*b* (D65 white).
    /// </summary>
    public static class ColorSpaceConverter {
        /// <summary>
        /// The D65 white in XYZ with Y set to 1; ToLab divides by these and ToRgb(LabColor)
        /// multiplies by them, so both directions must share the same values.
        /// </summary>
        private const Double WhiteX = 0.95047;
        private const Double WhiteY = 1.0;
        private const Double WhiteZ = 1.08883;

        /// <summary>
        /// Divides each byte by 255; a Media colour of A 255, R 128 gives alpha 1 and red about
        /// 0.502.
        /// </summary>
        public static RgbColor ToRgb(Media.Color color) {
            return RgbColor.FromScRgb(color.A / 255.0, color.R / 255.0, color.G / 255.0, color.B / 255.0);
        }

        public static HsvColor ToHsv(this Media.Color color) {
            return ToHsv(ToRgb(color));
        }

        internal static HsvColor ToHsv(RgbColor rgb) {
            Double max = Math.Max(rgb.ScRed, Math.Max(rgb.ScGreen, rgb.ScBlue));
            Double min = Math.Min(rgb.ScRed, Math.Min(rgb.ScGreen, rgb.ScBlue));
            Double delta = max - min;
            Double hue = 0;
            // A delta of 0 is a grey, whose hue stays 0; a max of 0 is black, whose saturation is
            // 0. ColorAccumulator treats both as undefined.
            if (delta > 0) {
                // Rgb (1, 0, 0.5): red is max, delta 1, hue (0 - 0.5) / 1 = -0.5, then -0.5 / 6 =
                // -0.083. HsvColor wraps this to 0.917, which is 330 degrees.
                if (max == rgb.ScRed) {
                    hue = (rgb.ScGreen - rgb.ScBlue) / delta;
                }
                else if (max == rgb.ScGreen) {
                    hue = 2 + (rgb.ScBlue - rgb.ScRed) / delta;
                }
                else {
                    hue = 4 + (rgb.ScRed - rgb.ScGreen) / delta;
                }
                hue /= 6;
            }
            return HsvColor.FromScHsv(rgb.ScAlpha, hue, max > 0 ? delta / max : 0, max);
        }

        internal static RgbColor ToRgb(HsvColor hsv) {
            Double h = hsv.ScHue * 6;
            // h runs 0..6; the % 6 maps a product of exactly 6 to sector 0, which is the same hue.
            Int32 sector = (Int32)Math.Floor(h) % 6;
            Double f = h - Math.Floor(h);
            Double v = hsv.ScValue;
            // p is the lowest channel, and q falls while t rises across the sector as f goes 0..1.
            // Hue 0.5, s 1, v 1 gives h 3, sector 3, f 0, p 0, q 1, giving (p, q, v) = (0, 1, 1),
            // cyan.
            Double p = v * (1 - hsv.ScSaturation);
            Double q = v * (1 - hsv.ScSaturation * f);
            Double t = v * (1 - hsv.ScSaturation * (1 - f));
            switch (sector) {
                case 0: return RgbColor.FromScRgb(hsv.ScAlpha, v, t, p);
                case 1: return RgbColor.FromScRgb(hsv.ScAlpha, q, v, p);
                case 2: return RgbColor.FromScRgb(hsv.ScAlpha, p, v, t);
                case 3: return RgbColor.FromScRgb(hsv.ScAlpha, p, q, v);
                case 4: return RgbColor.FromScRgb(hsv.ScAlpha, t, p, v);
                default: return RgbColor.FromScRgb(hsv.ScAlpha, v, p, q);
            }
        }

        internal static LabColor ToLab(RgbColor rgb) {
            // ToLinear removes the sRGB gamma, and the matrix turns linear RGB into XYZ, which is
            // divided by the white.
            Double r = ToLinear(rgb.ScRed), g = ToLinear(rgb.ScGreen), b = ToLinear(rgb.ScBlue);
            Double fx = LabF((0.4124564 * r + 0.3575761 * g + 0.1804375 * b) / WhiteX);
            Double fy = LabF((0.2126729 * r + 0.7151522 * g + 0.0721750 * b) / WhiteY);
            Double fz = LabF((0.0193339 * r + 0.1191920 * g + 0.9503041 * b) / WhiteZ);
            // For white, XYZ equals the reference white, so fx = fy = fz = 1, giving lightness 1
            // and a and b of about 0.
            return LabColor.FromScLab(rgb.ScAlpha, (116 * fy - 16) / 100, 500 * (fx - fy) / 256, 200 * (fy - fz) / 256);
        }

        internal static RgbColor ToRgb(LabColor lab) {
            // Undoes ToLab's division by 100 and 256 before inverting f.
            Double fy = (lab.ScLightness * 100 + 16) / 116;
            Double fx = fy + lab.ScA * 256 / 500;
            Double fz = fy - lab.ScB * 256 / 200;
            Double x = WhiteX * LabFInverse(fx), y = WhiteY * LabFInverse(fy), z = WhiteZ * LabFInverse(fz);
            // Results are not clamped here. An out-of-gamut Lab colour gives channels outside
            // 0..1, which RgbColor.ToColor clamps only when displayed.
            return RgbColor.FromScRgb(lab.ScAlpha,
                FromLinear(3.2404542 * x - 1.5371385 * y - 0.4985314 * z),
                FromLinear(-0.9692660 * x + 1.8760108 * y + 0.0415560 * z),
                FromLinear(0.0556434 * x - 0.2040259 * y + 1.0572252 * z));
        }

        private static Double ToLinear(Double c) {
            return c <= 0.04045 ? c / 12.92 : Math.Pow((c + 0.055) / 1.055, 2.4);
        }

        private static Double FromLinear(Double c) {
            return c <= 0.0031308 ? 12.92 * c : 1.055 * Math.Pow(c, 1 / 2.4) - 0.055;
        }

        private static Double LabF(Double t) {
            // 216/24389 and 24389/27 are the CIE epsilon and kappa. Below epsilon, the cube root
            // gives way to a straight line near black.
            return t > 216.0 / 24389 ? Math.Pow(t, 1.0 / 3) : (24389.0 / 27 * t + 16) / 116;
        }

        private static Double LabFInverse(Double f) {
            // Tests f cubed against the same epsilon, so it mirrors LabF's two pieces.
            return f * f * f > 216.0 / 24389 ? f * f * f : (116 * f - 16) * 27 / 24389;
        }
    }
}
