/*
 * Loads a .ccprj project chosen in an open dialog back into the main window. The file is read node
 * by node, and each top-level MovieParameters, Canvas, AnimatableObject or Effects element is
 * taken out as text with ReadOuterXml. ParseProjectXaml turns that text into objects, checking
 * every object type before handing the text to XamlReader. Movie settings go to window fields and
 * controls, the canvas replaces the page and its tree items, and each Effects element joins the
 * AnimatableObject read last before it. The elements are expected in the order the save action
 * writes them, because the Canvas branch uses the parameters kept in mv.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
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
    class ProjectFileOpenDialogAction : CodeAction
    {
        // Types that a saved project holds: the editor's own, the page and its shapes, the
        // brushes, pictures, transforms and text decorations they carry, and the context menu
        // with its menu items that a drawn rectangle carries.
        private static readonly string[] ProjectNamespaces = { "Animaton", "Net.PelriNex.Studio.ValueObjects", "System.Windows.Shapes", "System.Windows.Media", "System.Windows.Media.Imaging" };
        /// <summary>
        /// These types are matched exactly, so a type derived from one of them passes only if its
        /// own namespace is in ProjectNamespaces.
        /// </summary>
        private static readonly Type[] ProjectTypes = { typeof(Canvas), typeof(ContextMenu), typeof(MenuItem), typeof(TextDecoration), typeof(TextDecorationCollection), typeof(NullExtension), typeof(string) };

        /// <summary>
        /// This field keeps its value between branches of the read loop and between runs of the
        /// action, so the Canvas branch can apply the movie size read earlier.
        /// </summary>
        MovieParameters mv;
        public ProjectFileOpenDialogAction(MainWindow window)
        {
            mainWindow = window;
        }

        // Builds one fragment of a project file after checking that every object in it is of a
        // project type, so that a file from elsewhere cannot create any other type while loading.
        private static object ParseProjectXaml(string xaml)
        {
            // The first pass walks the XAML node stream without building anything. Only if it ends
            // without throwing is the same text parsed for real below.
            using (System.Xaml.XamlXmlReader objects = new System.Xaml.XamlXmlReader(XmlReader.Create(new StringReader(xaml)), XamlReader.GetWpfSchemaContext()))
            {
                while (objects.Read())
                {
                    // For a StartObject node the CLR type behind the XAML type is taken, and a
                    // type with none stays null and is rejected. For example, Canvas passes
                    // through ProjectTypes and Rectangle through the System.Windows.Shapes
                    // namespace, while Button, from System.Windows.Controls, throws.
                    Type type = objects.NodeType == System.Xaml.XamlNodeType.StartObject ? objects.Type.UnderlyingType : null;
                    if (objects.NodeType == System.Xaml.XamlNodeType.StartObject && (type == null || (Array.IndexOf(ProjectNamespaces, type.Namespace) < 0 && Array.IndexOf(ProjectTypes, type) < 0)))
                    {
                        throw new XamlParseException("A project file may not hold " + objects.Type.Name);
                    }
                    // x:FactoryMethod names a method to create an object with, so any such member
                    // is refused, whatever type it sits on.
                    if (objects.NodeType == System.Xaml.XamlNodeType.StartMember && objects.Member == System.Xaml.XamlLanguage.FactoryMethod)
                    {
                        throw new XamlParseException("A project file may not call a factory method");
                    }
                }
            }
            // The text is parsed a second time here, by the WPF reader, which returns the root
            // object that the caller casts.
            return XamlReader.Parse(xaml);
        }

        protected override void doExecute()
        {
            try
            {
            Debug.WriteLine("Project Open File Dialog Action");

            Microsoft.Win32.FileDialog filedialog = new Microsoft.Win32.OpenFileDialog();
            filedialog.Filter = "Project Files (*.ccprj)|*.ccprj";

            // ShowDialog returns a nullable bool, and only an explicit true starts the load.
            bool? result = filedialog.ShowDialog();

            if (result == true)
            {
                

                string filename = filedialog.FileName;



                // The file is only read, and the stream and reader are closed however the load
                // ends.
                using (FileStream fs = System.IO.File.Open(filename, FileMode.Open, FileAccess.Read))
                using (XmlReader mReader = XmlReader.Create(fs))
                {
                    // The animation list is emptied before reading, so objects from the file
                    // replace the current ones; if loading fails partway, whatever was read up to
                    // then stays.
                    mainWindow.AnimationTree.Clear();
                    // Holds the last AnimatableObject read, so the Effects elements that follow it
                    // in the file can be attached to it.
                    AnimatableObject animatable = null;
                    while (mReader.Read())
                    {
                        if (mReader.Name == "MovieParameters")
                        {

                            // ReadOuterXml returns the whole element as text and leaves the reader
                            // after its end tag, so this loop never matches nested elements on
                            // their own.
                            string m = mReader.ReadOuterXml();
                            mv = (MovieParameters)ParseProjectXaml(m);
                            mainWindow.uniqueID = mv.UniqueIDCounter;
                            mainWindow.framerate = mv.FrameRate;
                            mainWindow.backgroundImageSrc = mv.ImageSrc;
                            mainWindow.backgroundBrush = mv.BackgroundBrush;
                            mainWindow.GridSize = mv.GridSize;
                            mainWindow.m_displayGrid = mv.DisplayGrid;
                            mainWindow.m_snapToGrid = mv.SnapToGrid;
                            mainWindow.CanvasPage.Width = (double)mv.MovieWidth;
                            mainWindow.CanvasPage.Height = (double)mv.MovieHeight;

                            // The display grid and snap flags are stored as 1 or 0. Any value
                            // other than 1 unchecks the boxes, and the grid size list is disabled
                            // only for exactly 0.
                            if (mainWindow.m_displayGrid == 1)
                            {
                                mainWindow.displayGrid.IsChecked = true;

                            }
                            else
                            {
                                mainWindow.displayGrid.IsChecked = false;


                            }

                            if (mainWindow.m_displayGrid == 0)
                            {
                                mainWindow.GridSizeCombo.IsEnabled = false;

                            }
                            else
                            {
                                mainWindow.GridSizeCombo.IsEnabled = true;


                            }

                            if (mainWindow.m_snapToGrid == 1)
                            {
                                mainWindow.snapToGrid.IsChecked = true;
                            }
                            else
                            {
                                mainWindow.snapToGrid.IsChecked = false;
                            }
                            // The snap size is the grid size plus 5, and the grid size doubles as
                            // the combo box index; for example, GridSize 10 gives m_snapSize 15
                            // and selects index 10.
                            mainWindow.m_snapSize = mainWindow.GridSize + 5;
                            mainWindow.GridSizeCombo.SelectedIndex = mainWindow.GridSize;

                        

                        }
                        else if (mReader.Name == "Canvas")
                        {


                            string m = mReader.ReadOuterXml();

                            // The parsed canvas replaces CanvasPage, so the size set in the
                            // MovieParameters branch went to the old object and is applied again
                            // below.
                            mainWindow.CanvasPage = (Canvas)ParseProjectXaml(m);
                            Debug.WriteLine(mainWindow.CanvasPage.Children.Count);
                            // The page is rebuilt as fixedPage, then BorderGridlines, then
                            // CanvasPage with a transparent background, and then DisplayGridAction
                            // redraws the grid.
                            mainWindow.fixedPage.Children.Clear();
                            mainWindow.CanvasPage.Background = new SolidColorBrush(Colors.Transparent);
                            mainWindow.BorderGridlines = new Border();
                            mainWindow.fixedPage.Children.Add(mainWindow.BorderGridlines);
                            mainWindow.BorderGridlines.Child = mainWindow.CanvasPage;

                            DisplayGridAction displaygrid = new DisplayGridAction(mainWindow);
                            displaygrid.Execute();
                            mainWindow.project.Header = filename;
                            mainWindow.projectcanvas.Header = "Canvas (" + mainWindow.CanvasPage.Width.ToString() + "," + mainWindow.CanvasPage.Height.ToString() + ")";
                            // One tree item is added for each child element of the loaded canvas.
                            foreach (UIElement element in mainWindow.CanvasPage.Children)
                            {
                                mainWindow.addTreeItem(element);
                            }
                            mainWindow.projectcanvas.IsSelected = true;
                            mainWindow.selectedObject = null;
                            // The size is applied again only if a MovieParameters element was read
                            // earlier, this time to both the canvas and the page around it.
                            if (mv != null)
                            {
                                mainWindow.CanvasPage.Width = (double)mv.MovieWidth;
                                mainWindow.CanvasPage.Height = (double)mv.MovieHeight;

                                mainWindow.fixedPage.Width = (double)mv.MovieWidth;
                                mainWindow.fixedPage.Height = (double)mv.MovieHeight;
                           
                            }
                        
                        }
                        else if (mReader.Name == "AnimatableObject")
                        {

                            string m = mReader.ReadOuterXml();
                            AnimatableObject animatableObject = (AnimatableObject)ParseProjectXaml(m);
                            // RefreshElement rebuilds the UI element from the loaded object, and
                            // each loaded object marks the movie dirty.
                            animatableObject._element = mainWindow.RefreshElement(animatableObject);
                            mainWindow.AnimationTree.Add(animatableObject);
                            animatable = animatableObject;
                            mainWindow.isMovieDirty = 1;
                        }
                        else if (mReader.Name == "Effects")
                        {

                            string m = mReader.ReadOuterXml();
                            Effects effects = (Effects)ParseProjectXaml(m);
                            // An Effects element that comes before any AnimatableObject is parsed
                            // and then dropped.
                            if (animatable != null)
                            {
                                animatable._effectsList.Add(effects);
                                mainWindow.addTreeEffects(animatable._refString, effects, effects._refString);
                            }

                        }

                    }

                    mReader.Close();
                    fs.Close();
                }


            }
            }
            catch (Exception e)
            {
                // Any exception from the dialog, the file, the XML or the type check ends the load
                // with a message instead of propagating.
                MessageBox.Show("Error in loading File : " + e.Message);
            }
        }

    }
}
