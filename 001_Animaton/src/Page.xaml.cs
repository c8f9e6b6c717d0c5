/*
 * Builds the root page: after loading its XAML it creates a timeline controller, adds it to
 * LayoutRoot, sets this page as its parent, then starts it with "XAP".
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Animaton
{
    public partial class Page : UserControl
    {
        private TimeLineController _timeLineController;
        public Page()
        {
            InitializeComponent();

            _timeLineController = new TimeLineController();
            LayoutRoot.Children.Add(_timeLineController);
            _timeLineController.parentPage = this;
            _timeLineController.Start("XAP");
        }



    }
}
