/*
 * Writes the current project to a .ccprj file chosen in a save dialog. Inside one PelriNexAnimator
 * root element, XamlWriter saves a MovieParameters object built from window fields, then the whole
 * canvas, then each AnimatableObject followed by its effects, with an empty Separator element
 * after each. This is the order the open action reads back. On success the project header shows
 * the file name and isDirty is cleared; any exception only shows a message.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using Net.PelriNex.Studio.Common;
using System.Windows.Ink;
using Net.PelriNex.Studio.ActionObjects;
using System.Windows.Markup;
using System.Xml;
using System.IO;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Converters;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using Animaton;



namespace Net.PelriNex.Studio.Container.Controller
{
    class ProjectFileSaveDialogAction : CodeAction
    {
        public MovieParameters movieparameters;
       
        
        public ProjectFileSaveDialogAction(MainWindow window)
        {
            mainWindow = window;
        }
        protected override void doExecute()
        {
            try
            {
                string filename = "";
                Debug.WriteLine("File Save Dialog Action");

                Microsoft.Win32.FileDialog filedialog = new Microsoft.Win32.SaveFileDialog();
                filedialog.InitialDirectory = "C:\\";
                filedialog.Filter = "PelriNex Project Files (*.ccprj)|*.ccprj";
                bool? result = filedialog.ShowDialog();

                if (result == true)
                {
                    filename = filedialog.FileName;

                    // The stream and writer are closed however the save ends, so the file is not left
                    // locked.
                    using (FileStream fs = System.IO.File.Open(filename, FileMode.Create))
                    using (XmlWriter mWriter = XmlWriter.Create(fs))
                    {
                        // FileMode.Create above truncates an existing file, and everything is
                        // written inside this root element, which is closed at the end.
                        mWriter.WriteWhitespace(Environment.NewLine);
                        mWriter.WriteStartElement("PelriNexAnimator");
                        mWriter.WriteWhitespace(Environment.NewLine);
                        //
                        //Movie Parameters
                        //
                        movieparameters = new MovieParameters();
                        movieparameters.UniqueIDCounter = mainWindow.uniqueID;
                        movieparameters.FrameRate = mainWindow.framerate;
                        movieparameters.SnapToGrid = mainWindow.m_snapToGrid;
                        // The casts to int drop any fraction; for example, a width of 640.7 is
                        // saved as 640.
                        movieparameters.MovieWidth = (int)mainWindow.CanvasPage.Width;
                        movieparameters.MovieHeight = (int)mainWindow.CanvasPage.Height;
                        movieparameters.GridSize = mainWindow.GridSize;
                        movieparameters.DisplayGrid = mainWindow.m_displayGrid;
                        movieparameters.ImageSrc = mainWindow.backgroundImageSrc;
                        movieparameters.BackgroundBrush = mainWindow.backgroundBrush;
                        // When a background image is set, the brush is left out, so the saved
                        // parameters carry only the image source.
                        if (mainWindow.backgroundImageSrc != null)
                        {
                            movieparameters.BackgroundBrush = null;
                        }

                        XamlWriter.Save(movieparameters, mWriter);

                        // Each saved element is followed directly by this empty Separator. The
                        // loader's ReadOuterXml leaves its reader on the next node, and its loop
                        // then steps past that node with Read, so the node skipped is this
                        // Separator and not the next saved element.
                        mWriter.WriteStartElement("Separator");
                        mWriter.WriteEndElement();

                        mWriter.WriteWhitespace(Environment.NewLine);
                        mWriter.WriteWhitespace(Environment.NewLine);


                        //
                        // Write the whole canavas
                        //
                        XamlWriter.Save(mainWindow.CanvasPage, mWriter);

                        mWriter.WriteStartElement("Separator");
                        mWriter.WriteEndElement();

                    
                        mWriter.WriteWhitespace(Environment.NewLine);
                        mWriter.WriteWhitespace(Environment.NewLine);


                        //
                        // Write the animation tree to disk
                        //
                        mainWindow.RefreshAnimationTree();
                        // Each object is written before its own effects, since the loader attaches
                        // each Effects element to the AnimatableObject read last before it.
                        for (int i = 0; i < mainWindow.AnimationTree.Count; i++)
                        {
                            AnimatableObject animatable = mainWindow.AnimationTree[i];
                            XamlWriter.Save(animatable, mWriter);
                            mWriter.WriteStartElement("Separator");
                            mWriter.WriteEndElement();

                            mWriter.WriteWhitespace(Environment.NewLine);
                            mWriter.WriteWhitespace(Environment.NewLine);

                            for (int j = 0; j < animatable._effectsList.Count; j++)
                            {
                                Effects effects = animatable._effectsList[j];
                                XamlWriter.Save(effects, mWriter);
                                mWriter.WriteStartElement("Separator");
                                mWriter.WriteEndElement();

                                mWriter.WriteWhitespace(Environment.NewLine);
                                mWriter.WriteWhitespace(Environment.NewLine);
                            }
                        }

                        // Closes the root element; the explicit Close calls run before the using
                        // blocks dispose the writer and the stream again.
                        mWriter.WriteEndElement();
                        mWriter.Close();
                        fs.Close();
                    }
                    mainWindow.project.Header = filename;
                    System.Windows.Forms.MessageBox.Show("File saved successfully.");
                    // The dirty flag is cleared only after the file is closed and the message
                    // shown, so a failed save leaves it as it was.
                    mainWindow.isDirty = 0;
                }
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show("Error saving Project File : " + e.Message);
            }

            
        }
    }
}
