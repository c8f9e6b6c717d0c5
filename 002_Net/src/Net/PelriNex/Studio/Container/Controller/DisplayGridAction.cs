/*
 * Shows or hides the editing grid behind the page, following the state of the main window's
 * displayGrid check box. When the box is checked, it builds a 600 by 400 drawing that stacks the
 * optional background image and then a grid rectangle. That grid uses a brush resource chosen by
 * GridSize. The result is painted as BorderGridlines' background. When the box is cleared, only
 * the background image is painted, or the background is cleared. Both branches record the state in
 * m_displayGrid and reset fixedPage's background from backgroundBrush or to white.
 */
using Net.PelriNex.Studio.ActionObjects;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Win32;
using Microsoft.Windows.Controls.Ribbon;

namespace Net.PelriNex.Studio.Container.Controller
{
    class DisplayGridAction : CodeAction
    {
        public DisplayGridAction(MainWindow window)
        {
            this.mainWindow = window;
        }

        protected override void doExecute()
        {
            if (mainWindow.displayGrid.IsChecked.Value)
            {
                // m_displayGrid mirrors the check box as 1 for shown and 0 for hidden.
                mainWindow.m_displayGrid = 1;
                DrawingGroup drawingGroup = new DrawingGroup();

                GeometryGroup geometryGroup = new GeometryGroup();

                // The rectangle is anchored at the origin with the same 600 by 400 size as the
                // background image below, so the grid and the image line up.
                geometryGroup.Children.Add(new RectangleGeometry(new Rect(new Point(0, 0), new Size(600, 400))));

                GeometryDrawing drawing = new GeometryDrawing();
                drawing.Geometry = geometryGroup;

                // The resource number is GridSize plus 5, so GridSize 0 uses GridBrushResource5
                // and GridSize 3 uses GridBrushResource8. Any GridSize outside 0 to 10 leaves
                // Brush null, so the rectangle draws nothing and only the background image shows.
                if (mainWindow.GridSize == 0)
                    drawing.Brush = (DrawingBrush)mainWindow.mainGrid.FindResource("GridBrushResource5");
                else if (mainWindow.GridSize == 1)
                    drawing.Brush = (DrawingBrush)mainWindow.mainGrid.FindResource("GridBrushResource6");
                else if (mainWindow.GridSize == 2)
                    drawing.Brush = (DrawingBrush)mainWindow.mainGrid.FindResource("GridBrushResource7");
                else if (mainWindow.GridSize == 3)
                    drawing.Brush = (DrawingBrush)mainWindow.mainGrid.FindResource("GridBrushResource8");
                else if (mainWindow.GridSize == 4)
                    drawing.Brush = (DrawingBrush)mainWindow.mainGrid.FindResource("GridBrushResource9");
                else if (mainWindow.GridSize == 5)
                    drawing.Brush = (DrawingBrush)mainWindow.mainGrid.FindResource("GridBrushResource10");
                else if (mainWindow.GridSize == 6)
                     drawing.Brush = (DrawingBrush)mainWindow.mainGrid.FindResource("GridBrushResource11");
                 else if (mainWindow.GridSize == 7)
                     drawing.Brush = (DrawingBrush)mainWindow.mainGrid.FindResource("GridBrushResource12");
                 else if (mainWindow.GridSize == 8)
                     drawing.Brush = (DrawingBrush)mainWindow.mainGrid.FindResource("GridBrushResource13");
                 else if (mainWindow.GridSize == 9)
                     drawing.Brush = (DrawingBrush)mainWindow.mainGrid.FindResource("GridBrushResource14");
                 else if (mainWindow.GridSize == 10)
                     drawing.Brush = (DrawingBrush)mainWindow.mainGrid.FindResource("GridBrushResource15");

                // The page background is reset on every run, and white is the default when no
                // backgroundBrush has been chosen.
                if (mainWindow.backgroundBrush != null)
                {
                    mainWindow.fixedPage.Background = mainWindow.backgroundBrush;
                }
                else
                {
                    mainWindow.fixedPage.Background = new SolidColorBrush(Colors.White);
                }
                if (mainWindow.backgroundImageSrc != null)
                {
                    ImageDrawing bitmap = new ImageDrawing(mainWindow.backgroundImageSrc, new Rect(new Size(600, 400)));
                    // The image is added before the grid drawing. A DrawingGroup renders its
                    // children in order, so the grid lines are drawn on top of the picture.
                    drawingGroup.Children.Add(bitmap);
                }

                drawingGroup.Children.Add(drawing);

                DrawingImage drawingImage = new DrawingImage(drawingGroup);
                // Freeze the DrawingImage for performance benefits.
                drawingImage.Freeze();

                // The Image element only carries the source. The brush below is built from the
                // same frozen DrawingImage.
                Image image = new Image();
                image.Stretch = Stretch.None;
                image.Source = drawingImage;

                // The grid is painted on BorderGridlines rather than on fixedPage, so it sits
                // apart from the page's own background brush.
                mainWindow.BorderGridlines.Background = new ImageBrush(image.Source);
            }
            else
            {
                mainWindow.m_displayGrid = 0;

                if (mainWindow.backgroundBrush != null)
                {
                    mainWindow.fixedPage.Background = mainWindow.backgroundBrush;
                }
                else
                {
                    mainWindow.fixedPage.Background = new SolidColorBrush(Colors.White);
                }
                // Hiding the grid still keeps a chosen background image visible, built the same
                // way as above but without the grid drawing.
                if (mainWindow.backgroundImageSrc != null)
                {
                    DrawingGroup drawingGroup = new DrawingGroup();

                    ImageDrawing bitmap = new ImageDrawing(mainWindow.backgroundImageSrc, new Rect(new Size(600, 400)));
                    drawingGroup.Children.Add(bitmap);
                    DrawingImage drawingImage = new DrawingImage(drawingGroup);
                    // Freeze the DrawingImage for performance benefits.
                    drawingImage.Freeze();

                    Image image = new Image();
                    image.Stretch = Stretch.None;
                    image.Source = drawingImage;

                    mainWindow.BorderGridlines.Background = new ImageBrush(image.Source);
                }
                else
                {
                    // With neither grid nor image, the layer is cleared entirely.
                    mainWindow.BorderGridlines.Background = null;
                }
            }
        }
    }
}
