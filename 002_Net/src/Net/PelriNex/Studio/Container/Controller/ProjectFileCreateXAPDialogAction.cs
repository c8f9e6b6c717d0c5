/*
 * Exports the current canvas as a deployable package. After the user picks a target file in a save
 * dialog, the scene is serialised to an XML file. That XML is packed into a zip package beside the
 * chosen file, together with a DLL and a manifest from the program folder, the background image
 * and each image item. A sample HTML page is then copied to the chosen file name. doExecute drives
 * the whole flow and calls AddImageSourcePath and AddFile while the package is open. Any exception
 * ends the export with an error message box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Xml;
using Microsoft.Win32;
using Net.PelriNex.Studio.ActionObjects;
using System.Windows.Media;
using Animaton;
using Net.PelriNex.Studio.ValueObjects;

namespace Net.PelriNex.Studio.Container.Controller
{
    /// <summary>
    /// Command that runs the export when executed. The main window passed in supplies every
    /// exported value: its canvas settings and its animation tree.
    /// </summary>
    class ProjectFileCreateXAPDialogAction : CodeAction
    {
        /// <summary>
        /// Built fresh on each export from the window's settings and written as the first
        /// serialised object inside the root element.
        /// </summary>
        public MovieParameters movieparameters;
        /// <summary>
        /// Prefix number for temporary copies in the output folder. Reset to 0 at the start of each
        /// export and incremented after each copy. It goes back to 0 once it passes 10000.
        /// </summary>
        public int imgNameCounter;
        /// <summary>
        /// File names, without folder, already packed in this export. A second image with the same
        /// file name is skipped, even when it comes from another folder, because part names are
        /// built from the file name alone.
        /// </summary>
        public List<string> imgNames;
        /// <summary>
        /// Folder of the running assembly, set in doExecute. The DLL, the manifest and the sample
        /// HTML are read from beneath it.
        /// </summary>
        private string programDir = "";

        public ProjectFileCreateXAPDialogAction(MainWindow window)
        {
            this.mainWindow = window;
        }

        /// <summary>
        /// Adds one image to the open package as a part at the package root, named after the
        /// image's file name. The source's string form is split into a folder and a file name. The
        /// file is copied to a numbered temporary name in outputDir, streamed into the new part,
        /// and the copy is then deleted.
        /// </summary>
        public void AddImageSourcePath(System.Windows.Media.ImageSource imgsource, Package zippackage, string outputDir)
        {
            string imgFullName = imgsource.ToString();
            string dirName = System.IO.Path.GetDirectoryName(imgFullName);
            string fileName = System.IO.Path.GetFileName(imgFullName);
            // Returning here before any copy means each part URI is created only once; the package
            // rejects a second part with the same URI.
            if (imgNames.Contains(fileName)) return;
            string sourcePath = "/" + fileName;
            // Strips a leading "file:\" (six characters) so the rest can be used as a local
            // folder, e.g. "file:\C:\pics" becomes "C:\pics".
            if (dirName.StartsWith("file:\\"))
            {
                dirName = dirName.Substring(6);
            }
            // Example: with counter 3 and photo.png, the temporary copy is outputDir\_3photo.png.
            string imgPath = outputDir + "\\_" + this.imgNameCounter.ToString() + fileName;
            System.IO.File.Copy(dirName + "\\" + fileName, imgPath, true);
            // The copy keeps a read-only attribute, which would stop its deletion below.
            System.IO.File.SetAttributes(imgPath, FileAttributes.Normal);
                imgNameCounter++;
                // Wraps the counter so the numeric prefix stays at most five digits.
                if (this.imgNameCounter > 10000) this.imgNameCounter = 0;
                imgNames.Add(fileName);
                Uri imageUri = new Uri(sourcePath, UriKind.Relative);
                // AddFile closes this part stream when it finishes, so the stream is not used
                // again.
                PackagePart imageUrlPart = zippackage.CreatePart(imageUri, "");
                this.AddFile(imgPath, imageUrlPart.GetStream());
                // The temporary copy is removed right after it is packed; the part already holds
                // the bytes.
                System.IO.File.Delete(imgPath);
        }

        /// <summary>
        /// Runs the export end to end. It asks for a target HTML file, writes the scene XML next to
        /// it, and builds the package from that XML, the program's DLL and manifest, and the
        /// images. It then copies the sample HTML to the chosen path, deletes the temporary files,
        /// reports what was generated and opens the folder. Every exception from any step is caught
        /// at the bottom; files written before the failure remain.
        /// </summary>
        protected override void doExecute()
        {
            try
            {
                string filename = "";
                FileDialog dialog = new SaveFileDialog();
                dialog.Title = "Select An Empty Directory";
                dialog.Filter = "Sample Animation Files (*.html)|*.html";
                dialog.RestoreDirectory = true;
                dialog.InitialDirectory = @"C:\";
                Nullable<bool> dialogResult = dialog.ShowDialog();
                System.Reflection.Assembly executing = System.Reflection.Assembly.GetExecutingAssembly();
                string exeLocation = executing.Location;
                // programDir is set even when the dialog is cancelled.
                programDir = System.IO.Path.GetDirectoryName(exeLocation);

                // ShowDialog returns a nullable bool; only an explicit true continues, so
                // cancelling exports nothing.
                if (dialogResult == true)
                {


                    // A new list for each export, so names packed in an earlier run do not block
                    // images now.
                    imgNames = new List<string>();

                    imgNames.Clear();
                    imgNameCounter = 0;
                    filename = dialog.FileName;
                    // Only the folder of the chosen file is used for the XML, the package and the
                    // temporary files; the chosen name itself is used only for the copied HTML
                    // page.
                    string selectedDir = System.IO.Path.GetDirectoryName(filename);
                    string xmlfile = selectedDir + @"\Animaton.xml";
                    string appdllFile = programDir + @"\Animaton\Animaton.dll";
                    string appmanifestFile = programDir + @"\Animaton\AppManifest.xaml";
                    string xapFile = selectedDir + @"\Animaton.xap";
                    string htFile = filename;

                    string sampleHtml = programDir + "\\Sample.html";



                    // FileMode.Create overwrites any existing Animaton.xml in the chosen folder.
                    // The stream and writer are closed however the export ends, so the file is not
                    // left locked.
                    using (System.IO.FileStream outfilestream = System.IO.File.Open(xmlfile, System.IO.FileMode.Create))
                    using (XmlWriter xmlObjectWriter = XmlWriter.Create(outfilestream))
                    {

                        xmlObjectWriter.WriteWhitespace(Environment.NewLine);
                        // The XML has a single root element holding a sequence of serialised
                        // objects, each followed by an empty Separator element. The order is the
                        // movie parameters first, then for each animation item the item, its
                        // element and each of its effects.
                        xmlObjectWriter.WriteStartElement("PelriNexAnimation");
                        xmlObjectWriter.WriteWhitespace(Environment.NewLine);
                        movieparameters = new MovieParameters();
                        movieparameters.UniqueIDCounter = this.mainWindow.uniqueID;
                        movieparameters.FrameRate = this.mainWindow.framerate;
                        movieparameters.SnapToGrid = this.mainWindow.m_snapToGrid;
                        movieparameters.GridSize = this.mainWindow.GridSize;
                        movieparameters.DisplayGrid = this.mainWindow.m_displayGrid;
                        movieparameters.ImageSrc = this.mainWindow.backgroundImageSrc;
                        movieparameters.BackgroundBrush = this.mainWindow.backgroundBrush;
                        movieparameters.MovieWidth = (int)this.mainWindow.CanvasPage.Width;
                        movieparameters.MovieHeight = (int)this.mainWindow.CanvasPage.Height;
                        // With a background image the brush is cleared, so the exported parameters
                        // carry the image instead of both.
                        if (this.mainWindow.backgroundImageSrc != null)
                        {
                            movieparameters.BackgroundBrush = null;
                        }
                        xmlObjectWriter.WriteWhitespace(Environment.NewLine);
                        System.Windows.Markup.XamlWriter.Save(movieparameters, xmlObjectWriter);

                        xmlObjectWriter.WriteStartElement("Separator");
                        xmlObjectWriter.WriteEndElement();
                        xmlObjectWriter.WriteWhitespace(Environment.NewLine);
                        xmlObjectWriter.WriteWhitespace(Environment.NewLine);

                        // The tree is refreshed before it is read; the image loop below reads the
                        // same list.
                        this.mainWindow.RefreshAnimationTree();
                        for (int i = 0; i < this.mainWindow.AnimationTree.Count; i++)
                        {
                            Animaton.AnimatableObject itemvalue = this.mainWindow.AnimationTree[i];
                            System.Windows.Markup.XamlWriter.Save(itemvalue, xmlObjectWriter);

                            xmlObjectWriter.WriteStartElement("Separator");
                            xmlObjectWriter.WriteEndElement();
                            xmlObjectWriter.WriteWhitespace(Environment.NewLine);
                            xmlObjectWriter.WriteWhitespace(Environment.NewLine);
                            System.Windows.Markup.XamlWriter.Save(itemvalue._element, xmlObjectWriter);

                            xmlObjectWriter.WriteStartElement("Separator");
                            xmlObjectWriter.WriteEndElement();
                            xmlObjectWriter.WriteWhitespace(Environment.NewLine);
                            xmlObjectWriter.WriteWhitespace(Environment.NewLine);

                            for (int j = 0; j < itemvalue._effectsList.Count; j++)
                            {
                                Animaton.Effects effects = itemvalue._effectsList[j];

                                System.Windows.Markup.XamlWriter.Save(effects, xmlObjectWriter);

                                xmlObjectWriter.WriteStartElement("Separator");
                                xmlObjectWriter.WriteEndElement();
                                xmlObjectWriter.WriteWhitespace(Environment.NewLine);
                                xmlObjectWriter.WriteWhitespace(Environment.NewLine);
                            }
                        }
                        xmlObjectWriter.WriteEndElement();
                        // The XML must be complete and closed before AddFile reopens it for
                        // reading further down.
                        xmlObjectWriter.Close();
                        outfilestream.Close();
                    }

                    // The counter is still 0 here, so the DLL copy gets prefix _0 and the manifest
                    // copy _1; image copies then continue from 2.
                    string appdllSrcFile = selectedDir + "\\_" + imgNameCounter.ToString() + "Animaton.dll";
                    imgNameCounter++;
                    if (imgNameCounter > 10000) imgNameCounter = 0;
                    string appManifestSrcFile = selectedDir + "\\_" + imgNameCounter.ToString() + "AppManifest.xaml";
                    imgNameCounter++;
                    if (imgNameCounter > 10000) imgNameCounter = 0;

                    System.IO.Packaging.Package zippackage = null;

                    // FileMode.Create replaces any existing Animaton.xap in the folder.
                    // The package is closed however the export ends, so a failed copy does not leave
                    // it open and locked.
                    using (zippackage = System.IO.Packaging.Package.Open(xapFile, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite))
                    {

                        // The three fixed parts are created first and filled later through
                        // AddFile, all at the package root.
                        Uri appdllSourceFile = new Uri(@"/Animaton.dll", UriKind.Relative);
                        PackagePart dllPart = zippackage.CreatePart(appdllSourceFile, "");

                        Uri appManifestSourceFile = new Uri(@"/AppManifest.xaml", UriKind.Relative);
                        PackagePart manifestPart = zippackage.CreatePart(appManifestSourceFile, "");

                        Uri xmlFileUri = new Uri(@"/Animaton.xml", UriKind.Relative);
                        PackagePart xmlPackagePart = zippackage.CreatePart(xmlFileUri, "");

                        // The DLL and manifest are packed from temporary copies in the output
                        // folder, not read in place.
                        System.IO.File.Copy(appdllFile, appdllSrcFile, true);

                        System.IO.File.Copy(appmanifestFile, appManifestSrcFile, true);
                        // The copies keep a read-only attribute, which would stop their deletion.
                        System.IO.File.SetAttributes(appdllSrcFile, FileAttributes.Normal);
                        System.IO.File.SetAttributes(appManifestSrcFile, FileAttributes.Normal);
                        this.AddFile(appdllSrcFile, dllPart.GetStream());
                        this.AddFile(appManifestSrcFile, manifestPart.GetStream());
                        this.AddFile(xmlfile, xmlPackagePart.GetStream());

                        if (this.mainWindow.backgroundImageSrc != null)
                        {
                            AddImageSourcePath(this.mainWindow.backgroundImageSrc, zippackage, selectedDir);
                        }

                        for (int i = 0; i < this.mainWindow.AnimationTree.Count; i++)
                        {
                            Animaton.AnimatableObject itemvalue = this.mainWindow.AnimationTree[i];

                            // Only items whose type string is exactly "Image" have their element
                            // cast to ImageObject; the cast throws if the element is of another
                            // type.
                            if (itemvalue._type == "Image")
                            {
                                Net.PelriNex.Studio.ValueObjects.ImageObject imgObj = (ImageObject)itemvalue._element;
                                AddImageSourcePath(imgObj.Source, zippackage, selectedDir);
                            }
                        }

                        // Flushing writes the parts to disk before the package closes.
                        zippackage.Flush();
                        zippackage.Close();
                    }

                    // Overwrites the file the user chose with the fixed sample page; the page
                    // itself does not depend on the scene.
                    System.IO.File.Copy(sampleHtml, htFile, true);

                    // Temporary files are deleted only after the package is built; the image
                    // copies were already removed in AddImageSourcePath.
                    System.IO.File.Delete(xmlfile);
                    System.IO.File.Delete(appdllSrcFile);
                    System.IO.File.Delete(appManifestSrcFile);
                    string Msg = "Output Folder : " + selectedDir + "\\"+Environment.NewLine+ Environment.NewLine +
                                 "Files Generated :" + Environment.NewLine + Environment.NewLine;
                    Msg = Msg + System.IO.Path.GetFileName(htFile) + Environment.NewLine;
                    Msg = Msg + System.IO.Path.GetFileName(xapFile) + Environment.NewLine;
                    System.Windows.Forms.MessageBox.Show(Msg, "Success", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    // Opens the output folder in the shell.
                    System.Diagnostics.Process.Start(selectedDir);

                }

            }
            catch (Exception Expt)
            {
                // Every failure ends up here, including a failed copy or a cast error, with only
                // the exception message shown.
                System.Windows.Forms.MessageBox.Show("Error Creating XAP File : " + Expt.Message);
            }


        }

        /// <summary>
        /// Copies a whole file into a stream in 32 KB chunks until Read returns 0. Closing the
        /// reader also closes the file, and closing the writer also closes outstream. An empty file
        /// writes nothing but still closes the part stream.
        /// </summary>
        public void AddFile(string filePath, System.IO.Stream outstream)
        {
            // Read access is enough, and lets a read-only file be packed.
            System.IO.FileStream infilestream = System.IO.File.Open(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            BinaryReader br = new System.IO.BinaryReader(infilestream);
            BinaryWriter bw = new System.IO.BinaryWriter(outstream);
            System.Byte[] buffer = new byte[32768];
            int start = 0;
            int bytecount = 0;
            // Read may return fewer bytes than the buffer holds, so only bytecount bytes are
            // written each pass.
            bytecount = br.Read(buffer, start, buffer.Length);

            while (bytecount > 0)
            {
                bw.Write(buffer, start, bytecount);
                bytecount = br.Read(buffer, start, buffer.Length);
            }
            bw.Close();
            br.Close();
        }
    }



}
