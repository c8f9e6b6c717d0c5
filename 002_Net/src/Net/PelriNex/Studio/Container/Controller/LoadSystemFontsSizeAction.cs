/*
 * Fills the ribbon's font size combo box from a fixed list of sizes, with one RibbonComboBoxItem
 * per value, added in list order.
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
    class LoadSystemFontsSizeAction : CodeAction
    {

        /// <summary>
        /// Sizes rise from 3 to 640; they go up in steps of one from 3 to 22 and in uneven steps
        /// after that.
        /// </summary>
        private static double[] AvailableFontSizes = new double[]
            {3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21,
             22, 24, 25, 26, 28, 30, 32, 34, 35, 36, 38, 40, 42, 44, 45, 46, 48,
             50, 52, 56, 60, 62, 64, 66, 68, 70, 72, 74, 76, 78, 80, 82, 84, 86, 
             88, 90, 92, 94, 96, 100, 102, 104, 106, 107, 108, 112, 120, 124, 128,
             132, 136, 140, 144, 152, 160, 168, 176, 180, 186, 192, 196, 200, 204,
             208, 212, 216, 220, 224, 232, 240, 250, 260, 270, 280, 290, 300, 320,
             360, 384, 400, 420, 448, 460, 480, 500, 512, 576, 600, 640 };

        public LoadSystemFontsSizeAction(MainWindow window)
        {
            mainWindow = window;
        }
        protected override void doExecute()
        {
            Debug.WriteLine("Load System fonts Size Action"); 
            // Items are appended without clearing the box, so each run adds the whole list again;
            // each item's Content is the double value itself.
            for (int i = 0; i < LoadSystemFontsSizeAction.AvailableFontSizes.Length; ++i)
            {
                var item = new Microsoft.Windows.Controls.Ribbon.RibbonComboBoxItem();
                item.Content = LoadSystemFontsSizeAction.AvailableFontSizes[i];
                mainWindow.fontSizeComboBox.Items.Add(item);
            }

        }
    }
}
