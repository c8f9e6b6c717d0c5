/*
 * Groups the playback and canvas settings of a movie: frame rate, play mode, frame extension, an
 * ID counter, background brush, image source and grid values. The defaults are frame rate 40,
 * Repeat mode, a white background, no image, SnapToGrid 1, GridSize 5 and DisplayGrid 0.
 */
using System.Windows.Media;
using System.Windows;

namespace Animaton
{
    public class MovieParameters
    {
        public int FrameRate { get; set; }
        public string PlayMode { get; set; }
        public int FrameExtension { get; set; }
        public int UniqueIDCounter { get; set; }
        public Brush BackgroundBrush { get; set; }
        public ImageSource ImageSrc { get; set; }
        public int SnapToGrid { get; set; }
        public int DisplayGrid { get; set; }
        public int GridSize { get; set; }
        public MovieParameters()
        {
            FrameRate = 40;
            PlayMode=  "Repeat";
            FrameExtension= 0;
            UniqueIDCounter= 0;
            ImageSrc = null;
            BackgroundBrush = new SolidColorBrush(Colors.White);
            SnapToGrid = 1;
            GridSize = 5;
            DisplayGrid = 0;
        }

    }
}
