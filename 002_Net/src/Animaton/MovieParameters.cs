/*
 * Holds one movie's settings as plain settable properties, each given a starting value in the
 * constructor. The defaults are a frame rate of 40 and "Repeat" play mode. The background is a
 * white solid brush with no image. Snapping is set to 1 with a grid size of 5, and the grid
 * display is set to 0. The movie is 600 by 400.
 */
using System;
using System.Windows.Media;

namespace Animaton
{
    public class  MovieParameters 
    {
        public MovieParameters()
        {
            this.FrameRate = 40;
            this.PlayMode = "Repeat";
            this.FrameExtension = 0;
            this.UniqueIDCounter = 0;
            this.ImageSrc = null;
            this.BackgroundBrush = new SolidColorBrush(Colors.White);
            this.SnapToGrid = 1;
            this.GridSize = 5;
            this.DisplayGrid = 0;
            this.MovieWidth = 600;
            this.MovieHeight = 400;
        }

        public int FrameRate { get; set; }
        public String PlayMode { get; set; }
        public int FrameExtension { get; set; }
        public int UniqueIDCounter { get; set; }
        public System.Windows.Media.Brush BackgroundBrush { get; set; }
        public System.Windows.Media.ImageSource ImageSrc { get; set; }
        public int SnapToGrid { get; set; }
        public int DisplayGrid { get; set; }
        public int GridSize { get; set; }
        public int MovieWidth { get; set; }
        public int MovieHeight { get; set; }
    }
}
