/*
 * Edits the main window's page size and background, showing the window's current background when
 * it opens and writing back only when OK passes validation. The combo box chooses colour at index
 * 0 or image at index 1, and its handler switches which controls are enabled. A picked colour
 * lives in the rectangle's Fill and a picked image in isrc. OK copies them to the window and then
 * runs DisplayGridAction.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Net.PelriNex.Studio.Container.Controller;
using Net.PelriNex.Studio.Container.View;
using System.Windows.Controls.Primitives;
using System.Windows.Elements;
using System.Windows.Media;
using System.Windows.Ink;

namespace Net.PelriNex
{
    /// <summary>
    /// Interaction logic for CanvasDialog.xaml
    /// </summary>
    public partial class CanvasDialog : Window
    {
        protected MainWindow mainWindow = null;
        /// <summary>
        /// Stays null until an image is picked. OK replaces the window's image only when this is
        /// non-null, so image mode with no pick keeps the old image.
        /// </summary>
        System.Windows.Media.ImageSource isrc;

        public CanvasDialog(MainWindow window)
        {
            InitializeComponent();
            backgroundColorRectangle.IsEnabled = true;
            backgroundColorRectangle.Fill = new SolidColorBrush(Colors.White);
            textBoxImage.IsEnabled = false;
            buttonImage.IsEnabled = false;
            // Hooked up before SelectedIndex is assigned below, so that assignment can run the
            // handler as well.
            comboBoxBackgroundType.SelectionChanged += new SelectionChangedEventHandler(comboBoxBackgroundType_SelectionChanged);

            
            mainWindow = window;
            // A null image source is how the window marks a colour background. The dialog then
            // opens in colour mode with the window's brush, and otherwise in image mode showing
            // the source's text.
            if (mainWindow.backgroundImageSrc == null)
            {
                this.backgroundColorRectangle.IsEnabled = true;
                this.labelColor.IsEnabled = true;
                this.labelImage.IsEnabled = false;
                comboBoxBackgroundType.SelectedIndex = 0;
                this.backgroundColorRectangle.Fill = mainWindow.backgroundBrush;
            }
            else if (mainWindow.backgroundImageSrc != null)
            {
                this.backgroundColorRectangle.IsEnabled = false;
                this.backgroundColorRectangle.Fill = new SolidColorBrush(Colors.White);
                this.labelColor.IsEnabled = false;
                this.labelImage.IsEnabled = true;
                comboBoxBackgroundType.SelectedIndex = 1;
                this.textBoxImage.Text = mainWindow.backgroundImageSrc.ToString();
            }

        }

        /// <summary>
        /// The image text box is disabled in both modes, so only buttonImage_Click fills it.
        /// Switching to image mode also resets the colour rectangle to white.
        /// </summary>
        void comboBoxBackgroundType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.comboBoxBackgroundType.SelectedIndex == 0)
            {
                this.labelColor.IsEnabled = true;
                this.labelImage.IsEnabled = false;
                backgroundColorRectangle.IsEnabled = true;
                textBoxImage.IsEnabled = false;
                textBoxImage.Text = "";
                buttonImage.IsEnabled = false;
            }
            else if (this.comboBoxBackgroundType.SelectedIndex == 1)
            {
                backgroundColorRectangle.Fill = new SolidColorBrush(Colors.White);
                this.labelColor.IsEnabled = false;
                this.labelImage.IsEnabled = true;
                backgroundColorRectangle.IsEnabled = false;
                textBoxImage.IsEnabled = false;
                buttonImage.IsEnabled = true;
            }
        }

        public void setWidth(double width)
        {
            textBoxWidth.Text = width.ToString();
        }

        public void setHeight(double height)
        {
            textBoxHeight.Text = height.ToString();
        }

        /// <summary>
        /// The size is applied only when both boxes hold numbers from 1 to 5000. Each failure shows
        /// its own message, so two can appear, and the dialog stays open.
        /// </summary>
        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            double src1;
            double src2;
            int i; 
            
            // i records a good width. A bad height then forces it to 0.
            if(double.TryParse(this.textBoxWidth.Text, out src1) && src1 >= 1 && src1 <= 5000){
                i=1;
            }
            else{
                MessageBox.Show("Please enter a value from 1 to 5000 for the Width.");
                i=0;
            }
            
            if (!double.TryParse(this.textBoxHeight.Text, out src2) || src2 < 1 || src2 > 5000)
            {
                MessageBox.Show("Please enter a value from 1 to 5000 for the Height.");
                i=0;
            }
            
            if(i==1)
            {
                mainWindow.fixedPage.Width = Convert.ToDouble(textBoxWidth.Text);
                mainWindow.fixedPage.Height = Convert.ToDouble(textBoxHeight.Text);
                mainWindow.CanvasPage.Width = Convert.ToDouble(textBoxWidth.Text);
                mainWindow.CanvasPage.Height = Convert.ToDouble(textBoxHeight.Text);
                mainWindow.projectcanvas.Header = "Canvas (" + mainWindow.CanvasPage.Width + "," + mainWindow.CanvasPage.Height + ")";
                // Colour mode stores the rectangle's brush and clears the image, which is what
                // makes the constructor open in colour mode next time.
                if (this.comboBoxBackgroundType.SelectedIndex == 0)
                {
                    mainWindow.backgroundBrush = backgroundColorRectangle.Fill;
                    mainWindow.backgroundImageSrc = null;
                }
                else if (this.comboBoxBackgroundType.SelectedIndex == 1 && isrc != null)
                {
                    mainWindow.backgroundImageSrc = isrc;
                }

                // Created only after the size and background are written to the window it is
                // given.
                DisplayGridAction dga = new DisplayGridAction(mainWindow);
                dga.Execute();

                Close();
            }
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void buttonImage_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialogAction openImageAction = new OpenFileDialogAction();
            openImageAction.Execute();
            // Stored even when null, which drops an earlier pick so that OK then leaves the
            // window's image as it was.
            this.isrc = openImageAction.getImageSource();
            // A cancelled dialog gives no source, and so an empty box.
            this.textBoxImage.Text = openImageAction.getImageSource()?.ToString();
        }

        private void buttonBackgroundColor_Click(object sender, RoutedEventArgs e)
        {
            ColorDialog dialog = new ColorDialog();
            dialog.Owner = this;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // Only an explicit true applies the colour; a false or null result keeps the previous
            // fill.
            bool? result = dialog.ShowDialog();
            if (result.HasValue && result.Value)
            {
                this.backgroundColorRectangle.Fill = new SolidColorBrush(dialog.Color);
            }

        }
    }

}
