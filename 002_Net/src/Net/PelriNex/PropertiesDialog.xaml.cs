/*
 * Lets the user view and edit the position, size and stroke of the main window's selected canvas
 * element. The constructor reads mainWindow.selectedObject once to fill the boxes and to enable
 * controls by the element's runtime type. apply_Click writes the edited values back to whatever
 * selectedObject holds when it runs. ok_Click applies and then closes, while cancel_Click only
 * closes. buttonStrokeColor_Click changes only the preview rectangle's Fill, and apply_Click later
 * copies that brush to the shape's Stroke.
 */
using System.Windows;
using System.Windows.Controls;
using Net.PelriNex.Studio.ValueObjects;
using System.Windows.Media;
using System.Windows.Elements;

namespace Net.PelriNex
{
    /// <summary>
    /// Interaction logic for PropertiesDialog.xaml
    /// </summary>
    public partial class PropertiesDialog : Window
    {
        /// <summary>
        /// Source of the selection. Every handler reads mainWindow.selectedObject at the time it
        /// runs rather than keeping its own reference.
        /// </summary>
        protected MainWindow mainWindow;

        public PropertiesDialog(MainWindow window)
        {
            InitializeComponent();
            this.mainWindow = window;

            if (mainWindow.selectedObject == null)
            {
                this.textBoxLeft.Text = "";
                this.textBoxTop.Text = "";
                this.textBoxWidth.Text = "";
                this.textBoxHeight.Text = "";

                this.textBoxLeft.IsEnabled = false;
                this.textBoxTop.IsEnabled = false;
                this.textBoxWidth.IsEnabled = false;
                this.textBoxHeight.IsEnabled = false;
                this.textBoxRotation.IsEnabled = false;

                this.comboBoxStrokeThickness.IsEnabled = false;
                this.strokeColorRectangle.IsEnabled = false;
            }
            else
            {
                this.textBoxLeft.IsEnabled = true;
                this.textBoxTop.IsEnabled = true;
                this.textBoxWidth.IsEnabled = true;
                this.textBoxHeight.IsEnabled = true;
                this.textBoxRotation.IsEnabled = false;
                // Rotation is shown as 0 and stays read-only. No handler in this dialog reads or
                // writes a rotation.
                this.textBoxRotation.Text = "0";

                // The stroke controls start disabled and are turned on only in the
                // Rectangle/Ellipse branch below.
                this.comboBoxStrokeThickness.IsEnabled = false;
                this.strokeColorRectangle.IsEnabled = false;

                // If the element has no Left or Top set, Canvas returns NaN. NaN fails every range
                // comparison in apply_Click, so pressing Apply without editing these boxes reports
                // them as invalid.
                this.textBoxLeft.Text = Canvas.GetLeft(mainWindow.selectedObject).ToString();
                this.textBoxTop.Text = Canvas.GetTop(mainWindow.selectedObject).ToString();
                // Types are matched by exact full name, so a subclass of Rectangle or of the
                // value-object types takes none of these branches and gets only Left and Top
                // filled in.
                if (mainWindow.selectedObject.GetType().ToString().Equals("Net.PelriNex.Studio.ValueObjects.TextBoxObject"))
                {
                    this.textBoxWidth.Text = ((TextBoxObject)mainWindow.selectedObject).Width.ToString();
                    this.textBoxHeight.Text = ((TextBoxObject)mainWindow.selectedObject).Height.ToString();

                    // Text boxes and images have no stroke to edit, so the whole stroke group is
                    // switched off.
                    this.groupBoxStroke.IsEnabled = false;
                }
                else if (mainWindow.selectedObject.GetType().ToString().Equals("System.Windows.Shapes.Rectangle") || mainWindow.selectedObject.GetType().ToString().Equals("System.Windows.Shapes.Ellipse"))
                {
                    this.textBoxWidth.Text = ((System.Windows.Shapes.Shape)mainWindow.selectedObject).Width.ToString();
                    this.textBoxHeight.Text = ((System.Windows.Shapes.Shape)mainWindow.selectedObject).Height.ToString();

                    this.comboBoxStrokeThickness.IsEnabled = true;
                    this.strokeColorRectangle.IsEnabled = true;
                    // The item index is the thickness minus one. For example, a thickness of 3
                    // selects index 2, and Apply turns index 2 back into 3. Indexes 0 to 20 cover
                    // thicknesses 1 to 21, and a fractional thickness is truncated, so 2.5 selects
                    // index 1 and Apply writes 2.
                    this.comboBoxStrokeThickness.SelectedIndex = (int)(((System.Windows.Shapes.Shape)mainWindow.selectedObject).StrokeThickness - 1);
                    // The preview rectangle holds the stroke brush while the dialog is open. Apply
                    // copies its Fill back to the shape's Stroke.
                    this.strokeColorRectangle.Fill = ((System.Windows.Shapes.Shape)mainWindow.selectedObject).Stroke;

                    this.groupBoxStroke.IsEnabled = true;
                }
                else if (mainWindow.selectedObject.GetType().ToString().Equals("Net.PelriNex.Studio.ValueObjects.ImageObject"))
                {
                    this.textBoxWidth.Text = ((ImageObject)mainWindow.selectedObject).Width.ToString();
                    this.textBoxHeight.Text = ((ImageObject)mainWindow.selectedObject).Height.ToString();

                    this.groupBoxStroke.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Each field is validated and applied on its own. A bad value shows a message for that
        /// field only, and the other fields are still applied. Accepted values lie strictly between
        /// -5000 and 5000, and from 0 for the width and height, and are parsed with the current
        /// culture.
        /// </summary>
        private void apply_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected, Apply changes nothing and shows no message.
            if (mainWindow.selectedObject != null)
            {
                double left;
                // Each bound is exclusive. For example, "4999.5" is accepted and "5000" is
                // rejected. A rejected Left does not stop Top, Width and Height from being
                // applied.
                if (double.TryParse(this.textBoxLeft.Text, out left) && left > -5000 && left < 5000)
                {
                    Canvas.SetLeft(mainWindow.selectedObject, left);
                }
                else
                {
                    MessageBox.Show("Please enter a valid value for the Left property.");
                }

                double top;
                if (double.TryParse(this.textBoxTop.Text, out top) && top > -5000 && top < 5000)
                {
                    Canvas.SetTop(mainWindow.selectedObject, top);
                }
                else
                {
                    MessageBox.Show("Please enter a valid value for the Top property.");
                }

                double width;
                // A valid width is dropped without any message when the element's type matches
                // none of the three branches.
                if (double.TryParse(this.textBoxWidth.Text, out width) && width >= 0 && width < 5000)
                {
                    if (mainWindow.selectedObject.GetType().ToString().Equals("Net.PelriNex.Studio.ValueObjects.TextBoxObject"))
                    {
                        ((TextBoxObject)mainWindow.selectedObject).Width = width;
                    }
                    else if (mainWindow.selectedObject.GetType().ToString().Equals("System.Windows.Shapes.Rectangle") ||
                       mainWindow.selectedObject.GetType().ToString().Equals("System.Windows.Shapes.Ellipse"))
                    {
                        ((System.Windows.Shapes.Shape)mainWindow.selectedObject).Width = width;
                    }
                    else if (mainWindow.selectedObject.GetType().ToString().Equals("Net.PelriNex.Studio.ValueObjects.ImageObject"))
                    {
                        ((ImageObject)mainWindow.selectedObject).Width = width;
                    }
                }
                else
                {
                    MessageBox.Show("Please enter a valid value for the Width property.");
                }

                double height;
                if (double.TryParse(this.textBoxHeight.Text, out height) && height >= 0 && height < 5000)
                {
                    if (mainWindow.selectedObject.GetType().ToString().Equals("Net.PelriNex.Studio.ValueObjects.TextBoxObject"))
                    {
                        ((TextBoxObject)mainWindow.selectedObject).Height = height;
                    }
                    else if (mainWindow.selectedObject.GetType().ToString().Equals("System.Windows.Shapes.Rectangle") ||
                        mainWindow.selectedObject.GetType().ToString().Equals("System.Windows.Shapes.Ellipse"))
                    {
                        ((System.Windows.Shapes.Shape)mainWindow.selectedObject).Height = height;
                    }
                    else if (mainWindow.selectedObject.GetType().ToString().Equals("Net.PelriNex.Studio.ValueObjects.ImageObject"))
                    {
                        ((ImageObject)mainWindow.selectedObject).Height = height;
                    }
                }
                else
                {
                    MessageBox.Show("Please enter a valid value for the Height property.");
                }

                // Only shapes get a selected index in the constructor. For other types the
                // disabled box stays at -1, so these casts to Shape are skipped.
                if (this.comboBoxStrokeThickness.SelectedIndex >= 0 && this.comboBoxStrokeThickness.SelectedIndex <= 20)
                {
                    ((System.Windows.Shapes.Shape)mainWindow.selectedObject).Stroke = this.strokeColorRectangle.Fill;
                    ((System.Windows.Shapes.Shape)mainWindow.selectedObject).StrokeThickness = (this.comboBoxStrokeThickness.SelectedIndex + 1);
                }
                else
                {
                    // A missing selection only counts as an error for shapes. For text boxes and
                    // images, a -1 index is the normal state and passes without a message.
                    if (mainWindow.selectedObject.GetType().ToString().Equals("System.Windows.Shapes.Rectangle") ||
                        mainWindow.selectedObject.GetType().ToString().Equals("System.Windows.Shapes.Ellipse"))
                    {
                        MessageBox.Show("Please enter a valid value for the Stroke Thickness property.");
                    }
                }
            }
        }

        private void ok_Click(object sender, RoutedEventArgs e)
        {
            // The dialog closes even if Apply showed messages. Fields that failed validation keep
            // their old values on the element.
            apply_Click(sender, e);
            this.Close();
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            // Values already written by an earlier Apply stay on the element. Cancel only discards
            // edits that were never applied.
            this.Close();
        }

        private void buttonStrokeColor_Click(object sender, RoutedEventArgs e)
        {
            // The picker is seeded from the selected shape's current stroke. Black is used when
            // there is no stroke, the element is not a shape, or nothing is selected.
            ColorDialog dlg = new ColorDialog();
            if (mainWindow.selectedObject != null)
            {
                if (mainWindow.selectedObject.GetType().ToString() == "System.Windows.Shapes.Rectangle" || mainWindow.selectedObject.GetType().ToString() == "System.Windows.Shapes.Ellipse")
                {
                    if (((System.Windows.Shapes.Shape)mainWindow.selectedObject).Stroke != null)
                    {
                        //Generate our starting color
                        string CustomHex = string.Format("#{0}", ((System.Windows.Shapes.Shape)mainWindow.selectedObject).Stroke.ToString().Substring(3));

                        // A solid brush's text has the form #AARRGGBB. Dropping the first three
                        // characters keeps RRGGBB, so the seed is always opaque. For example,
                        // #80FF0000 seeds #FF0000.
                        dlg.CurrentColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(CustomHex);
                    }
                    else
                    {
                        dlg.CurrentColor = System.Windows.Media.Colors.Black;
                    }
                }
                else
                {
                    dlg.CurrentColor = System.Windows.Media.Colors.Black;
                }
            }
            else
            {
                dlg.CurrentColor = System.Windows.Media.Colors.Black;
            }
            // The picker is owned by this dialog and centred over it, not over the main window.
            dlg.Owner = this;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            bool? dialogResult = dlg.ShowDialog();
            // Only a confirmed choice changes the preview, and only while a shape is selected. The
            // shape itself stays unchanged until Apply or OK.
            if ((dialogResult.HasValue && dialogResult.Value) && mainWindow.selectedObject != null)
            {
                if (mainWindow.selectedObject.GetType().ToString() == "System.Windows.Shapes.Rectangle" || mainWindow.selectedObject.GetType().ToString() == "System.Windows.Shapes.Ellipse")
                {
                    this.strokeColorRectangle.Fill = new SolidColorBrush(dlg.Color);
                }
            }
        }
    }
}
