/*
 * Raises the page zoom by ten percentage points. The factor is kept in the window's zoomValue and
 * applied as a uniform ScaleTransform on fixedPage's layout.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Net.PelriNex.Studio.ActionObjects;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Ink;
using Net.PelriNex.Studio;

namespace Net.PelriNex.Studio.Container.Controller
{
    class ZoomInAction : Net.PelriNex.Studio.ActionObjects.CodeAction
    {
        public ZoomInAction(MainWindow window)
        {
            mainWindow = window;
        }

        protected override void doExecute()
        {
            Debug.WriteLine("Zoom In Action");
            double zoomValue = 0;
            double systemZoomValue = 1;

            // For example, a zoomValue of 1.0 gives 110 and a factor of 1.1.
            zoomValue = mainWindow.zoomValue * 100 + 10;
            Debug.WriteLine(zoomValue);
            systemZoomValue = zoomValue / 100;
            // A factor of 2 or more is ignored and the zoom stays unchanged, so zooming in stops
            // below 200 percent.
            if (systemZoomValue < 2)
            {
                mainWindow.zoomValue = systemZoomValue;
                mainWindow.fixedPage.LayoutTransform = new ScaleTransform(systemZoomValue, systemZoomValue);
            }
        }

    }
}
