/*
 * Copies the snap-to-grid check box state into the window's m_snapToGrid flag and into every
 * BoundingBox in adornerList, as 1 when checked and 0 otherwise. IsChecked.Value throws if the
 * check box holds the indeterminate null state.
 */
using Net.PelriNex.Studio.ActionObjects;
using Net.PelriNex.Studio.Container.View;

namespace Net.PelriNex.Studio.Container.Controller
{
    class SnapToGridAction : Net.PelriNex.Studio.ActionObjects.CodeAction
    {
        public SnapToGridAction(MainWindow window)
        {
            mainWindow = window;
        }

        protected override void doExecute()
        {
            if (mainWindow.snapToGrid.IsChecked.Value)
            {
                mainWindow.m_snapToGrid = 1;
                foreach (BoundingBox b in mainWindow.adornerList)
                {
                    b.SnapToGrid = 1;
                }
            }
            else
            {
                mainWindow.m_snapToGrid = 0;
                foreach (BoundingBox b in mainWindow.adornerList)
                {
                    b.SnapToGrid = 0;
                }
            }
        }

    }
}
