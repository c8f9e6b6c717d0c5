/*
 * Syncs the main window's formatting toolbar with the selected object. For a TextBoxObject it
 * checks Bold, Italic and Underline from the box's font weight, style and decorations, and copies
 * its font family and size into the combo boxes. For any other type it clears the three toggles.
 * The type is matched by its full name string, so a subclass of TextBoxObject falls into a
 * clearing branch. Any exception, including one from a null selectedObject, is only written to
 * debug output.
 */
using System;
using System.Drawing;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;

using System.Windows.Elements;
using System.Windows.Media;
using Net.PelriNex.Studio.ValueObjects;
using Net.PelriNex.Studio;

using Net.PelriNex.Studio.Container.View;


namespace Net.PelriNex.Studio.Container.Controller
{
    class SetupObject : Net.PelriNex.Studio.ActionObjects.CodeAction
    {
        public SetupObject(MainWindow window)
        {
            mainWindow = window;
        }
        protected override void doExecute()
        {
            Debug.WriteLine("Setup Object Action");
            try
            {
                if (mainWindow.selectedObject.GetType().ToString() == "Net.PelriNex.Studio.ValueObjects.TextBoxObject")
                {
                    TextBoxObject textbox = (TextBoxObject)mainWindow.selectedObject;
                    if (textbox.FontWeight == FontWeights.Bold)
                        mainWindow.Bold.IsChecked = true;
                    else
                        mainWindow.Bold.IsChecked = false;

                    if (textbox.FontStyle == FontStyles.Italic)
                        mainWindow.Italic.IsChecked = true;
                    else
                        mainWindow.Italic.IsChecked = false;

                    if (textbox.TextDecorations == TextDecorations.Underline)
                        mainWindow.Underline.IsChecked = true;
                    else
                        mainWindow.Underline.IsChecked = false;

                    // updatingUI is held at 1 only while the two combo box texts are written and
                    // is reset to 0 after them.
                    mainWindow.updatingUI = 1;
                    mainWindow.fontComboBox.Text = textbox.FontFamily.ToString();
                    mainWindow.fontSizeComboBox.Text = textbox.FontSize.ToString();
                    mainWindow.updatingUI = 0;

                }
                else if (mainWindow.selectedObject.GetType().ToString() == "Net.PelriNex.Studio.ValueObjects.ImageObject")
                {
                    mainWindow.Bold.IsChecked = false;
                    mainWindow.Italic.IsChecked = false;
                    mainWindow.Underline.IsChecked = false;
                }
                else
                {
                    mainWindow.Bold.IsChecked = false;
                    mainWindow.Italic.IsChecked = false;
                    mainWindow.Underline.IsChecked = false;
                }
            }
            catch (Exception e) { Debug.WriteLine(e.Message); }
        }

    }
}
