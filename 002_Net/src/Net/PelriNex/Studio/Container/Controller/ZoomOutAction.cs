/*
 * Zooms the page out by ten percentage points per call, using a ScaleTransform on fixedPage, down
 * to a floor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Diagnostics;
using Net.PelriNex.Studio.Common;
using System.Windows.Ink;
using Net.PelriNex.Studio.ActionObjects;
using Net.PelriNex.Studio.Container.Controller;

namespace Net.PelriNex.Studio.Container.Controller
{
    class ZoomOutAction : CodeAction
    {

        public ZoomOutAction(MainWindow window)
        {
            mainWindow = window;
        }
        protected override void doExecute()
        {
            Debug.WriteLine("Zoom Out Action");
            double zoomValue;
            double newZoom = 1;
            // For example, zoomValue 1.0 gives 90 and then 0.9; a step that would reach 0.1 or
            // less is skipped, leaving the zoom unchanged.
            zoomValue = mainWindow.zoomValue * 100 - 10;
            Debug.WriteLine(zoomValue);
            newZoom = zoomValue / 100.0;
            if (newZoom > 0.1)
            {
                mainWindow.zoomValue = newZoom;
                mainWindow.fixedPage.LayoutTransform = new ScaleTransform(newZoom, newZoom);
            }
        }

    }
}
