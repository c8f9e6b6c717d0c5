/*
 * Resets the ribbon: unchecks the tool and text-style toggles, sets the font boxes back to Arial
 * at size 24 and enables VectorButton.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using Net.PelriNex.Studio.Common;
using System.Windows.Ink;
using Net.PelriNex.Studio.ActionObjects;
using Net.PelriNex.Studio.Container.Controller;





namespace Net.PelriNex.Studio.Container.Controller
{
    class DeSelectAllRibbonAction : CodeAction
    {
        public DeSelectAllRibbonAction(MainWindow window)
        {
            mainWindow = window;
        }
        protected override void doExecute()
        {
            Debug.WriteLine("DeSelect All Action");
            mainWindow.Pointer.IsChecked = false;
            mainWindow.Text.IsChecked = false;
            mainWindow.Image.IsChecked = false;
            mainWindow.Bold.IsChecked = false;
            mainWindow.Italic.IsChecked = false;
            mainWindow.Underline.IsChecked = false;


            // updatingUI is 1 only while code changes the font and size texts, and it goes back to
            // 0 right after.
            mainWindow.updatingUI = 1;
            mainWindow.fontComboBox.Text = "Arial";
            mainWindow.fontSizeComboBox.Text = "24";
            mainWindow.updatingUI = 0;

            mainWindow.VectorButton.IsEnabled = true;
        }

    }
}
