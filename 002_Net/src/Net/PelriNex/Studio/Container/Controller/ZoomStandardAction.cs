/*
 * Resets the main page to 100% zoom. It stores 1 in the main window's zoomValue and applies a
 * matching 1:1 ScaleTransform. For example, zoomValue 1 gives 100 percent, which gives a scale of
 * 1.0.
 */
using System;
using Net.PelriNex.Studio.ActionObjects;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Diagnostics;
using Microsoft.Win32;
using Microsoft.Windows.Controls.Ribbon;

namespace Net.PelriNex.Studio.Container.Controller
{
    class ZoomStandardAction : CodeAction
    {
        public ZoomStandardAction(MainWindow window)
        {
            this.mainWindow = window;
        }

        protected override void doExecute()
        {
            Debug.WriteLine("Zoom Standard Action");

            double zoomPercent;
            double newZoom = 1;

            mainWindow.zoomValue = 1;
            zoomPercent = mainWindow.zoomValue * 100;

            Debug.WriteLine(zoomPercent);
            newZoom = zoomPercent / 100;

            // LayoutTransform rescales the page for layout as well as for drawing, so its measured
            // size returns to normal.
            mainWindow.fixedPage.LayoutTransform = new ScaleTransform(newZoom, newZoom);
        }
    }
}
