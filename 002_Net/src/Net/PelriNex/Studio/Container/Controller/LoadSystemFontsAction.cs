/*
 * Fills the main window's ribbon font combo box with one item per installed font family, using the
 * family's Source name as the text. Items are appended without clearing the box, so each run adds
 * another full set.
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
    class LoadSystemFontsAction : CodeAction
    {
        public LoadSystemFontsAction(MainWindow window)
        {
            this.mainWindow = window;
        }

        protected override void doExecute()
        {
            Debug.WriteLine("Load System fonts Action");
            //RIBBON FONT COMBOXES:
            foreach (System.Windows.Media.FontFamily n in Fonts.SystemFontFamilies)
            {

                try
                {
                    // The try covers each font separately. An InvalidOperationException is written
                    // to debug output, that font is skipped, and the loop carries on with the
                    // rest.
                    RibbonComboBoxItem rcbi = new RibbonComboBoxItem();
                    rcbi.Content = n.Source;
                    this.mainWindow.fontComboBox.Items.Add(rcbi);
                }
                catch (InvalidOperationException ex)
                {
                    Debug.WriteLine(ex);
                }
            }
        }
    }
}
