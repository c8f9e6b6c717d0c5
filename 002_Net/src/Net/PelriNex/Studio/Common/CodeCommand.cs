/*
 * Names the editor's tools as string constants whose values equal their names; an instance holds
 * no state.
 */
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;

namespace Net.PelriNex.Studio.Common
{
    public class CodeCommand
    {
        public const string Pointer = "Pointer"; //to edit an item
        public const string Pen = "Pen";
        public const string Line = "Line";
        public const string Text = "Text";
        public const string Nothing = "Nothing";
        public const string Rectangle = "Rectangle";
        public const string Ellipse = "Ellipse";
        public const string Image = "Image";

        public CodeCommand()
        {
        }
    }
}
