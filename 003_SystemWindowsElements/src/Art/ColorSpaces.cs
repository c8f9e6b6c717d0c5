using System;
using System.Collections.Generic;

namespace System.Windows.Art {
    /// <summary>
    /// One channel of a colour space. Index is the channel's place in the space's components,
    /// where 0 is alpha; ClassicScale turns the 0..1 value into the units a person types.
    /// </summary>
    public sealed class ColorChannel {
        internal ColorChannel(ColorSpace space, Int32 index, String name, Double classicScale) {
            this.Space = space;
            this.Index = index;
            this.Name = name;
            this.ClassicScale = classicScale;
            space.Channels.Add(this);
        }

        public String Name { get; private set; }

        internal ColorSpace Space { get; private set; }
        internal Int32 Index { get; private set; }
        internal Double ClassicScale { get; private set; }
    }

    /// <summary>
    /// A colour space reads a colour's components (alpha first) and composes a colour from them.
    /// Channels lists the space's own channels, in the order they are created.
    /// </summary>
    public abstract class ColorSpace {
        internal readonly List<ColorChannel> Channels = new List<ColorChannel>();

        internal abstract Double[] Components(IColor color);
        internal abstract IColor Compose(Double[] components);

        /// <summary>
        /// Whether the colour is of this space's own type, so that all its channels are defined.
        /// </summary>
        internal virtual Boolean Owns(IColor color) {
            return false;
        }
    }

    public abstract class ColorSpace<T> : ColorSpace where T : class, IColor {
        internal abstract T From(RgbColor rgb);

        internal override Boolean Owns(IColor color) {
            return color is T;
        }
    }

    public sealed class RgbColorSpace : ColorSpace<RgbColor> {
        internal RgbColorSpace() {
            this.Alpha = new ColorChannel(this, 0, "A", 255);
            this.Red = new ColorChannel(this, 1, "R", 255);
            this.Green = new ColorChannel(this, 2, "G", 255);
            this.Blue = new ColorChannel(this, 3, "B", 255);
        }

        public ColorChannel Alpha { get; private set; }
        public ColorChannel Red { get; private set; }
        public ColorChannel Green { get; private set; }
        public ColorChannel Blue { get; private set; }

        internal override RgbColor From(RgbColor rgb) {
            return rgb;
        }

        internal override Double[] Components(IColor color) {
            RgbColor rgb = color.Translate(this);
            return new[] { rgb.ScAlpha, rgb.ScRed, rgb.ScGreen, rgb.ScBlue };
        }

        internal override IColor Compose(Double[] c) {
            return RgbColor.FromScRgb(c[0], c[1], c[2], c[3]);
        }
    }

    public sealed class HsvColorSpace : ColorSpace<HsvColor> {
        internal HsvColorSpace() {
            this.Hue = new ColorChannel(this, 1, "H", 360);
            this.Saturation = new ColorChannel(this, 2, "S", 100);
            this.Value = new ColorChannel(this, 3, "V", 100);
        }

        public ColorChannel Hue { get; private set; }
        public ColorChannel Saturation { get; private set; }
        public ColorChannel Value { get; private set; }

        internal override HsvColor From(RgbColor rgb) {
            return ColorSpaceConverter.ToHsv(rgb);
        }

        internal override Double[] Components(IColor color) {
            HsvColor hsv = color.Translate(this);
            return new[] { hsv.ScAlpha, hsv.ScHue, hsv.ScSaturation, hsv.ScValue };
        }

        internal override IColor Compose(Double[] c) {
            return HsvColor.FromScHsv(c[0], c[1], c[2], c[3]);
        }
    }

    public sealed class LabColorSpace : ColorSpace<LabColor> {
        internal LabColorSpace() {
            this.Lightness = new ColorChannel(this, 1, "L", 100);
            this.a = new ColorChannel(this, 2, "a", 256);
            this.b = new ColorChannel(this, 3, "b", 256);
        }

        public ColorChannel Lightness { get; private set; }
        public ColorChannel a { get; private set; }
        public ColorChannel b { get; private set; }

        internal override LabColor From(RgbColor rgb) {
            return ColorSpaceConverter.ToLab(rgb);
        }

        internal override Double[] Components(IColor color) {
            LabColor lab = color.Translate(this);
            return new[] { lab.ScAlpha, lab.ScLightness, lab.ScA, lab.ScB };
        }

        internal override IColor Compose(Double[] c) {
            return LabColor.FromScLab(c[0], c[1], c[2], c[3]);
        }
    }

    /// <summary>
    /// HSL has channels but no colour type of its own here, so it neither reads nor composes.
    /// </summary>
    public sealed class HslColorSpace : ColorSpace {
        internal HslColorSpace() {
            this.Hue = new ColorChannel(this, 1, "H", 360);
            this.Saturation = new ColorChannel(this, 2, "S", 100);
            this.Lightness = new ColorChannel(this, 3, "L", 100);
        }

        public ColorChannel Hue { get; private set; }
        public ColorChannel Saturation { get; private set; }
        public ColorChannel Lightness { get; private set; }

        internal override Double[] Components(IColor color) {
            throw new NotSupportedException("HSL colours are not supported");
        }

        internal override IColor Compose(Double[] components) {
            throw new NotSupportedException("HSL colours are not supported");
        }
    }

    /// <summary>
    /// The colour spaces, created once, so each channel is always the same instance.
    /// </summary>
    public static class ColorSpaces {
        public static readonly RgbColorSpace Rgb = new RgbColorSpace();
        public static readonly HsvColorSpace Hsv = new HsvColorSpace();
        public static readonly HslColorSpace Hsl = new HslColorSpace();
        public static readonly LabColorSpace Lab = new LabColorSpace();
    }
}
