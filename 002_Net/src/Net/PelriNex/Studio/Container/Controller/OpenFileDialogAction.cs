/*
 * Asks the user for an image file and decodes its first frame into an ImageSource. Callers read it
 * through getImageSource after running the action. The decoder is chosen by file extension (BMP,
 * JPEG, GIF or PNG). Cancelling the dialog sets the stored image to null. A picked file with an
 * unmatched extension keeps the image from an earlier run. Unlike the other actions, this one
 * takes no main window.
 */
using System;
using Net.PelriNex.Studio.ActionObjects;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Imaging;
using System.Diagnostics;
using Microsoft.Win32;
using Microsoft.Windows.Controls.Ribbon;
using System.Windows.Controls.Primitives;

namespace Net.PelriNex.Studio.Container.Controller
{
    class OpenFileDialogAction : CodeAction
    {
        /// <summary>
        /// Result of the last run. It persists between runs and is what getImageSource returns.
        /// </summary>
        ImageSource isrc;
        public OpenFileDialogAction()
        {
        }

        protected override void doExecute()
        {
            Debug.WriteLine("Open File Dialog Action");
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();

            // The filter lists exactly the extensions handled by the decoder branches below.
            dlg.Filter = "Image Files (*.png;*.jpg;*.jpeg;*.gif;*.bmp)|*.png;*.jpg;*.jpeg;*.gif;*.bmp";

            Nullable<bool> result = dlg.ShowDialog();

            // ShowDialog returns a nullable bool. Only an explicit true counts as a chosen file,
            // and both false and null take the else branch.
            if (result == true)
            {
                String fileName = dlg.FileName;
                
                // The extension is compared in lower case, so ".PNG" and ".png" take the same
                // branch; an extension matching none of them leaves isrc as it was.
                if (System.IO.Path.GetExtension(fileName).ToLower().Equals(".bmp"))
                {
                    Uri uri = new Uri(fileName, UriKind.RelativeOrAbsolute);
                    BmpBitmapDecoder decoder = new BmpBitmapDecoder(uri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                    // Only the first frame is kept, so an animated GIF yields just its opening
                    // image.
                    BitmapSource bitSource = decoder.Frames[0];
                        isrc = bitSource;

                    return;
                }
                else if (System.IO.Path.GetExtension(fileName).ToLower().Equals(".jpg") || System.IO.Path.GetExtension(fileName).ToLower().Equals(".jpeg"))
                {
                    Uri uri = new Uri(fileName, UriKind.RelativeOrAbsolute);
                    JpegBitmapDecoder decoder = new JpegBitmapDecoder(uri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                    BitmapSource bitSource = decoder.Frames[0];
                        isrc = bitSource;

                    return;
                }
                else if (System.IO.Path.GetExtension(fileName).ToLower().Equals(".gif"))
                {
                    Uri uri = new Uri(fileName, UriKind.RelativeOrAbsolute);
                    GifBitmapDecoder decoder = new GifBitmapDecoder(uri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                    BitmapSource bitSource = decoder.Frames[0];
                        isrc = bitSource;

                    return;
                }
                else if (System.IO.Path.GetExtension(fileName).ToLower().Equals(".png"))
                {
                    Uri uri = new Uri(fileName, UriKind.RelativeOrAbsolute);
                    PngBitmapDecoder decoder = new PngBitmapDecoder(uri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                    BitmapSource bitSource = decoder.Frames[0];
                        isrc = bitSource;

                    return;
                }
            }
            else
            {
                // Cancelling clears any image picked on an earlier run.
                isrc = null;
            }
        }

        public ImageSource getImageSource()
        {
            return isrc;
        }
    }
}
