using System;

namespace System.Windows.Art {
    /// <summary>
    /// A colour in one colour space, with every channel scaled to 0..1 (Lab a and b to about
    /// -0.5..0.5).
    /// </summary>
    public interface IColor {
        /// <summary>
        /// The same colour in the given space; a colour already of that space is returned as it is.
        /// </summary>
        T Translate<T>(ColorSpace<T> space) where T : class, IColor;

        /// <summary>
        /// The displayable colour, each channel clamped into range.
        /// </summary>
        Media.Color ToColor();
    }
}
