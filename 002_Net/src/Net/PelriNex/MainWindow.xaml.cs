/*
 * Runs the main editor window of a WPF animation tool. Shapes, text boxes and images are drawn on
 * CanvasPage using a tool name kept in Singleton.GetInstance().Command, selected through
 * BoundingBox adorners, and listed in the projectcanvas tree. The Uid that addTreeItem gives a
 * text box, image, rectangle or ellipse links the element to its tree node and to an
 * AnimatableObject in AnimationTree, whose effect list is edited in a preview dialog built in
 * code. PlayCommand refreshes AnimationTree from the canvas and hands it to a TimeLineController
 * in a player window. The isDirty flag decides save prompts and isMovieDirty decides when the
 * player is rebuilt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.IsolatedStorage;
using System.IO.Packaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Elements;
using Microsoft.Win32;
using Microsoft.Windows.Controls.Ribbon;
using Net.PelriNex.Studio.Common;
using Net.PelriNex.Studio.Container.Controller;
using Net.PelriNex.Studio.Container.View;
using Net.PelriNex.Studio.ValueObjects;
using Animaton;

namespace Net.PelriNex {
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : RibbonWindow {

        //////
        //  
        //  Animation Section 
        //  This section includes the code for preview and creation of an animation effect and addition
        //  to a corresponding animation tree for an assigned graphic element. This code
        //  also includes the creation of a Player Window which uses the Time Line Controller in order to
        //  simulate the gross running time of an animation  with embedded animation effects for all graphic
        //  elements.
        //
        //  
        //////
        public TimeLineController _timeLineController;
        /// <summary>
        /// Step size for ForwardCommand and BackCommand. With a current time of 10, a forward step
        /// gives 11. Results are clamped to the range from 0 to the controller's _endTime.
        /// </summary>
        public double _timeAdvance = 1;
        public Window playWindow;
        /// <summary>
        /// Only used here as the default text of the Duration box, so a new effect starts with a
        /// duration of 40.
        /// </summary>
        public int framerate = 40;
        public string _tempDir = @"C:\PelriNexAnimator";
        /// <summary>
        /// isPlayerBuilt becomes true once PlayCommand has created playWindow, and only NewCommand
        /// clears it. isPlaying is true while the player's controller is meant to run. Play sets
        /// it; Pause, Stop and closing the player clear it. PlayCommand reads it to decide whether
        /// to call Play again.
        /// </summary>
        public bool isPlaying;
        public bool isPlayerBuilt;
        /// <summary>
        /// Shared context menu for every effect node in the tree, offering Delete Effect and Edit
        /// Effect.
        /// </summary>
        public ContextMenu effectsMenu;

        /// <summary>
        /// The effect node pressed or selected last, and its parent object node. The effect node's
        /// Name equals the effect's _refString and the parent's Name equals the element's Uid. Edit
        /// and delete use these two names to find the Effects instance in AnimationTree.
        /// </summary>
        public TreeViewItem selectedEffectTreeItem;
        public TreeViewItem selectedEffectTreeParentItem;

        /// <summary>
        /// The preview dialog and its controls are created once by DisplayPreviewWindow and kept in
        /// these fields. Later calls reuse them, and MakePreview replaces _previewController with a
        /// new controller each time it runs.
        /// </summary>
        public Window previewWindow;
        public TimeLineController _previewController;
        public TextBox _param1Entry;
        public TextBox _param2Entry;
        public TextBox _starttimeEntry;
        public TextBox _durationEntry;
        public Label _param1;
        public Label _param2;
        public Label _starttime;
        public Label _duration;
        public Label _transformAt;
        public Grid _mainPreviewGrid;
        public ComboBox _effectsName;
        public ComboBox _transformAtEntry;
        public ComboBox _effectsType;
        public Button _colorButton;
        public string currentEffectString = "";
        /// <summary>
        /// 0 when the dialog opens or is cancelled, 1 after OK has stored an effect, and 2 when
        /// GatherValueCreateEffect rejects a value.
        /// </summary>
        public int _previewReturnValue = 0;
        /// <summary>
        /// _newcolor is the colour that colour effects store and preview; _originalcolor is the
        /// colour the picker opens with. Editing a colour effect loads the stored colour into both,
        /// and only a confirmed pick in Color_Click changes _newcolor.
        /// </summary>
        public Color _newcolor = Colors.Red;
        public Color _originalcolor = Colors.Red;
        /// <summary>
        /// The effect being edited. CheckInterval skips it by reference so an edited effect is not
        /// tested against itself. OK_Click finds it by reference in AnimationTree and replaces it.
        /// </summary>
        public Effects _currentEffect;
        /// <summary>
        /// Either "AddEffect" or "EditEffect". It is set on every DisplayPreviewWindow call and
        /// read by OK_Click to choose between appending and replacing.
        /// </summary>
        public string _effectMode = "AddEffect";

        /// <summary>
        /// One AnimatableObject per animatable canvas element, matched to it by a _refString equal
        /// to the element's Uid. Entries are created only when addTreeItem gives an element a new
        /// Uid, and deleteTreeItem removes them. This same list object becomes the player's
        /// _initialChildren.
        /// </summary>
        public List<AnimatableObject> AnimationTree;
        public AdornerLayer adornerLayer;
        /// <summary>
        /// Dashed rubber-band rectangle shown while a drawing tool drags. It is created on the
        /// first captured mouse move, so a click without movement leaves it null and the mouse-up
        /// handler then draws nothing.
        /// </summary>
        public Shape boundingBox;

        /// <summary>
        /// mouseLeftDownPoint is the canvas position where a drawing drag began. copyPoint is the
        /// canvas position of the element last copied, which PasteCommand uses to place the pasted
        /// element.
        /// </summary>
        private Point mouseLeftDownPoint, copyPoint;
        /// <summary>
        /// The new* fields hold the element drawn most recently. The copy* fields hold a detached
        /// element built by CopyCommand, which PasteCommand adds to the canvas as it is.
        /// </summary>
        private TextBoxObject newTextBox, copyTextBox;
        private ImageObject newImage, copyImage;
        private Rectangle newRectangle, copyRectangle;
        /// <summary>
        /// Full type name of the pending copy, or "" when nothing is waiting. PasteCommand clears
        /// it after adding the element, because that one instance can only sit on the canvas once.
        /// </summary>
        private string copyType;
        private Ellipse newEllipse, copyEllipse;
        private Line newLine;
        private ContextMenu mainMenu;

        /// <summary>
        /// m_displayGrid and m_snapToGrid are flags holding 0 or 1, and m_snapSize is the grid
        /// step. The snap values are passed into each BoundingBox when it is created, so a change
        /// only affects boxes made afterwards.
        /// </summary>
        public int m_displayGrid, m_snapToGrid, m_snapSize;
        private ZoomInAction zoomInAction;
        private ZoomOutAction zoomOutAction;
        private ZoomStandardAction zoomStandardAction;
        public double zoomValue;
        /// <summary>
        /// The single element that tool, property and effect commands act on; null when nothing is
        /// selected. While a box is shown, selectedObjects holds this element and adornerList holds
        /// its BoundingBox.
        /// </summary>
        public UIElement selectedObject;
        /// <summary>
        /// Counter shared by element Uids and effect ids, and incremented each time this class uses
        /// it, so names come from one sequence. With 7, a new rectangle becomes Rectangle_7 and an
        /// effect added next becomes Effect_8.
        /// </summary>
        public int uniqueID = 0;
        /// <summary>
        /// SetPlayerBackground uses backgroundImageSrc, stretched, when it is set, and
        /// backgroundBrush otherwise. NewCommand clears both.
        /// </summary>
        public ImageSource backgroundImageSrc;
        public Brush backgroundBrush;

        /// <summary>
        /// The two lists are kept in step: each BoundingBox added to adornerList has its element
        /// added to selectedObjects, and ClearAdorners empties both together.
        /// </summary>
        public List<BoundingBox> adornerList;
        public List<DependencyObject> selectedObjects;
        /// <summary>
        /// Set to 1 while code fills the font combo boxes, so their SelectionChanged handlers skip
        /// writing back to the selected text box.
        /// </summary>
        public int updatingUI;
        private DeSelectAllRibbonAction deSelectAll;
        /// <summary>
        /// When isDirty is 1, Open, New and Exit ask whether to save. When isMovieDirty is 1, the
        /// next Play builds a new controller from the canvas, and PlayCommand then sets it back to
        /// 0.
        /// </summary>
        public int isDirty;
        public int isMovieDirty;

        /// <summary>
        /// Overwritten with the primary screen width when the preview dialog is first built, and
        /// used to centre that dialog.
        /// </summary>
        public double ScreenWidth = 800;

        public MainWindow() {
            // The skin dictionary is merged before InitializeComponent, so it is already in
            // Resources while the XAML content is created.
            Resources.MergedDictionaries.Add(PopularApplicationSkins.Office2007Blue);
            InitializeComponent();

            // set up the grid size combo box
            GridSize = 5;
            GridSizeCombo.SelectionChanged += new SelectionChangedEventHandler(GridSizeCombo_SelectionChanged);

            new LoadSystemFontsAction(this).Execute();
            new LoadSystemFontsSizeAction(this).Execute();

            // Context menu for selected elements, attached to every BoundingBox and also to new
            // rectangles. Its items react on PreviewMouseLeftButtonDown, so the z-order handlers
            // run as soon as the button is pressed.
            this.mainMenu = new ContextMenu();
            this.mainMenu.Height = 60;
            this.mainMenu.Width = 220;

            MenuItem item1 = new MenuItem();
            item1.Width = 180;
            item1.Header = "Bring to Front";
            item1.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(BringToFront_MouseDown);
            this.mainMenu.Items.Add(item1);

            MenuItem item2 = new MenuItem();
            item2.Width = 180;
            item2.Header = "Send to Back";
            item2.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(SendToBack_MouseDown);
            this.mainMenu.Items.Add(item2);

            // Start with the grid hidden, snapping on, a snap step of 12 and a zoom of 1. A
            // copyType of "" means there is nothing to paste.
            m_displayGrid = 0;
            m_snapToGrid = 1;
            m_snapSize = 12;
            zoomValue = 1;
            copyType = "";

            adornerList = new List<BoundingBox>();
            selectedObjects = new List<DependencyObject>();

            adornerList.Clear();
            selectedObjects.Clear();
            // One DeSelectAllRibbonAction instance is kept and reused by Escape, by clicks on the
            // background, and by the drawing and delete commands.
            deSelectAll = new DeSelectAllRibbonAction(this);

            // Start in pointer mode. Throughout the class the shared command and the ribbon's
            // Pointer toggle are set together.
            SetCommand("Pointer");
            Pointer.IsChecked = true;

            // MainWindowClose closes the player and preview windows, whose own Closing handlers
            // would otherwise cancel.
            this.Closing += new System.ComponentModel.CancelEventHandler(MainWindowClose);

           AnimationTree = new List<AnimatableObject>();

            // Create Effects Menu
            effectsMenu = new ContextMenu();
            effectsMenu.Height = 60;
            effectsMenu.Width = 220;

            MenuItem item3 = new MenuItem();
            item3.Width = 150;
            item3.Header = "Delete Effect";
            item3.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(DeleteEffect_MouseDown);
            this.effectsMenu.Items.Add(item3);

            MenuItem item4 = new MenuItem();
            item4.Width = 150;
            item4.Header = "Edit Effect";
            item4.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(EditEffect_MouseDown);
            this.effectsMenu.Items.Add(item4);
       }
        /// <summary>
        /// Adorners are cleared first because each BoundingBox took its snap step when it was
        /// created. The snap step is the combo index plus 5, so index 0 gives 5 and index 3 gives
        /// 8. DisplayGridAction then runs with the new GridSize.
        /// </summary>
        private void GridSizeCombo_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            ClearAdorners();
            GridSize = GridSizeCombo.SelectedIndex;
            m_snapSize = GridSize + 5;
            new DisplayGridAction(this).Execute();
        }

        //When we use the back command to the selected element
        private void SendToBack_MouseDown(object sender, MouseButtonEventArgs e) {
            isDirty = 1;
            isMovieDirty = 1;

            int zIndexMin = 0;
            int zIndexMax = 0;
            bool _isFirstChild = true;
            List<int> zIndexOrder = new List<int>();

            // Sends the selection behind everything else. The z-indices of all canvas children are
            // collected and sorted. Then, for each distinct value in ascending order, every child
            // that currently has that value gets the next position, starting at 1. Position 0 is
            // left free and given to selectedObject. Example: z-indices 4, 7, 7, 9 become 1, 2, 2,
            // 3, and if one of the 7s is selected it ends at 0.
            IEnumerator enum1 = this.CanvasPage.Children.GetEnumerator();
                UIElement uiElement;

                while (enum1.MoveNext()) {
                    uiElement = (UIElement)enum1.Current;

                    if (_isFirstChild) {
                        zIndexMin = Panel.GetZIndex(uiElement);
                        zIndexMax = Panel.GetZIndex(uiElement);
                        _isFirstChild = false;
                    } else {
                        if (zIndexMin > Panel.GetZIndex(uiElement)) {
                            zIndexMin = Panel.GetZIndex(uiElement);
                        }
                        if (zIndexMax < Panel.GetZIndex(uiElement)) {
                            zIndexMax = Panel.GetZIndex(uiElement);
                        }
                    }
                }

                // Reset lets the same enumerator walk the children again; it is reused this way
                // for each pass below.
                enum1.Reset();
                while ( enum1.MoveNext() ) {
                    uiElement = (UIElement)enum1.Current;
                    zIndexOrder.Add(Panel.GetZIndex(uiElement));
                    Debug.WriteLine("Before - " + Panel.GetZIndex(uiElement));
                }
            zIndexOrder.Sort();

            IEnumerator enum2 = zIndexOrder.GetEnumerator();

            // pos starts at 1 so that 0 stays free for the selected element. prevValue begins at
            // -30000, so the first z-index is renumbered unless it is exactly that value, and
            // equal values later in the sorted list are skipped.
            int pos = 1;
            int prevValue = -30000;

            while (enum2.MoveNext()) {
                int value = (int)enum2.Current;
                Debug.WriteLine("Current - " + value);
                if (prevValue != value) {
                    enum1.Reset();
                    while (enum1.MoveNext()) {
                        UIElement tempElement = (UIElement)enum1.Current;
                        if (Panel.GetZIndex(tempElement) == value) {
                            Panel.SetZIndex(tempElement, pos);
                        }
                    }
                    prevValue = value;
                    pos++;
                }
            }
            // This is set after the renumbering, which gave every child a position of at least 1,
            // so the selection alone holds 0.
            Panel.SetZIndex(selectedObject, 0);

            enum1.Reset();
            while (enum1.MoveNext()) {
                UIElement tempElement = (UIElement)enum1.Current;
                Debug.WriteLine("Now - " + Panel.GetZIndex(tempElement));
            }

        }

        /// <summary>
        /// Brings the selection in front. It first gets one more than the current highest z-index,
        /// then all z-indices are renumbered from 0 in ascending order of distinct values. Example:
        /// with 0, 3, 3 and one 3 selected, the selection gets 4; then 0 stays 0, the other 3
        /// becomes 1 and the selection becomes 2.
        /// </summary>
        private void BringToFront_MouseDown(object sender, MouseButtonEventArgs e) {
            isDirty = 1;
            isMovieDirty = 1;

            int zIndexMin = 0;
            int zIndexMax = 0;
            bool _isFirstChild = true;
            List<int> zIndexOrder = new List<int>();

            IEnumerator enum1 = this.CanvasPage.Children.GetEnumerator();
            UIElement uiElement;

            while (enum1.MoveNext()) {
                uiElement = (UIElement)enum1.Current;

                if (_isFirstChild) {
                    zIndexMin = Panel.GetZIndex(uiElement);
                    zIndexMax = Panel.GetZIndex(uiElement);
                    _isFirstChild = false;
                } else {
                    if (zIndexMin > Panel.GetZIndex(uiElement)) {
                        zIndexMin = Panel.GetZIndex(uiElement);
                    }
                    if (zIndexMax < Panel.GetZIndex(uiElement)) {
                        zIndexMax = Panel.GetZIndex(uiElement);
                    }
                }
                
            }

            // Raised before the renumbering, so the selection sorts last and receives the last
            // position.
            Panel.SetZIndex(selectedObject, (zIndexMax + 1));

            enum1.Reset();
            while (enum1.MoveNext()) {
                uiElement = (UIElement)enum1.Current;
                zIndexOrder.Add(Panel.GetZIndex(uiElement));
                Debug.WriteLine("Before - " + Panel.GetZIndex(uiElement));
            }

            zIndexOrder.Sort();

            IEnumerator enum2 = zIndexOrder.GetEnumerator();

            // Unlike SendToBack, positions start at 0 here because no slot needs to be kept free.
            int pos = 0;
            int prevValue = -30000;

            while (enum2.MoveNext()) {
                int value = (int)enum2.Current;
                if (prevValue != value) {
                    enum1.Reset();
                    while (enum1.MoveNext()) {
                        UIElement tempElement = (UIElement)enum1.Current;
                        if (Panel.GetZIndex(tempElement) == value) {
                            Panel.SetZIndex(tempElement, pos);
                        }
                    }
                    prevValue = value;
                    pos++;
                }
            }
            enum1.Reset();
            while (enum1.MoveNext()) {
                UIElement tempElement = (UIElement)enum1.Current;
                Debug.WriteLine("Now - " + Panel.GetZIndex(tempElement));
            }

         
        }


        /// <summary>
        /// Escape cancels any drawing tool and the selection, returning to pointer mode with the
        /// arrow cursor. base.OnKeyDown runs first, so other key handling still takes place.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e) {
            base.OnKeyDown(e);
            if (e.Key == Key.Escape) {
                deSelectAll.Execute();
                SetCommand("Pointer");
                Pointer.IsChecked = true;
                CanvasPage.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// The adorner layer above CanvasPage is looked up here, after load, when the visual tree
        /// around the canvas exists. The three mouse handlers are attached to the scroll viewer's
        /// tunnelling Preview events, so they see every press, move and release inside it before
        /// the elements under the pointer do.
        /// </summary>
        void WindowLoaded(object senderobj, RoutedEventArgs e) {

            this.adornerLayer = AdornerLayer.GetAdornerLayer(this.CanvasPage);
            this.mainScrollViewer.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(OnPreviewMouseLeftButtonDown);
            this.mainScrollViewer.PreviewMouseMove += new MouseEventHandler(OnPreviewMouseMove);
            this.mainScrollViewer.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(OnPreviewMouseLeftButtonUp);

        }

        /// <summary>
        /// Removes every selection box from the adorner layer and empties both selection lists.
        /// selectedObject is left as it is, so callers that deselect set it themselves.
        /// </summary>
        private void ClearAdorners() {
            foreach (BoundingBox bb in adornerList) {
                this.adornerLayer.Remove(bb);
            }
            adornerList.Clear();
            selectedObjects.Clear();
        }

        /// <summary>
        /// A double-click on the page background, its border or the scroll viewer opens the modal
        /// PropertiesDialog for the current selection. A double-click with nothing selected does
        /// nothing here.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseButtonEventArgs e) {
            if (e.Source == CanvasPage || e.Source == fixedPage || e.Source == BorderGridlines || e.Source == mainScrollViewer) {
                if (selectedObject != null) {
                    PropertiesDialog pd = new PropertiesDialog(this);
                    pd.Owner = this;
                    pd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    pd.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Handles presses according to the current tool. In pointer mode, a press on the page
        /// background deselects, a press on an element selects it with a new BoundingBox, and a
        /// press on the element already selected returns at once. With a drawing tool, the press
        /// starts a drag: the start point is stored and the canvas captures the mouse, so later
        /// moves and the release keep arriving at it.
        /// </summary>
        private void OnPreviewMouseLeftButtonDown(object senderobj, MouseButtonEventArgs e) {
            if (GetCommand().Equals("Pointer")) {
                int clickOutsideElement = 0;

                if (e.Source == CanvasPage || e.Source == fixedPage || e.Source == BorderGridlines || e.Source == mainScrollViewer) {
                    Debug.WriteLine(e.Source);
                    // see if the LMB was clicked outside the selected object
                    if (e.Source == mainScrollViewer) {
                        // A press reported from the scroll viewer may still lie within the
                        // selected element's box. It deselects only when it is more than 4 units
                        // outside the element's width and height. Example: for an element 100 by
                        // 50, a press at (-3, 20) relative to it keeps the selection, and one at
                        // (105, 20) clears it.
                        double width = 0;
                        double height = 0;
                        if (selectedObject != null) {
                            // Types are compared by their full name string, so a subclass of these
                            // types matches none of them. A Line matches none either and keeps a
                            // width and height of 0, so only presses within 4 units of its origin
                            // keep it selected.
                            if (selectedObject.GetType().ToString() == "Net.PelriNex.Studio.ValueObjects.TextBoxObject") {
                                width = ((TextBoxObject)selectedObject).Width;
                                height = ((TextBoxObject)selectedObject).Height;
                            } else if (selectedObject.GetType().ToString() == "Net.PelriNex.Studio.ValueObjects.ImageObject") {
                                width = ((ImageObject)selectedObject).Width;
                                height = ((ImageObject)selectedObject).Height;

                            } else if (selectedObject.GetType().ToString() == "System.Windows.Shapes.Rectangle") {
                                width = ((Rectangle)selectedObject).Width;
                                height = ((Rectangle)selectedObject).Height;
                            } else if (selectedObject.GetType().ToString() == "System.Windows.Shapes.Ellipse") {
                                width = ((Ellipse)selectedObject).Width;
                                height = ((Ellipse)selectedObject).Height;
                            }

                            if (e.GetPosition(selectedObject).X < -4 ||
                             e.GetPosition(selectedObject).Y < -4 ||
                             e.GetPosition(selectedObject).X > width + 4 ||
                             e.GetPosition(selectedObject).Y > height + 4) {
                                clickOutsideElement = 1;
                            }
                        }
                    }

                    // Deselects: the boxes, selectedObject, the ribbon state through deSelectAll,
                    // and the tool all return to their idle state.
                    if (e.Source == CanvasPage || e.Source == fixedPage || (e.Source == mainScrollViewer && clickOutsideElement == 1)) {
                        ClearAdorners();
                        CanvasPage.Cursor = Cursors.Arrow;
                        selectedObject = null;
                        deSelectAll.Execute();
                        SetCommand("Pointer");
                        Pointer.IsChecked = true;
                        Debug.WriteLine("LMB");
                        return;
                    }
                } else {
                    Debug.WriteLine("my-" + e.Source);

                    // The press came from some element. The logical tree is walked upward from the
                    // source until a Visual, the canvas, or the top is reached. A canvas element
                    // is itself a Visual, so a press on it stops at once, while a press on a
                    // non-visual content element climbs to its host.
                    if (e.Source != null) {
                        DependencyObject tempSource = (DependencyObject)e.Source;

                        DependencyObject prevSource = (DependencyObject)e.Source;

                        // hit the CANVAS
                        while (tempSource != CanvasPage && !(tempSource is Visual) && tempSource != null)
                            tempSource = LogicalTreeHelper.GetParent(tempSource);
                        if (tempSource != null) {
                            // If the current source is the SELECTED OBJECT just ignore it
                            if ( selectedObjects.Contains(tempSource) ) {
                                // A press on the element already selected leaves the selection and
                                // its box untouched.
                                return; 
                            }

                            // The old box is removed before the new one is added, so at most one
                            // element is selected after this branch.
                            ClearAdorners();
                            BoundingBox bb = new BoundingBox((UIElement)tempSource, tempSource.GetType().ToString(), m_snapToGrid, m_snapSize);
                            bb.ContextMenu = this.mainMenu;
                            adornerList.Add(bb);
                            this.adornerLayer.Add(bb);

                            selectedObjects.Add(tempSource);
                            selectedObject = (UIElement)tempSource;

                            // SetupObject runs after selectedObject is set, and findTreeItem then
                            // selects the matching node in the project tree.
                            new SetupObject(this).Execute();
                            findTreeItem(selectedObject);
                            bb.PreviewMouseRightButtonDown += new MouseButtonEventHandler(adornerItem_PreviewMouseRightButtonDown);
                            return;
                        } else {
                            // No visual ancestor was found, so only the boxes are removed;
                            // selectedObject keeps its value.
                            ClearAdorners();
                            return;
                        }
                        
                    }
                }

            } else if (GetCommand().Equals("Text") || GetCommand().Equals("Image") || GetCommand().Equals("Rectangle") || GetCommand().Equals("Ellipse") || GetCommand().Equals("Line")) {
                // With a drawing tool, the start point is recorded only when the canvas does not
                // already hold the capture, so a second press during a drag keeps the original
                // start.
                CanvasPage.Cursor = Cursors.Cross;
                if (!CanvasPage.IsMouseCaptured) {
                    mouseLeftDownPoint = e.GetPosition(CanvasPage);
                    CanvasPage.CaptureMouse();
                }
            }
        }

        private void adornerItem_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e) {
            Debug.WriteLine("Quill");
        }

        /// <summary>
        /// Adds an effect node under the project-tree node whose Name equals objectitemUid. The new
        /// node's Name is effectUid, and the same string becomes effect._refString, which is the
        /// link that edit and delete use later. Its two children show the start frame and the
        /// duration, and it gets the shared effects menu. Only the first matching node is used;
        /// with no match, or an empty uid, nothing is added.
        /// </summary>
        public void addTreeEffects(string objectitemUid, Effects effect, string effectUid) {
            if (objectitemUid != "") {

                // The items are walked with the collection's current-item pointer. CurrentItem
                // becomes null after the last item, which ends the loop.
                ItemCollection list = this.projectcanvas.Items; 
                list.MoveCurrentToFirst();

                while (list.CurrentItem != null) {
                    if (((TreeViewItem)list.CurrentItem).Name.Equals(objectitemUid)) {
                    TreeViewItem newTreeViewItem = new TreeViewItem();
                    
                    newTreeViewItem.Name = effectUid;

                        effect._refString = newTreeViewItem.Name;

                    newTreeViewItem.Header = effect.effectsName;

                    string effectStartTime = "Start Frame : " + effect.startTime.ToString();
                    string effectDuration = "Duration : " + effect.duration.ToString();

                    newTreeViewItem.Items.Add(effectStartTime);
                    newTreeViewItem.Items.Add(effectDuration);
                    newTreeViewItem.Selected += new RoutedEventHandler(Effects_Selected);

                        ((TreeViewItem)list.CurrentItem).Items.Add(newTreeViewItem);
                        ((TreeViewItem)list.CurrentItem).IsExpanded = true;
                    newTreeViewItem.IsExpanded = true;

                    // Add the context menu;
                    newTreeViewItem.ContextMenu = this.effectsMenu;
                    // PreviewMouseDown fires for any button, so a right-click that opens the
                    // effects menu first records which effect node it was on.
                    newTreeViewItem.PreviewMouseDown += new MouseButtonEventHandler(newChild_PreviewMouseDown);

                    return;
                    }

                    list.MoveCurrentToNext();
                }
            }
        }

        /// <summary>
        /// Records the pressed effect node and selects it. Its Parent is the object node, whose
        /// Name is the element Uid that DeleteEffect_MouseDown looks for.
        /// </summary>
        private void newChild_PreviewMouseDown(object sender, MouseButtonEventArgs e) {
            selectedEffectTreeItem = (TreeViewItem)sender;
            selectedEffectTreeItem.IsSelected = true;
            selectedEffectTreeParentItem = (TreeViewItem)(((TreeViewItem)sender).Parent);
        }

        /// <summary>
        /// Updates only the tree item that was clicked last. The edited Effects instance has
        /// already taken the stored one's place.
        /// </summary>
        private void editTreeEffects( Effects effect ) {
            if (selectedEffectTreeItem != null) {
                string effectStartTime = "Start Frame : " + effect.startTime.ToString();
                string effectDuration = "Duration : " + effect.duration.ToString();

                selectedEffectTreeItem.Header = effect.effectsName;
                // The children are rebuilt in the same order addTreeEffects uses: start frame
                // first, then duration.
                selectedEffectTreeItem.Items.Clear();
                selectedEffectTreeItem.Items.Add(effectStartTime);
                selectedEffectTreeItem.Items.Add(effectDuration);
            }

        }

        /// <summary>
        /// An empty Uid marks a newly drawn or pasted element. It gets "Type_N" from uniqueID, and
        /// an AnimationTree entry is made from a copy of it. An element that already has a Uid
        /// only gets a tree item, with no new animation entry. Example: with uniqueID 7 a new
        /// rectangle becomes "Rectangle_7" and uniqueID moves to 8.
        /// </summary>
        public void addTreeItem(UIElement objectitem) {
            if (objectitem != null) {
                TreeViewItem newTreeViewItem = null;

                // The type is matched by its full name string. An element of any other type, such
                // as a Line, leaves newTreeViewItem null, so the method returns with no tree node,
                // no Uid and no AnimationTree entry.
                if (objectitem.GetType().ToString() == "Net.PelriNex.Studio.ValueObjects.TextBoxObject") {
                    if (objectitem.Uid != "") {
                        newTreeViewItem = new TreeViewItem();
                        newTreeViewItem.Name = objectitem.Uid;
                        newTreeViewItem.Header = "Text";

                    } else {
                        // The Uid is set before the AnimationTree entry is made, because that
                        // entry takes its _refString from the element's Uid. The post-increment
                        // happens after the name is built, so the Uid and the node Name share the
                        // same number.
                        objectitem.Uid = "Text_" + uniqueID;
                        newTreeViewItem = new TreeViewItem();
                        newTreeViewItem.Name = "Text_" + uniqueID++;
                        newTreeViewItem.Header = "Text";

                        AddAnimationTreeTextBlock( objectitem );
                    }
                } else if (objectitem.GetType().ToString() == "System.Windows.Shapes.Rectangle") {
                    if (objectitem.Uid != "") {
                        newTreeViewItem = new TreeViewItem();
                        newTreeViewItem.Name = objectitem.Uid;
                        newTreeViewItem.Header = "Rectangle";

                    } else {
                        objectitem.Uid = "Rectangle_" + uniqueID;
                        newTreeViewItem = new TreeViewItem();
                        newTreeViewItem.Name = "Rectangle_" + uniqueID++;
                        newTreeViewItem.Header = "Rectangle";

                        AddAnimationTreeObject( objectitem, "Shape" );
                    }
                } else if (objectitem.GetType().ToString() == "System.Windows.Shapes.Ellipse") {
                    if (objectitem.Uid != "") {
                        newTreeViewItem = new TreeViewItem();
                        newTreeViewItem.Name = objectitem.Uid;
                        newTreeViewItem.Header = "Ellipse";
                    } else {
                        objectitem.Uid = "Ellipse_" + uniqueID;
                        newTreeViewItem = new TreeViewItem();
                        newTreeViewItem.Name = "Ellipse_" + uniqueID++;
                        newTreeViewItem.Header = "Ellipse";

                        AddAnimationTreeObject(objectitem, "Shape");
                    }
                } else if (objectitem.GetType().ToString() == "Net.PelriNex.Studio.ValueObjects.ImageObject") {
                    if (objectitem.Uid != "") {
                        newTreeViewItem = new TreeViewItem();
                        newTreeViewItem.Name = objectitem.Uid;
                        newTreeViewItem.Header = "Image";
                        // Image nodes also get a child line that shows the image source.
                        newTreeViewItem.Items.Add("Source : " + ((ImageObject)objectitem).Source.ToString());
            
                    } else {
                        objectitem.Uid = "Image_" + uniqueID;
                        newTreeViewItem = new TreeViewItem();
                        newTreeViewItem.Name = "Image_" + uniqueID++;
                        newTreeViewItem.Header = "Image";
                        newTreeViewItem.Items.Add("Source : " + ((ImageObject)objectitem).Source.ToString());

                        AddAnimationTreeObject(objectitem, "Image");
                    }
                }

                // Reached for unmatched types; nothing is added.
                if (newTreeViewItem == null) {
                    return;
                }

                this.projectcanvas.Items.Add(newTreeViewItem);

                // The new node becomes the selected tree node. The Selected handler is attached
                // afterwards, so selecting this node from the tree later selects its element on
                // the canvas.
                newTreeViewItem.IsSelected = true;
                newTreeViewItem.Selected += new RoutedEventHandler(newTreeChild_Selected);
            }
        }

        /// <summary>
        /// Selecting an element's node selects the element. The canvas child whose Uid equals the
        /// node Name is found (the last one if several match). It then gets a fresh BoundingBox and
        /// becomes selectedObject, just as a click on it would do.
        /// </summary>
        private void newTreeChild_Selected(object sender, RoutedEventArgs e) {

            IEnumerator enumerator = this.CanvasPage.Children.GetEnumerator();
            UIElement uiElement = null;
            UIElement uiElement2;
            while (enumerator.MoveNext()) {
                 uiElement2 = (UIElement)enumerator.Current;
                if (uiElement2.Uid.Equals(((TreeViewItem)(sender)).Name)) {
                    uiElement = uiElement2;
                }
            }
          
            ClearAdorners();
            BoundingBox bb = new BoundingBox(uiElement, uiElement.GetType().ToString(), m_snapToGrid, m_snapSize);
            bb.ContextMenu = this.mainMenu;
            adornerList.Add(bb);
            this.adornerLayer.Add(bb);
            selectedObjects.Add(uiElement);
            selectedObject = uiElement;
            new SetupObject(this).Execute();

        }

        /// <summary>
        /// Marks as selected every top-level project node whose Name equals the element's Uid.
        /// Nothing happens for an element that has no node.
        /// </summary>
        private void findTreeItem(UIElement objectitem) {
            if (objectitem != null) {
                ItemCollection list = this.projectcanvas.Items;
                list.MoveCurrentToFirst();
                while (list.CurrentItem != null) {
                    Debug.WriteLine(((TreeViewItem)list.CurrentItem).Name);
                    if (((TreeViewItem)list.CurrentItem).Name.Equals(objectitem.Uid)) {
                        ((TreeViewItem)list.CurrentItem).IsSelected = true;
                    }
                    list.MoveCurrentToNext();
                }
            }
        }

        /// <summary>
        /// Only the tree UI is reset. AnimationTree and the canvas are left as they are.
        /// </summary>
        private void resetTree() {
            project.Header = "Untitled Project";
            projectcanvas.Header = "Canvas (600,400)";
            projectcanvas.Items.Clear();
        }

        /// <summary>
        /// Removes the element's project node, found by a Name equal to its Uid, and then its
        /// AnimationTree entry. DeleteCommand calls it after the element has left the canvas; the
        /// Uid is still set, so the match works.
        /// </summary>
        private void deleteTreeItem(UIElement objectitem) {
            if (objectitem != null) {
                ItemCollection list = projectcanvas.Items;
                list.MoveCurrentToFirst();
                while (list.CurrentItem != null) {
                    Debug.WriteLine(((TreeViewItem)list.CurrentItem).Name);
                    if (((TreeViewItem)list.CurrentItem).Name.Equals(objectitem.Uid)) {
                        ((TreeViewItem)list.CurrentItem).IsSelected = true;
                        projectcanvas.Items.RemoveAt(projectcanvas.Items.IndexOf((TreeViewItem)(list.CurrentItem)));
                    }
                    list.MoveCurrentToNext();
                }
                DeleteAnimationTreeElement(objectitem);
            }
        }

        /// <summary>
        /// Finishes a drawing drag. It acts only while the canvas holds the capture and a rubber
        /// band exists, so a press without movement creates nothing. The rubber band is removed and
        /// the capture released before the new element is built from the two corners, ordered so
        /// width and height are positive. Example: a press at (200, 150) and a release at (120, 90)
        /// give left 120, top 90, width 80 and height 60.
        /// </summary>
        private void OnPreviewMouseLeftButtonUp(object senderobj, MouseButtonEventArgs e) {
            
            if (CanvasPage.IsMouseCaptured && boundingBox != null) {
                CanvasPage.Children.Remove(boundingBox);
    
                boundingBox = null;
                CanvasPage.ReleaseMouseCapture();
                
                Point mouseLeftUpPoint = e.GetPosition(CanvasPage);
                if (GetCommand().Equals("Text")) {
                    isDirty = 1;
                    isMovieDirty = 1;
                    // New text boxes are transparent and borderless, holding the text "Text" in
                    // 24-unit Arial that wraps within the dragged width.
                    newTextBox = new TextBoxObject();
                    
                    newTextBox.Background = null;
                    newTextBox.BorderBrush = null;
                    newTextBox.Text = "Text";
                    newTextBox.FontFamily = new FontFamily("Arial");
                    newTextBox.FontSize = 24;
                    newTextBox.TextWrapping = TextWrapping.Wrap;
                    CanvasPage.Children.Add(newTextBox);
                    newTextBox.Height = Math.Abs(mouseLeftDownPoint.Y - mouseLeftUpPoint.Y);
                    newTextBox.Width = Math.Abs(mouseLeftDownPoint.X - mouseLeftUpPoint.X);
                    Canvas.SetTop(newTextBox, Math.Min(mouseLeftDownPoint.Y, mouseLeftUpPoint.Y));
                    Canvas.SetLeft(newTextBox, Math.Min(mouseLeftDownPoint.X, mouseLeftUpPoint.X));
                    // addTreeItem copies the element into AnimationTree, so its size and position
                    // must already be set at this point.
                    addTreeItem(newTextBox);
                    selectedObject = newTextBox;
                    ((ComboBox)this.fontComboBox).Text = ((TextBoxObject)selectedObject).FontFamily.ToString();
                    ((ComboBox)this.fontSizeComboBox).Text = ((TextBoxObject)selectedObject).FontSize.ToString();
                    // After drawing, the tool returns to pointer mode and the new element is
                    // selected with its own box, ready to be moved or resized.
                    SetCommand("Pointer");
                    this.Pointer.IsChecked = true;
                    this.Text.IsChecked = false;
                    ClearAdorners();
                    BoundingBox bb = new BoundingBox(newTextBox, newTextBox.GetType().ToString(), m_snapToGrid, m_snapSize);
                    bb.ContextMenu = this.mainMenu;
                    adornerList.Add(bb);
                    adornerLayer.Add(bb);
                    selectedObjects.Add(newTextBox);
                    CanvasPage.Cursor = Cursors.Arrow;

                } else if (GetCommand().Equals("Image")) {
                    isDirty = 1;
                    isMovieDirty = 1;
                    // The image is chosen only after the drag. If no source comes back, the drag
                    // is dropped and the window returns to pointer mode with nothing added.
                    OpenFileDialogAction newImageAction = new OpenFileDialogAction();
                    newImageAction.Execute();

                    ImageSource src = newImageAction.getImageSource();

                    if (src != null) {
                        newImage = new ImageObject();
                        newImage.Source = src;
                        newImage.Stretch = Stretch.Fill;
                        this.CanvasPage.Children.Add(newImage);
                        Canvas.SetLeft(newImage, Math.Min(mouseLeftDownPoint.X, mouseLeftUpPoint.X));
                        Canvas.SetTop(newImage, Math.Min(mouseLeftDownPoint.Y, mouseLeftUpPoint.Y));
                        newImage.Width = Math.Abs(mouseLeftDownPoint.X - mouseLeftUpPoint.X);
                        newImage.Height = Math.Abs(mouseLeftDownPoint.Y - mouseLeftUpPoint.Y);

                        addTreeItem(newImage);
                        selectedObject = newImage;
                        SetCommand("Pointer");
                        this.Pointer.IsChecked = true;
                        this.Image.IsChecked = false;
                        ClearAdorners();
                        BoundingBox bb = new BoundingBox(newImage, newImage.GetType().ToString(), m_snapToGrid, m_snapSize);
                        bb.ContextMenu = this.mainMenu;
                        adornerList.Add(bb);
                        adornerLayer.Add(bb);
                        selectedObjects.Add(newImage);
                        CanvasPage.Cursor = Cursors.Arrow;

                    } else {
                        deSelectAll.Execute();
                        SetCommand("Pointer");
                        Pointer.IsChecked = true;
                        CanvasPage.Cursor = Cursors.Arrow;
                    }
                } else if (GetCommand().Equals("Rectangle") || GetCommand().Equals("Ellipse") || GetCommand().Equals("Line")) {
                    isDirty = 1;
                    isMovieDirty = 1;
                    // Rectangles and ellipses start with a white fill, a black stroke and
                    // Stretch.Fill, so the shape fills its Width and Height. VectorButton, which
                    // was disabled when a shape tool was chosen, is enabled again.
                    if (GetCommand().Equals("Rectangle")) {
                        newRectangle = new Rectangle();
                        newRectangle.Stretch = Stretch.Fill;
                        newRectangle.Fill = new SolidColorBrush(Colors.White);
                        newRectangle.Stroke = new SolidColorBrush(Colors.Black);
                        this.CanvasPage.Children.Add(newRectangle);
                        Canvas.SetLeft(newRectangle, Math.Min(mouseLeftDownPoint.X, mouseLeftUpPoint.X));
                        Canvas.SetTop(newRectangle, Math.Min(mouseLeftDownPoint.Y, mouseLeftUpPoint.Y));
                        newRectangle.Width = Math.Abs(mouseLeftDownPoint.X - mouseLeftUpPoint.X);
                        newRectangle.Height = Math.Abs(mouseLeftDownPoint.Y - mouseLeftUpPoint.Y);
                        addTreeItem(newRectangle);
                        // A rectangle also gets the z-order menu directly, in addition to the one
                        // on its selection box.
                        newRectangle.ContextMenu = this.mainMenu;
                        selectedObject = newRectangle;
                        SetCommand("Pointer");
                        VectorButton.IsEnabled = true;
                        this.Pointer.IsChecked = true;
                        ClearAdorners();
                        BoundingBox bb = new BoundingBox(newRectangle, newRectangle.GetType().ToString(), m_snapToGrid, m_snapSize);
                        bb.ContextMenu = this.mainMenu;
                        adornerList.Add(bb);
                        adornerLayer.Add(bb);
                        selectedObjects.Add(newRectangle);
                        CanvasPage.Cursor = Cursors.Arrow;

                    } else if (GetCommand().Equals("Ellipse")) {
                        newEllipse = new Ellipse();
                        newEllipse.Stretch = Stretch.Fill;
                        newEllipse.Fill = new SolidColorBrush(Colors.White);
                        newEllipse.Stroke = new SolidColorBrush(Colors.Black);
                        this.CanvasPage.Children.Add(newEllipse);
                        Canvas.SetLeft(newEllipse, Math.Min(mouseLeftDownPoint.X, mouseLeftUpPoint.X));
                        Canvas.SetTop(newEllipse, Math.Min(mouseLeftDownPoint.Y, mouseLeftUpPoint.Y));
                        newEllipse.Width = Math.Abs(mouseLeftDownPoint.X - mouseLeftUpPoint.X);
                        newEllipse.Height = Math.Abs(mouseLeftDownPoint.Y - mouseLeftUpPoint.Y);
                        addTreeItem(newEllipse);
                        
                        selectedObject = newEllipse;
                        SetCommand("Pointer");
                        VectorButton.IsEnabled = true;
                        this.Pointer.IsChecked = true;
                        ClearAdorners();
                        BoundingBox bb = new BoundingBox(newEllipse, newEllipse.GetType().ToString(), m_snapToGrid, m_snapSize);
                        bb.ContextMenu = this.mainMenu;
                        adornerList.Add(bb);
                        adornerLayer.Add(bb);
                        selectedObjects.Add(newEllipse);
                        CanvasPage.Cursor = Cursors.Arrow;

                    } else if (GetCommand().Equals("Line")) {
                        // A Line is placed with its Canvas origin at the start point. X1 and Y1
                        // keep their default of 0, and X2 and Y2 are the drag offsets, which may
                        // be negative. Example: a press at (50, 50) and a release at (80, 20) give
                        // X2 30 and Y2 -30. addTreeItem runs before the line is on the canvas and,
                        // since Line is not one of its types, adds nothing.
                        newLine = new Line();
                        newLine.Fill = new SolidColorBrush(Colors.Black);
                        newLine.Stroke = new SolidColorBrush(Colors.Black);
                        newLine.X2 = mouseLeftUpPoint.X - mouseLeftDownPoint.X;
                        newLine.Y2 = mouseLeftUpPoint.Y - mouseLeftDownPoint.Y;
                        
                        Canvas.SetLeft(newLine, mouseLeftDownPoint.X);
                        Canvas.SetTop(newLine, mouseLeftDownPoint.Y);
                        addTreeItem(newLine);
                        this.CanvasPage.Children.Add(newLine);
                        
                        selectedObject = newLine;
                        SetCommand("Pointer");
                        VectorButton.IsEnabled = true;
                        this.Pointer.IsChecked = true;
                        ClearAdorners();
                        BoundingBox bb = new BoundingBox(newLine, newLine.GetType().ToString(), m_snapToGrid, m_snapSize);
                        bb.ContextMenu = this.mainMenu;
                        adornerList.Add(bb);
                        adornerLayer.Add(bb);
                        selectedObjects.Add(newLine);
                        CanvasPage.Cursor = Cursors.Arrow;

                    }
                }
            }
        }

        /// <summary>
        /// Shows the cross cursor while a drawing tool is active. During a captured drag it keeps
        /// the rubber band between the start point and the pointer. The band is created on the
        /// first move, which also marks the project as changed. Its size and position follow the
        /// same min and absolute-difference rules as the element made on release.
        /// </summary>
        private void OnPreviewMouseMove(object senderobj, MouseEventArgs e) {
            if (GetCommand().Equals("Text") || GetCommand().Equals("Image") || GetCommand().Equals("Rectangle") || GetCommand().Equals("Line") || GetCommand().Equals("Ellipse")) {
                CanvasPage.Cursor = Cursors.Cross;
            }

            if (CanvasPage.IsMouseCaptured) {
                Point mouseMovePoint = e.GetPosition(CanvasPage);
                if (this.boundingBox == null) {
                    isDirty = 1;
                    isMovieDirty = 1;
                    this.boundingBox = new Rectangle();
                    this.boundingBox.Stroke = new SolidColorBrush(Colors.SteelBlue);
                    DoubleCollectionConverter dc = new DoubleCollectionConverter();
                    // Dash pattern of 4 on and 3 off, in multiples of the stroke thickness of 2.
                    this.boundingBox.StrokeDashArray = (DoubleCollection)dc.ConvertFromString("4,3");
                    this.boundingBox.StrokeThickness = 2;

                    this.CanvasPage.Children.Add(boundingBox);
                }
                boundingBox.Height = Math.Abs(mouseLeftDownPoint.Y - mouseMovePoint.Y);
                boundingBox.Width = Math.Abs(mouseLeftDownPoint.X - mouseMovePoint.X);
                Canvas.SetTop(boundingBox, Math.Min(mouseLeftDownPoint.Y, mouseMovePoint.Y));
                Canvas.SetLeft(boundingBox, Math.Min(mouseLeftDownPoint.X, mouseMovePoint.X));

               

            }
        }

        private double PointsToPixels(double value) {
            return (value * 96.0 / 72.0);
        }

        private double PixelsToPoints(double value) {
            return (Math.Round(value * 72.0 / 96.0));
        }

        /// <summary>
        /// The current tool is kept as a string on the object that Singleton.GetInstance() returns.
        /// Handlers compare it with "Pointer", "Text", "Image", "Rectangle", "Ellipse" and "Line".
        /// </summary>
        private void SetCommand(string command) {
            Singleton.GetInstance().Command = command;
        }
        private string GetCommand() {
            return Singleton.GetInstance().Command;
        }

        private void SaveCommand(object senderobj, ExecutedRoutedEventArgs e) {
            new ProjectFileSaveDialogAction(this).Execute();
        }

        /// <summary>
        /// The save prompt comes before resetTree, so the project is still whole while it can be
        /// saved. Only the tree nodes are cleared before the open dialog runs.
        /// </summary>
        private void OpenCommand(object senderobj, ExecutedRoutedEventArgs e) {
            if (isDirty == 1) {
                MessageBoxResult result = MessageBox.Show("Do you want to save the Current Project?", "", MessageBoxButton.YesNo);
                if (result == MessageBoxResult.Yes) {
                    new ProjectFileSaveDialogAction(this).Execute();
                }
            }
            resetTree();
            new ProjectFileOpenDialogAction(this).Execute();
        }

        private void UndoCommand(object senderobj, ExecutedRoutedEventArgs e) {
            isDirty = 1;
            isMovieDirty = 1;
        }
        private void RedoCommand(object senderobj, ExecutedRoutedEventArgs e) {
            isDirty = 1;
            isMovieDirty = 1;

        }
        /// <summary>
        /// Closing the window runs MainWindowClose through the Closing handler attached in the
        /// constructor.
        /// </summary>
        private void RibbonCommand_Executed_Close(object senderobj, ExecutedRoutedEventArgs e) {
            this.Close();
        }
        private void RibbonCommand_Executed_Application_Menu(object senderobj, ExecutedRoutedEventArgs e) {

        }

        // for the Preview window
        public void DisplayPreviewWindow(string effectString, string commandString) {
            // The effects may change, so the next Play builds the player anew.
            isMovieDirty = 1;
            // Opens the modal Add/Edit Effect dialog for selectedObject; the callers check that it
            // is non-null. The first call builds the window and all its controls and stores them
            // in fields. Later calls reuse them, set the start frame or load the edited effect,
            // and then rebuild and play the preview. OK, Cancel and the window's Closing handler
            // all hide the dialog instead of closing it, so the same instance is shown again.
            _effectMode = commandString;
            _previewReturnValue = 0;

            double previewWindowWidth = 430;
            double previewWindowHeight = 470;

            if (previewWindow == null) {

                previewWindow = new Window();
                previewWindow.Title = "Add Effect";
                previewWindow.WindowStyle = WindowStyle.ToolWindow;
                previewWindow.Topmost = true;

                // Chained assignment: ScreenWidth takes the primary screen width, then Left is set
                // so the dialog is centred. Example: a 1920-wide screen gives a Left of (1920 -
                // 430) / 2 = 745.
                ScreenWidth = previewWindow.Left = SystemParameters.PrimaryScreenWidth;
                previewWindow.Left = (ScreenWidth - previewWindowWidth) / 2.0;
                previewWindow.Top = (SystemParameters.PrimaryScreenHeight - previewWindowHeight) / 2.0;
                previewWindow.Width = previewWindowWidth;
                previewWindow.Height = previewWindowHeight;
                previewWindow.Closing += new System.ComponentModel.CancelEventHandler(PreviewWindowClose);

                // The first controller is sized to the whole dialog and started in "Preview" mode
                // with an empty effect name; MakePreview replaces it later.
                _previewController = new TimeLineController();
                _previewController._movieWidth = (int)previewWindowWidth;
                _previewController._movieHeight = (int)previewWindowHeight;

                _previewController.Width = previewWindowWidth;
                _previewController.Height = previewWindowHeight;
                _previewController._previewString = "";

                // SetControllerObjectAndType copies selectedObject, so a selection must exist at
                // this point.
                SetControllerObjectAndType(selectedObject, _previewController);

                _previewController.Start("Preview");

                Grid mainPreviewGrid = new Grid();
                mainPreviewGrid.Background = new SolidColorBrush(Colors.DarkGray);
                _mainPreviewGrid = mainPreviewGrid;

                StackPanel mainAnimationParametersPanel = new StackPanel();

                StackPanel mainEffectsGrid = new StackPanel();

                StackPanel startTimePanel = new StackPanel();

                // for Preview
                RowDefinition rowDef1 = new RowDefinition();
                RowDefinition rowDef2 = new RowDefinition();
                RowDefinition rowDef3 = new RowDefinition();
                RowDefinition rowDef4 = new RowDefinition();
                RowDefinition rowDef5 = new RowDefinition();
                RowDefinition rowDef6 = new RowDefinition();
                RowDefinition rowDef7 = new RowDefinition();
                RowDefinition rowDef8 = new RowDefinition();
                RowDefinition rowDef9 = new RowDefinition();

                // Nine rows with heights 1, 320, 10, 23, 5, 23, 28, 23 and 5. Row 1 holds the
                // preview, row 3 the effect and parameter controls, row 5 the start frame,
                // duration and transform point, and row 7 the buttons. The other rows are spacing.
                GridLength _GridLength1 = new GridLength(1, GridUnitType.Pixel);
                GridLength _GridLength2 = new GridLength(320, GridUnitType.Pixel);
                GridLength _GridLength3 = new GridLength(10, GridUnitType.Pixel);
                GridLength _GridLength4 = new GridLength(23, GridUnitType.Pixel);
                GridLength _GridLength5 = new GridLength(5, GridUnitType.Pixel);
                GridLength _GridLength6 = new GridLength(23, GridUnitType.Pixel);
                GridLength _GridLength7 = new GridLength(28, GridUnitType.Pixel);
                GridLength _GridLength8 = new GridLength(23, GridUnitType.Pixel);
                GridLength _GridLength9 = new GridLength(5, GridUnitType.Pixel);

                rowDef1.Height = _GridLength1;
                rowDef2.Height = _GridLength2;
                rowDef3.Height = _GridLength3;
                rowDef4.Height = _GridLength4;
                rowDef5.Height = _GridLength5;
                rowDef6.Height = _GridLength6;
                rowDef7.Height = _GridLength7;
                rowDef8.Height = _GridLength8;
                rowDef9.Height = _GridLength9;

                mainPreviewGrid.RowDefinitions.Add(rowDef1);
                mainPreviewGrid.RowDefinitions.Add(rowDef2);
                mainPreviewGrid.RowDefinitions.Add(rowDef3);

                mainPreviewGrid.RowDefinitions.Add(rowDef4);
                mainPreviewGrid.RowDefinitions.Add(rowDef5);
                mainPreviewGrid.RowDefinitions.Add(rowDef6);
                mainPreviewGrid.RowDefinitions.Add(rowDef7);
                mainPreviewGrid.RowDefinitions.Add(rowDef8);
                mainPreviewGrid.RowDefinitions.Add(rowDef9);

                mainPreviewGrid.Children.Add(_previewController);
                mainPreviewGrid.Children.Add(mainEffectsGrid);
                mainPreviewGrid.Children.Add(mainAnimationParametersPanel);
                mainPreviewGrid.Children.Add(startTimePanel);

                Grid.SetRow(_previewController, 1);
                Grid.SetRow(mainEffectsGrid, 7);
                Grid.SetRow(mainAnimationParametersPanel, 3);
                Grid.SetRow(startTimePanel, 5);

                Label blankLabelEffects = new Label();
                blankLabelEffects.Width = 150;

                Button okButton = new Button();
                okButton.Width = 80;
                okButton.Content = "OK";
                okButton.Click += new RoutedEventHandler(OK_Click);

                Button cancelButton = new Button();
                cancelButton.Width = 80;
                cancelButton.Content = "Cancel";
                cancelButton.Click += new RoutedEventHandler(Cancel_Click);

                Button previewButton = new Button();
                previewButton.Width = 100;
                previewButton.Content = "Preview";
                previewButton.Click += new RoutedEventHandler(Preview_Click);

                // The colour button stays in the panel but hidden and 1 unit wide until
                // UpdatePreviewUI shows it for a colour effect. A Hidden control still keeps its
                // layout space, which is why the width is shrunk as well.
                Button colorButton = new Button();
                colorButton.Width = 1;
                colorButton.Content = "Initial Color";
                colorButton.Visibility = Visibility.Hidden;
                colorButton.Click += new RoutedEventHandler(Color_Click);
                _colorButton = colorButton;

                mainEffectsGrid.Children.Add(previewButton);
                mainEffectsGrid.Children.Add(blankLabelEffects);
                mainEffectsGrid.Children.Add(okButton);
                mainEffectsGrid.Children.Add(cancelButton);
                mainEffectsGrid.Orientation = Orientation.Horizontal;

                Label effectsParameterLabel = new Label();
                effectsParameterLabel.Content = "Effects";
                effectsParameterLabel.Width = 70;
                effectsParameterLabel.HorizontalAlignment = HorizontalAlignment.Right;

                // These names are the keys that UpdatePreviewUI, MakePreview and
                // GatherValueCreateEffect compare against. A name without a branch there, such as
                // "None", gets only a start frame and a duration.
                ComboBox effectsComboBox = new ComboBox();
                effectsComboBox.Width = 155;
                effectsComboBox.Items.Add("None");

                effectsComboBox.Items.Add("SlideFromCurrentLocation");
                effectsComboBox.Items.Add("SlideToCurrentLocation");
                
                effectsComboBox.Items.Add("SlideFromLeft");
                effectsComboBox.Items.Add("SlideFromRight");
                effectsComboBox.Items.Add("SlideFromTop");
                effectsComboBox.Items.Add("SlideFromBottom");
                effectsComboBox.Items.Add("FadeIn");
                effectsComboBox.Items.Add("FadeOut");
                effectsComboBox.Items.Add("FadeToCurrentOpacity");
                effectsComboBox.Items.Add("FadeFromCurrentOpacity");

                effectsComboBox.Items.Add("ScaleFromCurrentSize");
                effectsComboBox.Items.Add("ScaleToCurrentSize");

                effectsComboBox.Items.Add("RotateToCurrentAngle");
                effectsComboBox.Items.Add("RotateFromCurrentAngle");

                effectsComboBox.Items.Add("ChangeToCurrentColor");
                effectsComboBox.Items.Add("ChangeFromCurrentColor");

                effectsComboBox.BorderBrush = new SolidColorBrush(Colors.Black);

                // Each change of effect runs UpdatePreviewUI, which resets the labels and writes
                // default parameter values.
                effectsComboBox.SelectionChanged += new SelectionChangedEventHandler(EffectsChanged);
                _effectsName = effectsComboBox;

                Label buttonLabelEffects = new Label();
                buttonLabelEffects.Width = 20;

                Label param1ParameterLabel = new Label();
                param1ParameterLabel.Content = "Scale X";
                param1ParameterLabel.Width = 50;
                param1ParameterLabel.HorizontalAlignment = HorizontalAlignment.Right;
                _param1 = param1ParameterLabel;

                TextBox param1ParameterEntry = new TextBox();
                param1ParameterEntry.Width = 30;
                param1ParameterEntry.BorderBrush = new SolidColorBrush(Colors.Black);

                param1ParameterEntry.PreviewTextInput += new TextCompositionEventHandler(param1Entry_PreviewTextInput);
                _param1Entry = param1ParameterEntry;

                Label param2ParameterLabel = new Label();
                param2ParameterLabel.Content = "Scale Y";
                param2ParameterLabel.Width = 50;
                param2ParameterLabel.HorizontalAlignment = HorizontalAlignment.Right;
                _param2 = param2ParameterLabel;

                TextBox param2ParameterEntry = new TextBox();
                param2ParameterEntry.Width = 30;
                param2ParameterEntry.BorderBrush = new SolidColorBrush(Colors.Black);
                param2ParameterEntry.PreviewTextInput += new TextCompositionEventHandler(param2Entry_PreviewTextInput);
                _param2Entry = param2ParameterEntry;

                // Hidden Entry/Exit selector. UpdatePreviewUI shows it, 60 units wide, for the
                // four SlideFrom edge effects, and its Text is stored as effectsType.
                ComboBox typeComboBox = new ComboBox();
                typeComboBox.Width = 4;
                typeComboBox.Items.Add("Entry");
                typeComboBox.Items.Add("Exit");
                typeComboBox.Visibility = Visibility.Hidden;

                typeComboBox.BorderBrush = new SolidColorBrush(Colors.Black);
                _effectsType = typeComboBox;

                mainAnimationParametersPanel.Children.Add(effectsParameterLabel);
                mainAnimationParametersPanel.Children.Add(effectsComboBox);
                mainAnimationParametersPanel.Children.Add(buttonLabelEffects);
                mainAnimationParametersPanel.Children.Add(typeComboBox);
                mainAnimationParametersPanel.Children.Add(colorButton);
                mainAnimationParametersPanel.Children.Add(param1ParameterLabel);
                mainAnimationParametersPanel.Children.Add(param1ParameterEntry);
                mainAnimationParametersPanel.Children.Add(param2ParameterLabel);
                mainAnimationParametersPanel.Children.Add(param2ParameterEntry);
                mainAnimationParametersPanel.Orientation = Orientation.Horizontal;

                Label startTimeParameterLabel = new Label();
                startTimeParameterLabel.Content = "Start Frame";
                startTimeParameterLabel.Width = 70;
                _starttime = startTimeParameterLabel;

                // The start frame defaults to 1. When adding, it moves to the end of the selected
                // element's existing effects; see FindNextStartTime.
                string defaultStartTime = "1";

                if (commandString == "AddEffect") {
                    defaultStartTime = FindNextStartTime();
                }

                TextBox startTimeParameterEntry = new TextBox();
                startTimeParameterEntry.Width = 30;
                startTimeParameterEntry.Text = defaultStartTime;
                startTimeParameterEntry.BorderBrush = new SolidColorBrush(Colors.Black);
                startTimeParameterEntry.PreviewTextInput += new TextCompositionEventHandler(starttimeEntry_PreviewTextInput);
                _starttimeEntry = startTimeParameterEntry;

                Label durationParameterLabel = new Label();
                durationParameterLabel.Content = "Duration";
                durationParameterLabel.Width = 60;
                _duration = durationParameterLabel;

                TextBox durationParameterEntry = new TextBox();
                durationParameterEntry.Width = 30;
                // The duration defaults to framerate, which is 40.
                durationParameterEntry.Text = framerate.ToString();
                durationParameterEntry.BorderBrush = new SolidColorBrush(Colors.Black);
                durationParameterEntry.PreviewTextInput += new TextCompositionEventHandler(durationEntry_PreviewTextInput);
                _durationEntry = durationParameterEntry;

                Label transformAtParameterLabel = new Label();
                transformAtParameterLabel.Content = "RotateAt";
                transformAtParameterLabel.Width = 70;
                _transformAt = transformAtParameterLabel;

                ComboBox transformAtParameterEntry = new ComboBox();
                transformAtParameterEntry.Width = 80;
                // Transform points offered for scale and rotate effects. The chosen string is
                // stored as param5.
                transformAtParameterEntry.Items.Add("Center");

                transformAtParameterEntry.Items.Add("BottomLeft");
                transformAtParameterEntry.Items.Add("BottomRight");
                transformAtParameterEntry.Items.Add("TopRight");
                transformAtParameterEntry.Items.Add("Top");
                transformAtParameterEntry.Items.Add("Bottom");
                transformAtParameterEntry.Items.Add("Left");
                transformAtParameterEntry.Items.Add("Right");
                transformAtParameterEntry.Items.Add("TopLeft");

                transformAtParameterEntry.BorderBrush = new SolidColorBrush(Colors.Black);
                _transformAtEntry = transformAtParameterEntry;

                Label startTimeBlankLabel = new Label();
                startTimeBlankLabel.Width = 20;

                Label durationBlankLabel = new Label();
                durationBlankLabel.Width = 20;

                startTimePanel.Children.Add(startTimeParameterLabel);
                startTimePanel.Children.Add(startTimeParameterEntry);

                startTimePanel.Children.Add(startTimeBlankLabel);

                startTimePanel.Children.Add(durationParameterLabel);
                startTimePanel.Children.Add(durationParameterEntry);
                startTimePanel.Children.Add(durationBlankLabel);
                startTimePanel.Children.Add(transformAtParameterLabel);
                startTimePanel.Children.Add(transformAtParameterEntry);

                startTimePanel.Orientation = Orientation.Horizontal;

                previewWindow.Content = mainPreviewGrid;

                // Setting SelectedItem raises EffectsChanged, so UpdatePreviewUI fills in the
                // Scale X and Scale Y defaults of 3.0. This is why every control has to be
                // assigned to its field before this line.
                effectsComboBox.SelectedItem = "ScaleFromCurrentSize";
                transformAtParameterEntry.SelectedItem = "TopLeft";
                typeComboBox.SelectedItem = "Entry";
                transformAtParameterLabel.Visibility = Visibility.Visible;
                transformAtParameterEntry.Visibility = Visibility.Visible;

                 // For an edit, the stored values of the chosen effect overwrite the defaults just
                 // set.
                 if (commandString == "EditEffect") {


                     AnimatableObject ani = RetrieveAnimationObject(selectedObject);

                     RetrieveAndSetPreviewParameters( ani );
                     previewWindow.Title = "Edit Effect";
                }

            } else {
                // Reuse path: the controls keep what they showed last time, except for what is set
                // here. An add gets a new default start frame, and an edit loads the chosen
                // effect. A fresh preview is then built and played before ShowDialog blocks.
                string defaultStartTime = "1";
                if (commandString == "AddEffect") {
                    defaultStartTime = FindNextStartTime();
                    _starttimeEntry.Text = defaultStartTime;
                    previewWindow.Title = "Add Effect";
                } else if (commandString == "EditEffect") {
                    AnimatableObject ani = RetrieveAnimationObject(selectedObject);
                    RetrieveAndSetPreviewParameters(ani);
                    previewWindow.Title = "Edit Effect";
                }

                MakePreview();
                _previewController.Play();
            }
            previewWindow.ShowDialog();
        }

        // -- logic to verify the values in the Duration field

        private void durationEntry_PreviewTextInput(object sender, TextCompositionEventArgs e) {
            // Typed text is rejected whole if it contains any character other than a digit or a
            // control character. As a result, the duration can only be typed as a non-negative
            // integer.
            string input = e.Text;
            for (int n = 0; n < input.Length; n++) {
                char c = input[n];
                if (!char.IsDigit(c) && !char.IsControl(c)) {
                    e.Handled = true;
                    return;
                }
            }
        }
        // -- logic to verify the values in the Start Frame field
        private void starttimeEntry_PreviewTextInput(object sender, TextCompositionEventArgs e) {
            // Same rule as the Duration box, so the start frame is typed as a non-negative
            // integer.
            string input = e.Text;
            for (int n = 0; n < input.Length; n++) {
                char c = input[n];
                if (!char.IsDigit(c) && !char.IsControl(c)) {
                    e.Handled = true;
                    return;
                }
            }
        }

        // -- logic to verify the values in the Param2 field
        private void param2Entry_PreviewTextInput(object sender, TextCompositionEventArgs e) {
            // Parameter boxes also accept minus and point, so typed text such as "-1.5" passes.
            // Nothing limits how many of these characters appear: "1.2.3" passes this filter, then
            // fails double.TryParse later and is read as 0.
            string input = e.Text;
            for (int n = 0; n < input.Length; n++) {
                char c = input[n];
                if (!char.IsDigit(c) && !char.IsControl(c) && c.ToString() != "-" && c.ToString() != ".") {
                    e.Handled = true;
                    return;
                }
            }
        }

        // -- logic to verify the values in the Param1 field
        private void param1Entry_PreviewTextInput(object sender, TextCompositionEventArgs e) {
            // Same rule as the second parameter box.
            string input = e.Text;
            for (int n = 0; n < input.Length; n++) {
                char c = input[n];
                if (!char.IsDigit(c) && !char.IsControl(c) && c.ToString() != "-" && c.ToString() != ".") {
                    e.Handled = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Fills the preview controls from the effect in ani whose _refString equals the selected
        /// effect node's Name; without a selected node or a match, nothing happens. UpdatePreviewUI
        /// runs first because it writes defaults, which the stored values then overwrite. Colour
        /// effects keep R, G, B and A in param1 to param4, cast back to byte here, while other
        /// effects show param1 and param2. The effect found becomes _currentEffect for OK_Click.
        /// </summary>
        public void RetrieveAndSetPreviewParameters(AnimatableObject ani) {
            if (selectedEffectTreeItem == null)
                return;

        for (int n = 0; n < ani._effectsList.Count; n++) {
            Effects effect = ani._effectsList[n];

                if (effect._refString == selectedEffectTreeItem.Name) {

                    string effectName = effect.effectsName;
                    UpdatePreviewUI(effectName);

                    // Setting SelectedItem may raise EffectsChanged and write the defaults again.
                    // The parameter boxes are filled after this line, so the stored values win.
                    _effectsName.SelectedItem = effect.effectsName;
                    _effectsType.SelectedItem = effect.effectsType;
                    _starttimeEntry.Text = effect.startTime.ToString();
                    _durationEntry.Text = effect.duration.ToString();

                    _transformAtEntry.SelectedItem = effect.param5;

                    if (effect.effectsName == "ChangeToCurrentColor" || effect.effectsName == "ChangeFromCurrentColor") {
                        _originalcolor.R = (byte)effect.param1;
                        _originalcolor.G = (byte)effect.param2;
                        _originalcolor.B = (byte)effect.param3;
                        _originalcolor.A = (byte)effect.param4;
                        // OK without the picker keeps the stored colour.
                        _newcolor = _originalcolor;
                    } else {
                        _param1Entry.Text = effect.param1.ToString();
                        _param2Entry.Text = effect.param2.ToString();
                    }

                    _currentEffect = effect;

                    return;
                }
            }
        }

        /// <summary>
        /// Linear search of AnimationTree for the entry whose _refString equals the element's Uid.
        /// Returns the first match, or null.
        /// </summary>
        public AnimatableObject RetrieveAnimationObject(UIElement element) {
            AnimatableObject ani = null;
        for (int n = 0; n < AnimationTree.Count; n++) {
            ani = AnimationTree[n];
            if (ani._refString == element.Uid) {
                return ani;
            }
        }
            return null;
        }

        /// <summary>
        /// Returns, as text, the largest MaxFinalTime among the selected element's effects. It
        /// returns "1" when there are none or none is larger than 1. Example: effects whose
        /// MaxFinalTime values are 41 and 81 give "81".
        /// </summary>
        public string FindNextStartTime() {
            string value = "1";
            double newStartTime = 1;

            if (selectedObject != null) {
                AnimatableObject ani = RetrieveAnimationObject(selectedObject);
                if (ani != null) {
                for (int n = 0; n < ani._effectsList.Count; n++) {
                    Effects effect = ani._effectsList[n];
                        if (newStartTime < effect.MaxFinalTime()) {
                            newStartTime = effect.MaxFinalTime();
                        }
                    }
                }
            }
            value = newStartTime.ToString();
            return value;
        }

        /// <summary>
        /// Gives a controller an independent copy of the selection, plus the type string that
        /// AnimationTree also uses. Text boxes become TextBlock copies typed "TextBlock"; images
        /// become serialised copies typed "Image", and rectangles or ellipses become serialised
        /// copies typed "Shape". The type test reads objectitem while the copy reads
        /// selectedObject, and every caller here passes selectedObject. Other types leave the
        /// controller unchanged.
        /// </summary>
        public void SetControllerObjectAndType(UIElement objectitem, TimeLineController _controller) {
            if (objectitem.GetType().ToString() == "Net.PelriNex.Studio.ValueObjects.TextBoxObject") {
                _controller._previewObject = MakeCopyTextBox(selectedObject);
                _controller._previewObjectType = "TextBlock";
            } else if (objectitem.GetType().ToString() == "Net.PelriNex.Studio.ValueObjects.ImageObject") {
                _controller._previewObject = MakeElementCopy(selectedObject);
                _controller._previewObjectType = "Image";
            } else if (objectitem.GetType().ToString() == "System.Windows.Shapes.Rectangle") {
                _controller._previewObject = MakeElementCopy(selectedObject);
                _controller._previewObjectType = "Shape";
            } else if (objectitem.GetType().ToString() == "System.Windows.Shapes.Ellipse") {
                _controller._previewObject = MakeElementCopy(selectedObject);
                _controller._previewObjectType = "Shape";
            }
        }

        /// <summary>
        /// Stops the running preview and hides the dialog. Does nothing until the dialog has been
        /// built for the first time.
        /// </summary>
        public void ClosePreviewWindow() {
            if (previewWindow == null)
                return;

            _previewController.Stop();
            previewWindow.Hide();
        }

        /// <summary>
        /// Plays the whole animation in a separate player window, in one of three ways. The first
        /// call builds the window and a TimeLineController sized to CanvasPage. On later calls,
        /// when isMovieDirty is set, a new controller replaces the old one in a new grid. Otherwise
        /// the existing controller resumes if it was stopped. The window is shown in every case.
        /// </summary>
        private void PlayCommand(object senderobj, ExecutedRoutedEventArgs e) {
            if (isPlayerBuilt == false) {
                this.playWindow = new Window();
                Border canvasPageBorderTemp = new Border();
                Grid playGridTemp = new Grid();
                
                playWindow.Title = "Player";
                playWindow.Name = "RibbonPlayer";
                playWindow.Closing += new System.ComponentModel.CancelEventHandler(PlayWindowClose);
                playWindow.ShowInTaskbar = true;
                playWindow.Background = Brushes.White;
                playWindow.WindowStyle = WindowStyle.ToolWindow;
                playWindow.Topmost = true;
                // The window is 12 units wider and 58 taller than the canvas, to fit the
                // controller. Its Left is this window's Width minus half its own width: with a
                // Width of 1024 and a 600-wide canvas, 1024 - 612 / 2 = 718.
                playWindow.Height = CanvasPage.Height + 58;
                playWindow.Width = CanvasPage.Width + 12;
                playWindow.Left = this.Width - playWindow.Width / 2;
                playWindow.Top = this.Height - playWindow.Height / 2;
                playWindow.Content = playGridTemp;

                _timeLineController = new TimeLineController();
                _timeLineController._movieWidth = (int)CanvasPage.Width;
                _timeLineController._movieHeight = (int)CanvasPage.Height;

                _timeLineController.Width = (int)CanvasPage.Width;
                _timeLineController.Height = (int)CanvasPage.Height;


                playGridTemp.Children.Add(_timeLineController);
                SetPlayerBackground( _timeLineController );

                // Each entry gets a fresh copy of its canvas element before the list is handed
                // over, so the player starts from the canvas as it is now.
                RefreshAnimationTree();

                // The controller receives the AnimationTree list object itself, not a copy of the
                // list.
                _timeLineController._initialChildren = AnimationTree;
                
                _timeLineController.Start("Editor");
                // The player has just been built from the current canvas, so the dirty flag is
                // cleared.
                isMovieDirty = 0;
                
                this.playWindow.Show();
                isPlayerBuilt = true;
                isPlaying = true;

            } else {
                if (isMovieDirty == 1) {
                    Grid playGridTemp = new Grid();

                    // A new grid replaces the window content, which removes the old controller
                    // from the window.
                    playWindow.Content = playGridTemp;
                    // The old controller is stopped before it is replaced, so its timer ends.
                    _timeLineController.Stop();
                    _timeLineController = new TimeLineController();
                    _timeLineController._movieWidth = (int)CanvasPage.Width;
                    _timeLineController._movieHeight = (int)CanvasPage.Height;

                    _timeLineController.Width = (int)CanvasPage.Width;
                    _timeLineController.Height = (int)CanvasPage.Height;


                    playGridTemp.Children.Add(_timeLineController);
                    SetPlayerBackground( _timeLineController );
                    RefreshAnimationTree();

                    _timeLineController._initialChildren = AnimationTree;

                    _timeLineController.Start("Editor");
                    isMovieDirty = 0;
                    isPlaying = true;
                } else {
                    // A paused player resumes; one that is already playing is left running.
                    if (isPlaying == false) {
                        _timeLineController.Play();
                    }
                    isPlaying = true;
                }
                // The window is shown in both branches, which also brings back a player that was
                // hidden by closing it.
                this.playWindow.Show();
            }
        }

        /// <summary>
        /// A background image takes precedence over a brush and is stretched to fill the
        /// controller's canvas. With neither set, the background is null.
        /// </summary>
        private void SetPlayerBackground(TimeLineController timeLineController) {
            if (backgroundImageSrc != null) {
                ImageBrush playerBrush = new ImageBrush(backgroundImageSrc);
                playerBrush.Stretch = Stretch.Fill;
                timeLineController.mainCanvas.Background = playerBrush;
            } else {
                timeLineController.mainCanvas.Background = backgroundBrush;
            }
        }

        // -- check to see if the new effect overlaps an existing effect on the same element
        // -- returns true if it does not overlap, false if it does overlap
        private bool CheckInterval(double newstarttime, double newduration) {
            // Only the selected element's entry is tested, and _currentEffect is skipped so an
            // edit does not collide with itself. Intervals run from start to start plus duration,
            // with the end excluded. Example: an existing effect starting at 1 for 40 frames ends
            // at 41, so a new one starting at 41 passes, while one starting at 30 fails the first
            // test.
            bool noOverlap = true;
            for (int n = 0; n < AnimationTree.Count; n++) {
                AnimatableObject ani = AnimationTree[n];
                if (ani._refString == selectedObject.Uid) {
                    for (int idx = 0; idx < ani._effectsList.Count; idx++) {
                        Effects effect = ani._effectsList[idx];
                        if (effect != _currentEffect) {
                            double testStartTime = effect.startTime;
                            double testDuration = effect.duration;
                            if (newstarttime >= testStartTime && newstarttime < (testStartTime + testDuration)) {
                                noOverlap = false;
                                break;
                            }

                            // Also catches a new interval that encloses the other one.
                            if ((newstarttime + newduration) > testStartTime && newstarttime < (testStartTime + testDuration)) {
                                noOverlap = false;
                                break;
                            }
                        }
                    }
                }
            }
            return noOverlap;
        }

        /// <summary>
        /// For an edit, the overlap check runs first. GatherValueCreateEffect then fills a copy of
        /// _currentEffect, which takes its place once every value has passed, and the tree text is
        /// updated. For an add, the new effect is checked against every effect of the object
        /// before it is appended.
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e) {
            bool noOverlap = true;
            double newDuration, newStartTime;

            if (_effectMode == "EditEffect") {
                 // The edit is checked against the typed values before those values are validated;
                 // text that cannot be parsed reads as 0.
                 double.TryParse(this._starttimeEntry.Text, out newStartTime);
                 double.TryParse(this._durationEntry.Text, out newDuration);

                 bool isNoOverlap = CheckInterval(newStartTime, newDuration);

                 if (!isNoOverlap) {
                     MessageBox.Show("Another effect is already playing at the current interval. Please enter a Start Frame and Duration that does not overlap with the other effects.", "Note");
                     return;
                 }
             }

            // For an add, GatherValueCreateEffect returns a new Effects; for an edit, it returns a
            // filled copy. Null means a value was out of range, and the dialog stays open.
            Effects newEffect = GatherValueCreateEffect(_effectMode);
            if (newEffect == null) {
                MessageBox.Show("Invalid Animation Parameters", "Note");
                return;
            } else {
                if (newEffect != null && _effectMode == "EditEffect") {
                    // The replacement is found by reference in every entry's list, then becomes
                    // _currentEffect so that a further edit finds it again.
                    for (int n = 0; n < AnimationTree.Count; n++) {
                        int idx = AnimationTree[n]._effectsList.IndexOf(_currentEffect);
                        if (idx >= 0) {
                            AnimationTree[n]._effectsList[idx] = newEffect;
                        }
                    }
                    _currentEffect = newEffect;
            editTreeEffects( newEffect );
                    _previewReturnValue = 1;
                    _previewController.Stop();
                    previewWindow.Hide();
                    return;
                }
            }

            // Add path: the same interval tests as CheckInterval, but with no effect to skip,
            // since the new one is not in any list yet. The break leaves only the inner loop; the
            // result is then checked for the selected element's entry.
            double currentStartTime = newEffect.startTime;
            double currentDuration = newEffect.duration;

            for (int n = 0; n < AnimationTree.Count; n++) {
                AnimatableObject ani = AnimationTree[n];
                if (ani._refString == selectedObject.Uid) {
                    for (int idx = 0; idx < ani._effectsList.Count; idx++) {
                        Effects effect = ani._effectsList[idx];
                        double testStartTime = effect.startTime;
                        double testDuration = effect.duration;
                        if (currentStartTime >= testStartTime && currentStartTime < (testStartTime + testDuration)) {
                            noOverlap = false;
                            break;
                        }

                        // Also catches a new interval that encloses the other one.
                        if ((currentStartTime + currentDuration) > testStartTime && currentStartTime < (testStartTime + testDuration)) {
                            noOverlap = false;
                            break;
                        }
                    }

                    // If there is no overlap, the effect is appended and gets a tree node named
                    // "Effect_" plus the next uniqueID; addTreeEffects also writes that name into
                    // the effect's _refString. If the selection has no AnimationTree entry, the
                    // loop adds nothing and the dialog still closes as accepted.
                    if (noOverlap) {
                    ani._effectsList.Add(newEffect);

                        string id = "Effect_" + uniqueID++;
                        addTreeEffects(selectedObject.Uid, newEffect, id);
                    } else {
                        MessageBox.Show("Another effect is already playing at the current interval. Please enter a Start Frame and Duration that does not overlap with the other effects.", "Note");
                        return;
                    }
                }
            }
            _previewReturnValue = 1;
            _previewController.Stop();
            previewWindow.Hide();

        }

        /// <summary>
        /// Cancel leaves AnimationTree unchanged. The preview stops and the dialog is hidden for
        /// reuse.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e) {
            _previewReturnValue = 0;
            _previewController.Stop();
            previewWindow.Hide();
        }

        private void Preview_Click(object sender, RoutedEventArgs e) {
            MakePreview();
        }

        // for the Selection of the color button
        private void Color_Click(object sender, RoutedEventArgs e) {
            // The picker opens at _originalcolor. Only a confirmed choice changes _newcolor, which
            // MakePreview and GatherValueCreateEffect read.
            ColorDialog cpd = new ColorDialog();
            cpd.Topmost = true;
            cpd.CurrentColor = _originalcolor;


            cpd.Owner = this;
            cpd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            bool? result = cpd.ShowDialog();

            if (result == true) {
                _newcolor = cpd.Color;
            }
        }

        // Main Function for the creation of an effect to an animatable element;
        public Effects GatherValueCreateEffect( string commandString ) {
            // Reads the dialog's controls into an Effects and checks them. On any failed check it
            // sets _previewReturnValue to 2 and returns null; it also returns null if the dialog
            // has not been built. Start frame and duration must be at least 1. Positions must lie
            // within ±10000, opacity within 0 to 1, scale within ±100 and angle within ±3600, with
            // the transform point stored in param5. Colour effects store R, G, B and A, each 0 to
            // 255, in param1 to param4.
            if (this._effectsName != null) {
                Effects newEffect;

                if (commandString == "EditEffect") {
                    // A copy is filled, so a value that fails a check below leaves the stored
                    // effect as it was.
                    newEffect = _currentEffect.Copy();
                } else {
                    newEffect = new Effects();
                }

                // Gather Values
                string effectsName = (string)this._effectsName.SelectedValue;


        newEffect.effectsName = effectsName;

                // double.TryParse writes 0 when it fails, so these starting values are replaced
                // either way. An empty or malformed start frame becomes 0 and fails the check
                // below.
                double currentDuration = 5, startTime = 1;
                double.TryParse(this._starttimeEntry.Text, out startTime);

                newEffect.startTime = startTime;

                if (startTime < 1) {
                    _previewReturnValue = 2;
                    return null;
                }

                double.TryParse(this._durationEntry.Text, out currentDuration);

                newEffect.duration = currentDuration;
                if (currentDuration < 1) {
                    _previewReturnValue = 2;
                    return null;
                }

                // Parameters that a given effect does not read keep whatever values the new or
                // copied Effects already has.
                if (effectsName == "SlideFromCurrentLocation") {
                    double p1, p2;
                    double.TryParse(this._param1Entry.Text, out p1);
                    double.TryParse(this._param2Entry.Text, out p2);

                    if (p1 > 10000 || p1 < -10000) {
                        _previewReturnValue = 2;
                        return null;
                    }
                    if (p2 > 10000 || p2 < -10000) {
                        _previewReturnValue = 2;
                        return null;
                    }

                    newEffect.param1 = p1;
                    newEffect.param2 = p2;

                } else if (effectsName == "SlideToCurrentLocation") {
                    double p1, p2;
                    double.TryParse(this._param1Entry.Text, out p1);
                    double.TryParse(this._param2Entry.Text, out p2);

                    if (p1 > 10000 || p1 < -10000) {
                        _previewReturnValue = 2;
                        return null;
                    }
                    if (p2 > 10000 || p2 < -10000) {
                        _previewReturnValue = 2;
                        return null;
                    }

                    newEffect.param1 = p1;
                    newEffect.param2 = p2;

                } else if (effectsName == "SlideFromLeft") {
                    // The four edge slides take no numbers and store the Entry/Exit selector's
                    // text. FadeIn and FadeOut need only a start frame and a duration.
                    newEffect.effectsType = this._effectsType.Text;

                } else if (effectsName == "SlideFromRight") {
                    newEffect.effectsType = this._effectsType.Text;

                } else if (effectsName == "SlideFromTop") {
                    newEffect.effectsType = this._effectsType.Text;

                } else if (effectsName == "SlideFromBottom") {
                    newEffect.effectsType = this._effectsType.Text;

                } else if (effectsName == "FadeIn") {
                } else if (effectsName == "FadeOut") {

                } else if (effectsName == "FadeToCurrentOpacity") {
                    double opVal;
                    double.TryParse(this._param1Entry.Text, out opVal);

                    if (opVal > 1.0 || opVal < 0.0) {
                        _previewReturnValue = 2;
                        return null;
                    }

                    newEffect.param1 = opVal;

                } else if (effectsName == "FadeFromCurrentOpacity") {
                    double opVal;
                    double.TryParse(this._param1Entry.Text, out opVal);

                    if (opVal > 1.0 || opVal < 0.0) {
                        _previewReturnValue = 2;
                        return null;
                    }

                    newEffect.param1 = opVal;

                } else if (effectsName == "ScaleFromCurrentSize") {
                    double p1, p2;
                    double.TryParse(this._param1Entry.Text, out p1);
                    double.TryParse(this._param2Entry.Text, out p2);

                    if (p1 > 100 || p1 < -100) {
                        _previewReturnValue = 2;
                        return null;
                    }
                    if (p2 > 100 || p2 < -100) {
                        _previewReturnValue = 2;
                        return null;
                    }
        newEffect.param1 = p1;
                    newEffect.param2 = p2;
                    newEffect.param5 = (string)this._transformAtEntry.SelectedValue;
                } else if (effectsName == "ScaleToCurrentSize") {
                    double p1, p2;
                    double.TryParse(this._param1Entry.Text, out p1);
                    double.TryParse(this._param2Entry.Text, out p2);

                    if (p1 > 100 || p1 < -100) {
                        _previewReturnValue = 2;
                        return null;
                    }
                    if (p2 > 100 || p2 < -100) {
                        _previewReturnValue = 2;
                        return null;
                    }

                    newEffect.param1 = p1;
                    newEffect.param2 = p2;
                    newEffect.param5 = (string)this._transformAtEntry.SelectedValue;
                } else if (effectsName == "RotateToCurrentAngle") {
                    double p1;
                    double.TryParse(this._param1Entry.Text, out p1);

                    if (p1 > 3600 || p1 < -3600) {
                        _previewReturnValue = 2;
                        return null;
                    }

                    newEffect.param1 = p1;
                    newEffect.param5 = (string)this._transformAtEntry.SelectedValue;
                } else if (effectsName == "RotateFromCurrentAngle") {
                    double p1;
                    double.TryParse(this._param1Entry.Text, out p1);

                    if (p1 > 3600 || p1 < -3600) {
                        _previewReturnValue = 2;
                        return null;
                    }

                    newEffect.param1 = p1;
                    newEffect.param5 = (string)this._transformAtEntry.SelectedValue;

                } else if (effectsName == "ChangeToCurrentColor") {
                    // Colour components are stored here as doubles from 0 to 255;
                    // RetrieveAndSetPreviewParameters casts them back to byte.
                    newEffect.param1 = this._newcolor.R;
                    newEffect.param2 = this._newcolor.G;
                    newEffect.param3 = this._newcolor.B;
                    newEffect.param4 = this._newcolor.A;
                } else if (effectsName == "ChangeFromCurrentColor") {
                    newEffect.param1 = this._newcolor.R;
                    newEffect.param2 = this._newcolor.G;
                    newEffect.param3 = this._newcolor.B;
                    newEffect.param4 = this._newcolor.A;
        }

                return newEffect;
        }

            return null;
        }

        /// <summary>
        /// Rebuilds the preview from the current dialog values. The checks mirror
        /// GatherValueCreateEffect but show a message instead of setting _previewReturnValue. They
        /// all run before the old preview is touched, so a rejected value leaves the current
        /// preview playing. The values go into a new controller's _preview* fields with
        /// _usePreviewParam set, and that controller replaces the old one in row 1.
        /// </summary>
        public void MakePreview() {
            if (this._effectsName != null) {
                string effectsName = (string)this._effectsName.SelectedValue;
                TimeLineController previewController = new TimeLineController();

                double duration, startTime;
                double.TryParse(this._starttimeEntry.Text, out startTime);

                if (startTime < 1) {
                    MessageBox.Show("The Start Frame must be at least 1", "Error");
					return;
                }

                double.TryParse(this._durationEntry.Text, out duration);
                if (duration < 1) {
                    MessageBox.Show("The Duration must be at least 1", "Error");
					return;
                }

                previewController._previewDuration = duration;

                if (effectsName == "SlideFromCurrentLocation") {
                    double p1, p2;
                    double.TryParse(this._param1Entry.Text, out p1);
                    double.TryParse(this._param2Entry.Text, out p2);

                    if (p1 > 10000 || p1 < -10000) {
                        MessageBox.Show("Invalid Value For Pos X", "Error");
                        return;
                    }
                    if (p2 > 10000 || p2 < -10000) {
                        MessageBox.Show("Invalid Value For Pos Y", "Error");
                        return;
                    }

                    previewController._previewParam1 = p1;
                    previewController._previewParam2 = p2;

                } else if (effectsName == "SlideToCurrentLocation") {
                    double p1, p2;
                    double.TryParse(this._param1Entry.Text, out p1);
                    double.TryParse(this._param2Entry.Text, out p2);

                    if (p1 > 10000 || p1 < -10000) {
                        MessageBox.Show("Invalid Value For Pos X", "Error");
                        return;
                    }
                    if (p2 > 10000 || p2 < -10000) {
                        MessageBox.Show("Invalid Value For Pos Y", "Error");
                        return;
                    }

                    previewController._previewParam1 = p1;
                    previewController._previewParam2 = p2;

                } else if (effectsName == "SlideFromLeft") {
                    previewController._previewEffectsType = this._effectsType.Text;

                } else if (effectsName == "SlideFromRight") {
                    previewController._previewEffectsType = this._effectsType.Text;

                } else if (effectsName == "SlideFromTop") {
                    previewController._previewEffectsType = this._effectsType.Text;

                } else if (effectsName == "SlideFromBottom") {
                    previewController._previewEffectsType = this._effectsType.Text;

                } else if (effectsName == "FadeIn") {
                } else if (effectsName == "FadeOut") {

                } else if (effectsName == "FadeToCurrentOpacity") {
                    double opVal;
                    double.TryParse(this._param1Entry.Text, out opVal);

                    if (opVal > 1.0 || opVal < 0.0) {
                        MessageBox.Show("Opacity range is from 0.0 to 1.0", "Error");
                        return;
                    }

                    previewController._previewParam1 = opVal;

                } else if (effectsName == "FadeFromCurrentOpacity") {
                    double opVal;
                    double.TryParse(this._param1Entry.Text, out opVal);

                    if (opVal > 1.0 || opVal < 0.0) {
                        MessageBox.Show("Opacity range is from 0.0 to 1.0", "Error");
                        return;
                    }

                    previewController._previewParam1 = opVal;

                } else if (effectsName == "ScaleFromCurrentSize") {
                    double p1, p2;
                    double.TryParse(this._param1Entry.Text, out p1);
                    double.TryParse(this._param2Entry.Text, out p2);

                    if (p1 > 100 || p1 < -100) {
                        MessageBox.Show("Please enter a value between -100.0 to 100.0 for Scale X ", "Error");
                        return;
                    }
                    if (p2 > 100 || p2 < -100) {
                        MessageBox.Show("Please enter a value between -100.0 to 100.0 for Scale Y ", "Error");
                        return;
                    }

                    previewController._previewParam1 = p1;
                    previewController._previewParam2 = p2;
                    previewController._previewParam5 = (string)this._transformAtEntry.SelectedValue;
                } else if (effectsName == "ScaleToCurrentSize") {
                    double p1, p2;
                    double.TryParse(this._param1Entry.Text, out p1);
                    double.TryParse(this._param2Entry.Text, out p2);

                    if (p1 > 100 || p1 < -100) {
                        MessageBox.Show("Please enter a value between -100.0 to 100.0 for Scale X ", "Error");
                        return;
                    }
                    if (p2 > 100 || p2 < -100) {
                        MessageBox.Show("Please enter a value between -100.0 to 100.0 for Scale Y ", "Error");
                        return;
                    }

                    previewController._previewParam1 = p1;
                    previewController._previewParam2 = p2;
                    previewController._previewParam5 = (string)this._transformAtEntry.SelectedValue;
                } else if (effectsName == "RotateToCurrentAngle") {
                    double p1;
                    double.TryParse(this._param1Entry.Text, out p1);

                    if (p1 > 3600 || p1 < -3600) {
                        MessageBox.Show("Please enter a value between -3600 to 3600 for Angle", "Error");
                        return;
                    }

                    previewController._previewParam1 = p1;
                    previewController._previewParam5 = (string)this._transformAtEntry.SelectedValue;
                } else if (effectsName == "RotateFromCurrentAngle") {
                    double p1;
                    double.TryParse(this._param1Entry.Text, out p1);

                    if (p1 > 3600 || p1 < -3600) {
                        MessageBox.Show("Please enter a value between -3600 to 3600 for Angle", "Error");
                        return;
                    }

                    previewController._previewParam1 = p1;
                    previewController._previewParam5 = (string)this._transformAtEntry.SelectedValue;
                } else if (effectsName == "ChangeToCurrentColor") {
                    previewController._previewParam1 = this._newcolor.R;
                    previewController._previewParam2 = this._newcolor.G;
                    previewController._previewParam3 = this._newcolor.B;
                    previewController._previewParam4 = this._newcolor.A;
                } else if (effectsName == "ChangeFromCurrentColor") {
                    previewController._previewParam1 = this._newcolor.R;
                    previewController._previewParam2 = this._newcolor.G;
                    previewController._previewParam3 = this._newcolor.B;
                    previewController._previewParam4 = this._newcolor.A;
                }

                // The old controller is stopped and removed from the grid before the new one is
                // added, so only one preview sits in row 1 and runs.
                _previewController.Stop();
                _mainPreviewGrid.Children.Remove(_previewController);

                // Later previews are 420 units square, unlike the first controller, which is sized
                // to the whole 430 by 470 dialog.
                double w = 420;
                double h = 420;

                previewController._movieWidth = (int)w;
                previewController._movieHeight = (int)h;

                previewController.Width = w;
                previewController.Height = h;

                previewController._previewString = effectsName;
                previewController._usePreviewParam = true;

                // The controller gets a fresh copy of selectedObject each time, so earlier
                // previews cannot change what it starts from.
                SetControllerObjectAndType(selectedObject, previewController);
                previewController.Start("Preview");

                _previewController = previewController;

                Grid.SetRow(_previewController, 1);
                _mainPreviewGrid.Children.Add(_previewController);
            }
        }

        /// <summary>
        /// Shows the controls that the chosen effect needs. The optional controls are first hidden
        /// and shrunk; then one branch shows its own controls and writes their default values,
        /// overwriting any typed parameters. A name with no branch, such as "None", only gets the
        /// hiding, and the parameter boxes keep their last visibility. Does nothing before the
        /// dialog exists.
        /// </summary>
        void UpdatePreviewUI( string effectString ) {
            if (previewWindow != null) {
                this._transformAt.Visibility = Visibility.Hidden;
                this._transformAtEntry.Visibility = Visibility.Hidden;
                this._effectsType.Visibility = Visibility.Hidden;
                this._effectsType.Width = 4;
                this._colorButton.Visibility = Visibility.Hidden;
                this._colorButton.Width = 1;

                if (effectString == "SlideFromCurrentLocation") {
                    this._param1.Visibility = Visibility.Visible;
                    this._param2.Visibility = Visibility.Visible;
                    this._param1Entry.Visibility = Visibility.Visible;
                    this._param2Entry.Visibility = Visibility.Visible;

                    this._param1.Content = "Pos X";
                    this._param2.Content = "Pos Y";

                    // Default slide positions; the "From" and "To" variants swap the two numbers.
                    this._param1Entry.Text = "150";
                    this._param2Entry.Text = "200";
                    this._param1.Width = 50;

                } else if (effectString == "SlideToCurrentLocation") {
                    this._param1.Visibility = Visibility.Visible;
                    this._param2.Visibility = Visibility.Visible;
                    this._param1Entry.Visibility = Visibility.Visible;
                    this._param2Entry.Visibility = Visibility.Visible;

                    this._param1.Content = "Pos X";
                    this._param2.Content = "Pos Y";

                    this._param1Entry.Text = "200";
                    this._param2Entry.Text = "150";
                    this._param1.Width = 50;

                } else if (effectString == "SlideFromLeft") {
                    this._param1.Visibility = Visibility.Hidden;
                    this._param2.Visibility = Visibility.Hidden;
                    this._param1Entry.Visibility = Visibility.Hidden;
                    this._param2Entry.Visibility = Visibility.Hidden;

                    this._effectsType.Visibility = Visibility.Visible;
                    this._effectsType.Width = 60;

                } else if (effectString == "SlideFromRight") {
                    this._param1.Visibility = Visibility.Hidden;
                    this._param2.Visibility = Visibility.Hidden;
                    this._param1Entry.Visibility = Visibility.Hidden;
                    this._param2Entry.Visibility = Visibility.Hidden;

                    this._effectsType.Visibility = Visibility.Visible;
                    this._effectsType.Width = 60;

                } else if (effectString == "SlideFromTop") {
                    this._param1.Visibility = Visibility.Hidden;
                    this._param2.Visibility = Visibility.Hidden;
                    this._param1Entry.Visibility = Visibility.Hidden;
                    this._param2Entry.Visibility = Visibility.Hidden;

                    this._effectsType.Visibility = Visibility.Visible;
                    this._effectsType.Width = 60;

                } else if (effectString == "SlideFromBottom") {
                    this._param1.Visibility = Visibility.Hidden;
                    this._param2.Visibility = Visibility.Hidden;
                    this._param1Entry.Visibility = Visibility.Hidden;
                    this._param2Entry.Visibility = Visibility.Hidden;

                    this._effectsType.Visibility = Visibility.Visible;
                    this._effectsType.Width = 60;

                } else if (effectString == "FadeIn") {
                    this._param1.Visibility = Visibility.Hidden;
                    this._param2.Visibility = Visibility.Hidden;
                    this._param1Entry.Visibility = Visibility.Hidden;
                    this._param2Entry.Visibility = Visibility.Hidden;

                } else if (effectString == "FadeOut") {
                    this._param1.Visibility = Visibility.Hidden;
                    this._param2.Visibility = Visibility.Hidden;
                    this._param1Entry.Visibility = Visibility.Hidden;
                    this._param2Entry.Visibility = Visibility.Hidden;

                } else if (effectString == "FadeToCurrentOpacity") {
                    this._param1.Visibility = Visibility.Visible;
                    this._param2.Visibility = Visibility.Hidden;
                    this._param1Entry.Visibility = Visibility.Visible;
                    this._param2Entry.Visibility = Visibility.Hidden;
                    this._param1.Content = "Initial Opacity";
                    this._param1.Width = 90;
                    // Both fade variants default to 0.4, which is inside the 0 to 1 range checked
                    // later.
                    this._param1Entry.Text = "0.4";

                } else if (effectString == "FadeFromCurrentOpacity") {
                    this._param1.Visibility = Visibility.Visible;
                    this._param2.Visibility = Visibility.Hidden;
                    this._param1Entry.Visibility = Visibility.Visible;
                    this._param2Entry.Visibility = Visibility.Hidden;
                    this._param1.Content = "Final Opacity";
                    this._param1.Width = 80;
                    this._param1Entry.Text = "0.4";

                } else if (effectString == "ScaleFromCurrentSize") {
                    this._param1.Visibility = Visibility.Visible;
                    this._param2.Visibility = Visibility.Visible;
                    this._param1Entry.Visibility = Visibility.Visible;
                    this._param2Entry.Visibility = Visibility.Visible;
                    this._param1.Content = "Scale X";
                    this._param2.Content = "Scale Y";
                    this._param1.Width = 50;
                    this._param1Entry.Text = "3.0";
                    this._param2Entry.Text = "3.0";

                    this._transformAt.Visibility = Visibility.Visible;
                    this._transformAtEntry.Visibility = Visibility.Visible;
                    this._transformAt.Content = "Scale At";
                } else if (effectString == "ScaleToCurrentSize") {
                    this._param1.Visibility = Visibility.Visible;
                    this._param2.Visibility = Visibility.Visible;
                    this._param1Entry.Visibility = Visibility.Visible;
                    this._param2Entry.Visibility = Visibility.Visible;
                    this._param1.Content = "Scale X";
                    this._param2.Content = "Scale Y";
                    this._param1.Width = 50;
                    this._param1Entry.Text = "3.0";
                    this._param2Entry.Text = "3.0";

                    this._transformAt.Visibility = Visibility.Visible;
                    this._transformAtEntry.Visibility = Visibility.Visible;
                    this._transformAt.Content = "Scale At";
                } else if (effectString == "RotateToCurrentAngle") {
                    this._param1.Visibility = Visibility.Visible;
                    this._param2.Visibility = Visibility.Hidden;
                    this._param1Entry.Visibility = Visibility.Visible;
                    this._param2Entry.Visibility = Visibility.Hidden;
                    this._param1.Content = "Angle";
                    // Both rotation variants default to an angle of -90.
                    this._param1Entry.Text = "-90";
                    this._param1.Width = 50;

                    this._transformAt.Visibility = Visibility.Visible;
                    this._transformAtEntry.Visibility = Visibility.Visible;
                    this._transformAt.Content = "Rotate At";
                } else if (effectString == "RotateFromCurrentAngle") {
                    this._param1.Visibility = Visibility.Visible;
                    this._param2.Visibility = Visibility.Hidden;
                    this._param1Entry.Visibility = Visibility.Visible;
                    this._param2Entry.Visibility = Visibility.Hidden;
                    this._param1.Content = "Angle";
                    this._param1Entry.Text = "-90";
                    this._param1.Width = 50;

                    this._transformAt.Visibility = Visibility.Visible;
                    this._transformAtEntry.Visibility = Visibility.Visible;
                    this._transformAt.Content = "Rotate At";
                } else if (effectString == "ChangeToCurrentColor") {
                    this._param1.Visibility = Visibility.Hidden;
                    this._param2.Visibility = Visibility.Hidden;
                    this._param1Entry.Visibility = Visibility.Hidden;
                    this._param2Entry.Visibility = Visibility.Hidden;
                    // Colour effects use the picker button instead of number boxes; only the
                    // button's caption differs between the two variants.
                    this._colorButton.Visibility = Visibility.Visible;
                    this._colorButton.Content = "Initial Color";
                    this._colorButton.Width = 120;


                } else if (effectString == "ChangeFromCurrentColor") {
                    this._param1.Visibility = Visibility.Hidden;
                    this._param2.Visibility = Visibility.Hidden;
                    this._param1Entry.Visibility = Visibility.Hidden;
                    this._param2Entry.Visibility = Visibility.Hidden;
                    this._colorButton.Visibility = Visibility.Visible;
                    this._colorButton.Content = "Final Color";
                    this._colorButton.Width = 120;


                }

            }
        }

        // used in the Preview Mode
        void EffectsChanged(object sender, SelectionChangedEventArgs e) {
            // Passes the newly chosen effect name to UpdatePreviewUI. The first call happens while
            // the dialog is being built, when its default item is set.
            string effectString;

            var cb = (ComboBox)(sender);
            effectString = (string)cb.SelectedValue;
            UpdatePreviewUI( effectString );

        }

        /// <summary>
        /// Closing the player only hides it and stops playback. Cancel keeps the window and its
        /// controller for the next Play, and isPlayerBuilt stays true.
        /// </summary>
        private void PlayWindowClose(object sender, System.ComponentModel.CancelEventArgs e) {
            this.playWindow.Hide();

            _timeLineController.Stop();
            this.isPlaying = false;
            e.Cancel = true;

        }

        /// <summary>
        /// The preview dialog follows the same pattern: stop, hide and cancel, so
        /// DisplayPreviewWindow can reuse the window.
        /// </summary>
        private void PreviewWindowClose(object sender, System.ComponentModel.CancelEventArgs e) {
            ClosePreviewWindow();
            previewWindow.Hide();

            _previewController.Stop();
            e.Cancel = true;

        }

        /// <summary>
        /// When the main window closes, the child windows' Closing handlers are removed first,
        /// because they would cancel. Removing with a new delegate works because delegates compare
        /// equal when they target the same method on the same object.
        /// </summary>
        private void MainWindowClose(object sender, System.ComponentModel.CancelEventArgs e) {
            if (this.playWindow != null) {
                _timeLineController.Stop();
                this.playWindow.Closing -= new System.ComponentModel.CancelEventHandler(PlayWindowClose);
                this.playWindow.Close();
            }

            if (this.previewWindow != null) {
                this.previewWindow.Closing -= new System.ComponentModel.CancelEventHandler(PreviewWindowClose);
                this.previewWindow.Close();
            }
        }

        /// <summary>
        /// Pause and Stop both stop the controller and clear isPlaying, so the next Play resumes it
        /// unless the movie is dirty.
        /// </summary>
        private void PauseCommand(object senderobj, ExecutedRoutedEventArgs e) {
            if (isPlayerBuilt && isPlaying) {
                _timeLineController.Stop();
                this.isPlaying = false;
            }
        }

        private void StopCommand(object senderobj, ExecutedRoutedEventArgs e) {
            if (isPlayerBuilt && isPlaying) {
                _timeLineController.Stop();
                this.isPlaying = false;
            }
        }

        // Will stop and reset
        private void StartCommand(object senderobj, ExecutedRoutedEventArgs e) {
            // Resets the player to its start. When the player is paused, DisplayNextFrame also
            // runs so the reset state appears without playing.
            if (isPlayerBuilt) {
                if (isPlaying) {
                    _timeLineController.Reset();
                } else {
                    _timeLineController.Reset();
                    _timeLineController.DisplayNextFrame();
                }
            }
        }

        // Will show the movie with the Final Time
        private void EndCommand(object senderobj, ExecutedRoutedEventArgs e) {
            // Jumps to the end by simulating playback up to the controller's _endTime.
            if (isPlayerBuilt) {
                _timeLineController.SimulatePlayTo(_timeLineController._endTime);
            }
        }

        private void ForwardCommand(object senderobj, ExecutedRoutedEventArgs e) {
            if (isPlayerBuilt) {
                // One _timeAdvance step forward, clamped to _endTime: at 38.5, with an end of 39
                // and a step of 1, it goes to 39.
                double time1 = _timeLineController._currentTime;
                time1 += _timeAdvance;

                if (time1 > _timeLineController._endTime) {
                    time1 = _timeLineController._endTime;
                }

                _timeLineController.SimulatePlayTo(time1);
            }
        }

        private void BackCommand(object senderobj, ExecutedRoutedEventArgs e) {
            if (isPlayerBuilt) {
                // One step back, clamped at 0: from 0.5 it goes to 0.
                double time1 = _timeLineController._currentTime;
                time1 -= _timeAdvance;
                if (time1 < 0) {
                    time1 = 0;
                }

                _timeLineController.SimulatePlayTo(time1);
            }
        }

        /// <summary>
        /// Copies an element by writing it to XAML and parsing the text back. The result is a new
        /// object that belongs to no tree, so changing it leaves the original alone.
        /// </summary>
        public UIElement MakeElementCopy(UIElement element) {
            string s = XamlWriter.Save(element); // convert Element object to a string
            return (UIElement)XamlReader.Parse(s);   // create object from string (this is the copy)
        }

        /// <summary>
        /// Replaces each entry's element with a fresh copy of the canvas element that has the same
        /// Uid. An entry whose element is no longer on the canvas gets null.
        /// </summary>
        public void RefreshAnimationTree() {
            for (int n = 0; n < AnimationTree.Count; n++) {
                AnimatableObject ani = AnimationTree[n];
                ani._element = RefreshElement(ani);
            }
        }

        /// <summary>
        /// Builds a TextBlock that looks like the text box, for use in the player and the preview.
        /// Font, alignment, colours, text, opacity, position and size are taken over, and the text
        /// always wraps. Brushes and decorations are assigned rather than cloned, so the TextBlock
        /// refers to the same objects as the text box.
        /// </summary>
        public TextBlock MakeCopyTextBox(UIElement objectitem) {
            TextBlock tb = new TextBlock();
            tb.FontWeight = ((TextBoxObject)objectitem).FontWeight;
            tb.FontStyle = ((TextBoxObject)objectitem).FontStyle;
            tb.TextDecorations = ((TextBoxObject)objectitem).TextDecorations;
            tb.FontFamily = ((TextBoxObject)objectitem).FontFamily;
            tb.FontSize = ((TextBoxObject)objectitem).FontSize;
            tb.TextAlignment = ((TextBoxObject)objectitem).TextAlignment;
            tb.Foreground = ((TextBoxObject)objectitem).Foreground;
            tb.Text = ((TextBoxObject)objectitem).Text;
            tb.Opacity = ((TextBoxObject)objectitem).Opacity;
            tb.TextWrapping = TextWrapping.Wrap;
            tb.Background = ((TextBoxObject)objectitem).Background;
            Canvas.SetLeft(tb, Canvas.GetLeft(objectitem));
            Canvas.SetTop(tb, Canvas.GetTop(objectitem));
            tb.Width = ((TextBoxObject)objectitem).Width;
            tb.Height = ((TextBoxObject)objectitem).Height;

            return tb;

        }

        /// <summary>
        /// Finds the canvas child whose Uid equals ani._refString and returns a copy made by the
        /// method that suits ani._type. The z-index is carried over explicitly, so the player
        /// layers elements the way the canvas does. Returns null if no child matches.
        /// </summary>
        public UIElement RefreshElement( AnimatableObject ani ) {
            for (int n = 0; n < CanvasPage.Children.Count; n++) {
                UIElement objectitem = CanvasPage.Children[n];
                
                // found the original
                if (objectitem.Uid == ani._refString) {
                    if (ani._type == "TextBlock") {
                        int zindex = Panel.GetZIndex(objectitem);
                        UIElement element1 = MakeCopyTextBox(objectitem);
                        Panel.SetZIndex(element1, zindex);
                        return element1;

                    } else {
                        int zindex = Panel.GetZIndex(objectitem);
                        UIElement element1 = MakeElementCopy(objectitem);
                        Panel.SetZIndex(element1, zindex);
                        return element1;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Removes the first entry for the element's Uid. Returning right after Remove keeps the
        /// loop from continuing over the changed list.
        /// </summary>
        public void DeleteAnimationTreeElement(UIElement objectitem) {
            for (int n = 0; n < AnimationTree.Count; n++) {
                AnimatableObject ani = AnimationTree[n];
                if (ani._refString == objectitem.Uid) {
                    AnimationTree.Remove(ani);
                    return;
                }
            }
        }

        /// <summary>
        /// Creates the entry for a new element: a serialised copy, the given type string ("Shape"
        /// or "Image" from addTreeItem), an empty effect list, and the element's Uid as _refString,
        /// so that Uid must already be set.
        /// </summary>
        public AnimatableObject AddAnimationTreeObject(UIElement objectitem, string typeString) {
            AnimatableObject ani = new AnimatableObject();
            UIElement element = MakeElementCopy(objectitem);

            ani._element = element;
            ani._type = typeString;
            ani._effectsList = new List<Effects>();
            ani._refString = objectitem.Uid;
            AnimationTree.Add(ani);

            return ani;
        }

        /// <summary>
        /// Same as above for text boxes, except that the copy is a TextBlock and the type is
        /// "TextBlock", which RefreshElement later uses to pick MakeCopyTextBox.
        /// </summary>
        public AnimatableObject AddAnimationTreeTextBlock(UIElement objectitem) {
            AnimatableObject ani = new AnimatableObject();
            TextBlock element = MakeCopyTextBox(objectitem);

            ani._element = element;
            ani._type = "TextBlock";
            ani._effectsList = new List<Effects>();
            ani._refString = objectitem.Uid;
            AnimationTree.Add(ani);

            return ani;


        }

        #region ViewOperations
        private void EditEffect_MouseDown(object sender, MouseButtonEventArgs e) {
            // The preview copies the selected object, so there must be one, as for Delete.
            if (selectedObject == null) {
                return;
            }
            this.DisplayPreviewWindow("", "EditEffect");
        }

        /// <summary>
        /// Removes the effect behind the last pressed effect node. The parent node's Name picks the
        /// AnimationTree entry, and the node's own Name picks the effect by _refString. Both the
        /// Effects and the node are then removed and the movie is marked dirty. A missing
        /// selection, or no match, leaves everything as it was.
        /// </summary>
        private void DeleteEffect_MouseDown(object sender, MouseButtonEventArgs e) {
            if (selectedObject == null) {
                return;
            }
            if (selectedEffectTreeItem == null) {
                return;
            }
            if (selectedEffectTreeParentItem == null) {
                return;
            }

            for (int n = 0; n < AnimationTree.Count; n++) {
                AnimatableObject ani = AnimationTree[n];
                if (ani._refString == selectedEffectTreeParentItem.Name) {
                    for (int idx = 0; idx < ani._effectsList.Count; idx++) {
                        Effects effect = ani._effectsList[idx];
                        if (selectedEffectTreeItem.Name == effect._refString) {
                            isMovieDirty = 1;
                            ani._effectsList.Remove(effect);
                            selectedEffectTreeParentItem.Items.Remove(selectedEffectTreeItem);
                            return;
                        }
                    }
                }
            }
        }

            /// <summary>
            /// Records the effect node and its object node however the effect node becomes
            /// selected, for the same use as newChild_PreviewMouseDown.
            /// </summary>
            private void Effects_Selected(object sender, RoutedEventArgs e) {
                selectedEffectTreeItem = (TreeViewItem)sender;
                selectedEffectTreeParentItem = (TreeViewItem)(((TreeViewItem)sender).Parent);
            }

        // Ribbon code 
        private void FadeInCommand(object senderobj, ExecutedRoutedEventArgs e) {
        }

        private void FadeOutCommand(object senderobj, ExecutedRoutedEventArgs e) {
        }


        /// <summary>
        /// Lets the user pick a fill for a selected rectangle or ellipse, starting from the current
        /// fill. A SolidColorBrush prints as #AARRGGBB, and Substring(3) drops the # and the alpha,
        /// so #FFFF0000 becomes #FF0000 and opens fully opaque. Other selections start at black.
        /// Only a confirmed pick on a rectangle or ellipse changes anything.
        /// </summary>
        private void FillColorCommand(object senderobj, ExecutedRoutedEventArgs e) {
            ColorDialog cpd = new ColorDialog();

            if (selectedObject != null) {
                if (selectedObject.GetType().ToString() == "System.Windows.Shapes.Rectangle" ||
                    selectedObject.GetType().ToString() == "System.Windows.Shapes.Ellipse") {
                    string s = String.Format("#{0}", ((Shape)(selectedObject)).Fill.ToString().Substring(3));
                    cpd.CurrentColor = (Color)ColorConverter.ConvertFromString(s);
                } else {
                    cpd.CurrentColor = Colors.Black;
                }
            } else {
                cpd.CurrentColor = Colors.Black;
            }
            cpd.Owner = this;
            cpd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            bool? result = cpd.ShowDialog();

            if (result == true) {
                isDirty = 1;
                isMovieDirty = 1;

                if (selectedObject != null) {
                    if (selectedObject.GetType().ToString() == "System.Windows.Shapes.Rectangle" ||
                        selectedObject.GetType().ToString() == "System.Windows.Shapes.Ellipse") {
                        ((Shape)(selectedObject)).Fill = new SolidColorBrush(cpd.Color);
                    }
                }
            }
        }


        private void InsertAudioCommand(object senderobj, ExecutedRoutedEventArgs e) {
            isDirty = 1;
            isMovieDirty = 1;
        }
        private void InsertVideoCommand(object senderobj, ExecutedRoutedEventArgs e) {
            isDirty = 1;
            isMovieDirty = 1;
        }

        private ImageSource openFileDialog() {
            FileDialog fileDlg = new OpenFileDialog();
            fileDlg.Filter = "Image Files (*.png;*.jpg;*.gif;*.bmp)|*.png;*.jpg;*.gif;*.bmp";

            if (fileDlg.ShowDialog() == true) {
                isDirty = 1;
                isMovieDirty = 1;

                String path = fileDlg.FileName;
                Uri uri = new
                System.Uri(path, System.UriKind.RelativeOrAbsolute);
                BmpBitmapDecoder bbd = new BmpBitmapDecoder(uri,
                BitmapCreateOptions.PreservePixelFormat,
                BitmapCacheOption.Default);
                return bbd.Frames[0];



            }

            return null;
        }

        /// <summary>
        /// Resets the text ribbon to non-bold, non-italic, non-underlined Arial 24. updatingUI is
        /// set around the combo changes so their handlers do not write to the selected text box.
        /// </summary>
        private void clearTextProperties() {
            this.Bold.IsChecked = false;
            this.Italic.IsChecked = false;
            this.Underline.IsChecked = false;
            updatingUI = 1;
            this.fontComboBox.Text = "Arial";
            this.fontSizeComboBox.Text = "24";
            updatingUI = 0;
        }

        /// <summary>
        /// Toggles the image tool. Checking it clears the text settings and the other tool buttons;
        /// unchecking it returns to pointer mode.
        /// </summary>
        private void InsertImageCommand(object senderobj, ExecutedRoutedEventArgs e) {
            isDirty = 1;
            isMovieDirty = 1;

            if (Image.IsChecked == true) {
                clearTextProperties();
                Pointer.IsChecked = false;
                this.Text.IsChecked = false;
                SetCommand("Image");
            } else {
                this.Pointer.IsChecked = true;
                SetCommand("Pointer");
            }
        }

        /// <summary>
        /// Builds a detached copy of the selected text box, image, rectangle or ellipse and
        /// remembers its position; PasteCommand later adds this very object. Brushes, source and
        /// fonts are assigned rather than cloned, so the copy shares those objects with the
        /// original. Lines and other types are not copied and leave copyType as it was.
        /// </summary>
        private void CopyCommand(object senderobj, ExecutedRoutedEventArgs e) {
            if (selectedObject != null ) {
                if (selectedObject.GetType().ToString() == "Net.PelriNex.Studio.ValueObjects.TextBoxObject") {
                    isDirty = 1;
                    isMovieDirty = 1;
                    copyTextBox = new TextBoxObject();
                    copyTextBox.Background = null;
                    copyTextBox.BorderBrush = null;
                    copyTextBox.FontWeight = ((TextBoxObject)selectedObject).FontWeight;
                    copyTextBox.FontStyle = ((TextBoxObject)selectedObject).FontStyle;
                    copyTextBox.TextDecorations = ((TextBoxObject)selectedObject).TextDecorations;
                    copyTextBox.FontFamily = ((TextBoxObject)selectedObject).FontFamily;
                    copyTextBox.FontSize = ((TextBoxObject)selectedObject).FontSize;
                    copyTextBox.TextAlignment = ((TextBoxObject)selectedObject).TextAlignment;
                    copyTextBox.Foreground = ((TextBoxObject)selectedObject).Foreground;
                    copyTextBox.TextWrapping = TextWrapping.Wrap;
                    copyTextBox.Text = ((TextBoxObject)selectedObject).Text;
                    copyPoint = new Point();
                    copyPoint.X = Canvas.GetLeft(selectedObject);
                    copyPoint.Y = Canvas.GetTop(selectedObject);
                    copyTextBox.Width = ((TextBoxObject)selectedObject).Width;
                    copyTextBox.Height = ((TextBoxObject)selectedObject).Height;
                    copyType = "Net.PelriNex.Studio.ValueObjects.TextBoxObject";
                    return;
                }
                if (selectedObject.GetType().ToString() == "Net.PelriNex.Studio.ValueObjects.ImageObject") {
                    isDirty = 1;
                    isMovieDirty = 1;
                    copyImage = new ImageObject();
                    copyImage.Stretch = Stretch.Fill;
                    copyImage.Source = ((ImageObject)selectedObject).Source;
                    copyPoint = new Point();
                    copyPoint.X = Canvas.GetLeft(selectedObject);
                    copyPoint.Y = Canvas.GetTop(selectedObject);
                    copyImage.Width = ((ImageObject)selectedObject).Width;
                    copyImage.Height = ((ImageObject)selectedObject).Height;
                    copyType = "Net.PelriNex.Studio.ValueObjects.ImageObject";
                    return;
                }
                if (selectedObject.GetType().ToString() == "System.Windows.Shapes.Rectangle") {
                    isDirty = 1;
                    isMovieDirty = 1;
                    copyRectangle = new Rectangle();
                    copyRectangle.Stretch = Stretch.Fill;
                    copyRectangle.Fill = ((Rectangle)selectedObject).Fill;
                    copyRectangle.Stroke = ((Rectangle)selectedObject).Stroke;
                    copyPoint = new Point();
                    copyPoint.X = Canvas.GetLeft(selectedObject);
                    copyPoint.Y = Canvas.GetTop(selectedObject);
                    copyRectangle.Width = ((Rectangle)selectedObject).Width;
                    copyRectangle.Height = ((Rectangle)selectedObject).Height;
                    copyType = "System.Windows.Shapes.Rectangle";
                    return;
                }
                if (selectedObject.GetType().ToString() == "System.Windows.Shapes.Ellipse") {
                    isDirty = 1;
                    isMovieDirty = 1;
                    copyEllipse = new Ellipse();
                    copyEllipse.Stretch = Stretch.Fill;
                    copyEllipse.Fill = ((Ellipse)selectedObject).Fill;
                    copyEllipse.Stroke = ((Ellipse)selectedObject).Stroke;
                    copyPoint = new Point();
                    copyPoint.X = Canvas.GetLeft(selectedObject);
                    copyPoint.Y = Canvas.GetTop(selectedObject);
                    copyEllipse.Width = ((Ellipse)selectedObject).Width;
                    copyEllipse.Height = ((Ellipse)selectedObject).Height;
                    copyType = "System.Windows.Shapes.Ellipse";
                }
            }
        }

        private void CutCommand(object senderobj, ExecutedRoutedEventArgs e) {
            // Copy runs first, so the copy is taken while the element is still selected and still
            // on the canvas.
            CopyCommand(senderobj, e);
            DeleteCommand(senderobj, e);
        }

        /// <summary>
        /// Adds the pending copy to the canvas, gives it a new Uid and AnimationTree entry through
        /// addTreeItem, places it offset by its own size, and selects it. Example: an element
        /// copied at (100, 50) with a size of 80 by 40 appears at (180, 90). The AnimationTree copy
        /// is taken before the position is set; PlayCommand refreshes it from the canvas before
        /// playing. copyType is cleared, so each copy pastes once.
        /// </summary>
        private void PasteCommand(object senderobj, ExecutedRoutedEventArgs e) {
            if (copyType.Equals("")) {
                return;
            } else if (copyType.Equals("Net.PelriNex.Studio.ValueObjects.TextBoxObject")) {
                this.CanvasPage.Children.Add(copyTextBox);
                addTreeItem(copyTextBox);
                Canvas.SetLeft(copyTextBox, copyPoint.X + copyTextBox.Width);
                Canvas.SetTop(copyTextBox, copyPoint.Y + copyTextBox.Height);
                selectedObject = copyTextBox;
                SetCommand("Pointer");
                VectorButton.IsEnabled = true;
                this.Pointer.IsChecked = true;
                ClearAdorners();
                BoundingBox bb = new BoundingBox(copyTextBox, copyTextBox.GetType().ToString(), m_snapToGrid, m_snapSize);
                bb.ContextMenu = this.mainMenu;
                adornerList.Add(bb);
                adornerLayer.Add(bb);
                selectedObjects.Add(copyTextBox);
                CanvasPage.Cursor = Cursors.Arrow;
                copyType = "";
                // Only the text branch runs SetupObject after pasting.
                new SetupObject(this).Execute();
                return;
            } else if (copyType.Equals("Net.PelriNex.Studio.ValueObjects.ImageObject")) {
                this.CanvasPage.Children.Add(copyImage);
                addTreeItem(copyImage);
                Canvas.SetLeft(copyImage, copyPoint.X + copyImage.Width);
                Canvas.SetTop(copyImage, copyPoint.Y + copyImage.Height);
                selectedObject = copyImage;
                SetCommand("Pointer");
                VectorButton.IsEnabled = true;
                this.Pointer.IsChecked = true;
                ClearAdorners();
                BoundingBox bb = new BoundingBox(copyImage, copyImage.GetType().ToString(), m_snapToGrid, m_snapSize);
                bb.ContextMenu = this.mainMenu;
                adornerList.Add(bb);
                adornerLayer.Add(bb);
                selectedObjects.Add(copyImage);
                CanvasPage.Cursor = Cursors.Arrow;
                copyType = "";
                return;
            } else if (copyType.Equals("System.Windows.Shapes.Rectangle")) {
                this.CanvasPage.Children.Add(copyRectangle);
                addTreeItem(copyRectangle);
                Canvas.SetLeft(copyRectangle, copyPoint.X + copyRectangle.Width);
                Canvas.SetTop(copyRectangle, copyPoint.Y + copyRectangle.Height);
                selectedObject = copyRectangle;
                SetCommand("Pointer");
                VectorButton.IsEnabled = true;
                this.Pointer.IsChecked = true;
                ClearAdorners();
                BoundingBox bb = new BoundingBox(copyRectangle, copyRectangle.GetType().ToString(), m_snapToGrid, m_snapSize);
                bb.ContextMenu = this.mainMenu;
                adornerList.Add(bb);
                adornerLayer.Add(bb);
                selectedObjects.Add(copyRectangle);
                CanvasPage.Cursor = Cursors.Arrow;
                copyType = "";
                return;
            } else if (copyType.Equals("System.Windows.Shapes.Ellipse")) {
                this.CanvasPage.Children.Add(copyEllipse);
                addTreeItem(copyEllipse);
                Canvas.SetLeft(copyEllipse, copyPoint.X + copyEllipse.Width);
                Canvas.SetTop(copyEllipse, copyPoint.Y + copyEllipse.Height);
                selectedObject = copyEllipse;
                SetCommand("Pointer");
                VectorButton.IsEnabled = true;
                this.Pointer.IsChecked = true;
                ClearAdorners();
                BoundingBox bb = new BoundingBox(copyEllipse, copyEllipse.GetType().ToString(), m_snapToGrid, m_snapSize);
                bb.ContextMenu = this.mainMenu;
                adornerList.Add(bb);
                adornerLayer.Add(bb);
                selectedObjects.Add(copyEllipse);
                CanvasPage.Cursor = Cursors.Arrow;
                copyType = "";
            }
        }

        /// <summary>
        /// Toggles bold on a selected text box. Without one, the ribbon button is unchecked again
        /// and the tool is reset to pointer.
        /// </summary>
        private void BoldCommand(object senderobj, ExecutedRoutedEventArgs e) {
            if (selectedObject != null && selectedObject.GetType().ToString() == "Net.PelriNex.Studio.ValueObjects.TextBoxObject") {
                    isDirty = 1;
                    isMovieDirty = 1;
                    if (((TextBoxObject)(selectedObject)).FontWeight == FontWeights.Bold) {
                        ((TextBoxObject)(selectedObject)).FontWeight = FontWeights.Regular;
                    } else {
                        ((TextBoxObject)(selectedObject)).FontWeight = FontWeights.Bold;
                    }
                }
            else {
                this.Bold.IsChecked = false;
                SetCommand("Pointer");
            }
        }

        /// <summary>
        /// Same toggle for italic, with the same reset when no text box is selected.
        /// </summary>
        private void ItalicCommand(object senderobj, ExecutedRoutedEventArgs e) {
            if (selectedObject != null && selectedObject.GetType().ToString() == "Net.PelriNex.Studio.ValueObjects.TextBoxObject") {
                    isDirty = 1;
                    isMovieDirty = 1;
                    if (((TextBoxObject)(selectedObject)).FontStyle == FontStyles.Italic) {
                        ((TextBoxObject)(selectedObject)).FontStyle = FontStyles.Normal;
                    } else {
                        ((TextBoxObject)(selectedObject)).FontStyle = FontStyles.Italic;
                    }
                }
            else {
                this.Italic.IsChecked = false;
                SetCommand("Pointer");
            }
        }

        /// <summary>
        /// Same toggle for underline; removing the underline sets TextDecorations to null.
        /// </summary>
        private void UnderlineCommand(object senderobj, ExecutedRoutedEventArgs e) {
            if (selectedObject != null && selectedObject.GetType().ToString() == "Net.PelriNex.Studio.ValueObjects.TextBoxObject") {
                    isDirty = 1;
                    isMovieDirty = 1;
                    if (((TextBoxObject)(selectedObject)).TextDecorations == TextDecorations.Underline) {
                        ((TextBoxObject)(selectedObject)).TextDecorations = null;
                    } else {
                        ((TextBoxObject)(selectedObject)).TextDecorations = TextDecorations.Underline;
                    }
            } else {
                this.Underline.IsChecked = false;
                SetCommand("Pointer");
            }
        }

        private void FillCommand(object senderobj, ExecutedRoutedEventArgs e) {
            isDirty = 1;
            isMovieDirty = 1;
        }

        /// <summary>
        /// Colour picker for a selected text box's foreground, starting from its current colour in
        /// the same way as FillColorCommand; other selections start at black.
        /// </summary>
        private void TextColorCommand(object senderobj, ExecutedRoutedEventArgs e) {
            ColorDialog cpd = new ColorDialog();
            
            if (selectedObject != null && selectedObject.GetType().ToString() == "Net.PelriNex.Studio.ValueObjects.TextBoxObject") {
                string s = String.Format("#{0}", ((TextBoxObject)(selectedObject)).Foreground.ToString().Substring(3));
                cpd.CurrentColor = (Color)ColorConverter.ConvertFromString(s);
            } else {
                cpd.CurrentColor = Colors.Black;
            }
            cpd.Owner = this;
            cpd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            bool? result = cpd.ShowDialog();

            if (result == true) {
                isDirty = 1;
                isMovieDirty = 1;

                if (selectedObject != null && selectedObject.GetType().ToString() == "Net.PelriNex.Studio.ValueObjects.TextBoxObject") {
                    ((TextBoxObject)(selectedObject)).Foreground = new SolidColorBrush(cpd.Color);
                }
            }
        }

        /// <summary>
        /// The alignment commands set TextAlignment on a selected text box and mark both dirty
        /// flags; other selections are ignored.
        /// </summary>
        private void LeftCommand(object senderobj, ExecutedRoutedEventArgs e) {
            if (selectedObject != null && selectedObject.GetType().ToString() == "Net.PelriNex.Studio.ValueObjects.TextBoxObject") {
                isDirty = 1;
                isMovieDirty = 1;
                ((TextBoxObject)(selectedObject)).TextAlignment = TextAlignment.Left;
            }
        }

        private void RightCommand(object senderobj, ExecutedRoutedEventArgs e) {
            if (selectedObject != null && selectedObject.GetType().ToString() == "Net.PelriNex.Studio.ValueObjects.TextBoxObject") {
                isDirty = 1;
                isMovieDirty = 1;
                ((TextBoxObject)(selectedObject)).TextAlignment = TextAlignment.Right;
            }
        }

        private void CenterCommand(object senderobj, ExecutedRoutedEventArgs e) {
            if (selectedObject != null && selectedObject.GetType().ToString() == "Net.PelriNex.Studio.ValueObjects.TextBoxObject") {
                isDirty = 1;
                isMovieDirty = 1;
                ((TextBoxObject)(selectedObject)).TextAlignment = TextAlignment.Center;
            }
        }

        /// <summary>
        /// Checking Pointer switches off the text and image toggles and enables VectorButton.
        /// Unchecking it is undone, so the pointer button stays checked.
        /// </summary>
        private void PointerCommand(object senderobj, ExecutedRoutedEventArgs e) {
            if (Pointer.IsChecked == true) {
                this.Text.IsChecked = false;
                this.Image.IsChecked = false;
                this.VectorButton.IsEnabled = true;
                CanvasPage.Cursor = Cursors.Arrow;
                SetCommand("Pointer");
            } else {
                this.Pointer.IsChecked = true;
                SetCommand("Pointer");
            }
        }

        /// <summary>
        /// Unchecks the text, image and pointer toggles and resets the text settings. The tool name
        /// is left for the shape commands to set.
        /// </summary>
        private void VectorCommand(object senderobj, ExecutedRoutedEventArgs e) {
            clearTextProperties();
            this.Text.IsChecked = false;
            this.Image.IsChecked = false;
            this.Pointer.IsChecked = false;
        }

        /// <summary>
        /// Toggle for the text tool, working like InsertImageCommand.
        /// </summary>
        private void TextCommand(object senderobj, ExecutedRoutedEventArgs e) {
            if (Text.IsChecked == true) {
                this.Pointer.IsChecked = false;
                this.Image.IsChecked = false;
                SetCommand("Text");
            } else {
                this.Pointer.IsChecked = true;
                SetCommand("Pointer");
            }
        }

        /// <summary>
        /// Offers to save when the project is dirty, then shuts the application down whatever the
        /// answer.
        /// </summary>
        private void ExitCommand(object senderobj, ExecutedRoutedEventArgs e) {
            if (isDirty == 1) {
                MessageBoxResult result = MessageBox.Show("Do you want to save the Current Project?", "", MessageBoxButton.YesNo);
                if (result == MessageBoxResult.Yes) {
                    new ProjectFileSaveDialogAction(this).Execute();
                }
            }

            Application.Current.Shutdown();
        }

        /// <summary>
        /// Starts an empty 600 by 400 project. The fixed page, border and canvas are replaced with
        /// new objects and placed in the scroll viewer. The tree and AnimationTree are cleared, and
        /// a built player is closed. uniqueID is not reset, so new names continue the sequence.
        /// </summary>
        private void NewCommand(object senderobj, ExecutedRoutedEventArgs e) {
            if (isDirty == 1) {
                MessageBoxResult result = MessageBox.Show("Do you want to save the Current Project?", "", MessageBoxButton.YesNo);
                if (result == MessageBoxResult.Yes) {
                    new ProjectFileSaveDialogAction(this).Execute();
                }
            }

            fixedPage = new FixedPage();
            fixedPage.Width = 600;
            fixedPage.Height = 400;
            resetTree();
            backgroundBrush = null;
            backgroundImageSrc = null;

            BorderGridlines.Background = null;
            fixedPage.Background = new SolidColorBrush(Colors.White);
            m_displayGrid = 0;
            displayGrid.IsChecked = false;

            CanvasPage = new Canvas();
            CanvasPage.Background = new SolidColorBrush(Colors.Transparent);

            BorderGridlines = new Border();
            CanvasPage.Width = 600;
            CanvasPage.Height = 400;
            fixedPage.Children.Add(BorderGridlines);
           
            BorderGridlines.Child = CanvasPage;

                mainScrollViewer.Content = fixedPage;

            AnimationTree.Clear();

            if (isPlayerBuilt) {
                isPlayerBuilt = false;
                _timeLineController.Stop();
                // The next Play builds a new window, so this one is closed rather than left
                // hidden, where it would cancel its own closing and keep the application running.
                playWindow.Closing -= new System.ComponentModel.CancelEventHandler(PlayWindowClose);
                playWindow.Close();
                playWindow = null;
            }

            isMovieDirty = 1;
        }

        private void SaveAsCommand(object senderobj, ExecutedRoutedEventArgs e) {
            new ProjectFileSaveDialogAction(this).Execute();
        }

        private void CloseCommand(object senderobj, ExecutedRoutedEventArgs e) {
        }

        #endregion

        private void Pointer_Checked(object senderobj, RoutedEventArgs e) {
            System.Diagnostics.Debug.WriteLine("PointerChecked");
        }

        /// <summary>
        /// Activates the Effects contextual ribbon tab for any item except the first.
        /// </summary>
        private void Effects_SelectionChanged(object senderobj, SelectionChangedEventArgs e) {

            // Use the Selection Changed to control the Ribbon Tab

            ComboBox thebox = (ComboBox)e.OriginalSource;
            if (thebox.SelectedIndex != 0) {
                if (EffectsContextual != null) {
                    EffectsContextual.IsActive = true;
                }
            } else {
                if (EffectsContextual != null) {
                    EffectsContextual.IsActive = false;
                }
            }
        }

        /// <summary>
        /// When updatingUI is 1, the combo is being filled from the selected object or reset, so
        /// writing the value back is skipped. The dirty flags are set before that check.
        /// </summary>
        private void fontComboBox_SelectionChanged(object senderobj, SelectionChangedEventArgs e) {
            if (selectedObject != null && selectedObject.GetType().ToString() == "Net.PelriNex.Studio.ValueObjects.TextBoxObject") {
                isDirty = 1;
                isMovieDirty = 1;
                if (updatingUI == 1)
                    return;

                // The selected item is a RibbonComboBoxItem whose Content text names the font.
                // Focus goes back to the text box afterwards.
                RibbonComboBoxItem cb = (RibbonComboBoxItem)fontComboBox.SelectedValue;
                ((TextBoxObject)(selectedObject)).FontFamily = new FontFamily(cb.Content.ToString());
                ((TextBoxObject)(selectedObject)).Focus();

            }
        }

        private void fontSizeComboBox_SelectionChanged(object senderobj, SelectionChangedEventArgs e) {
            if ( selectedObject != null  && selectedObject.GetType().ToString() == "Net.PelriNex.Studio.ValueObjects.TextBoxObject") {
                isDirty = 1;
                isMovieDirty = 1;
                if ( updatingUI == 1)
                    return;

                // The parsed number is assigned to FontSize without conversion. If the item text
                // does not parse, the size stays as it was.
                double sizeInPoints = 8;
                RibbonComboBoxItem cb = (RibbonComboBoxItem)fontSizeComboBox.SelectedValue;

                if (double.TryParse(cb.Content.ToString(), out sizeInPoints)) {
                    ((TextBoxObject)(selectedObject)).FontSize = sizeInPoints;
                }

               ((TextBoxObject)(selectedObject)).Focus();
            }
        }

        /// <summary>
        /// Boxes are cleared first because each BoundingBox takes the snap flag when it is created.
        /// The new setting applies from the next selection onward.
        /// </summary>
        private void SnapToGridCommand(object senderobj, ExecutedRoutedEventArgs e) {
            ClearAdorners();
            if (snapToGrid.IsChecked == true) {
                m_snapToGrid = 1;
            } else {
                m_snapToGrid = 0;
            }
        }

        /// <summary>
        /// After the action runs, the grid-size combo is enabled only while m_displayGrid is
        /// nonzero.
        /// </summary>
        private void DisplayGridCommand(object senderobj, ExecutedRoutedEventArgs e) {
            new DisplayGridAction(this).Execute();
            if (m_displayGrid == 0) {
                this.GridSizeCombo.IsEnabled = false;
            } else {
                this.GridSizeCombo.IsEnabled = true;
            }
        }

        private void CreateXAPCommand(object senderobj, ExecutedRoutedEventArgs e) {
            new ProjectFileCreateXAPDialogAction( this ).Execute();
        }

        /// <summary>
        /// Each zoom action is created on first use, and the same instance is reused afterwards.
        /// </summary>
        private void ZoomInCommand(object senderobj, ExecutedRoutedEventArgs e) {
            if (this.zoomInAction == null) {
                this.zoomInAction = new ZoomInAction(this);
            }
            this.zoomInAction.Execute();
        }

        private void ZoomOutCommand(object senderobj, ExecutedRoutedEventArgs e) {
            if (this.zoomOutAction == null) {
                this.zoomOutAction = new ZoomOutAction(this);
            }
            this.zoomOutAction.Execute();
        }

        private void ZoomStandardCommand(object senderobj, ExecutedRoutedEventArgs e) {
            if (this.zoomStandardAction == null) {
                this.zoomStandardAction = new ZoomStandardAction(this);
            }
            this.zoomStandardAction.Execute();
        }

        /// <summary>
        /// Shape commands deselect, set the tool and show the cross cursor. VectorButton stays
        /// disabled until a shape is drawn or pointer mode is chosen.
        /// </summary>
        private void CircleCommand(object senderobj, ExecutedRoutedEventArgs e) {
            deSelectAll.Execute();
            SetCommand("Ellipse");
            CanvasPage.Cursor = Cursors.Cross;
            this.VectorButton.IsEnabled = false;
        }

        private void RectangleCommand(object senderobj, ExecutedRoutedEventArgs e) {
            deSelectAll.Execute();
            SetCommand("Rectangle");
            CanvasPage.Cursor = Cursors.Cross;
            this.VectorButton.IsEnabled = false;
        }

        private void LineCommand(object senderobj, ExecutedRoutedEventArgs e) {
            System.Diagnostics.Debug.WriteLine("Here");
            deSelectAll.Execute();
            SetCommand("Line");
            CanvasPage.Cursor = Cursors.Cross;
            this.VectorButton.IsEnabled = false;
        }
        /// <summary>
        /// Index of the grid-size combo, 5 at start-up; the snap step is this value plus 5.
        /// </summary>
        public int GridSize {
            get;
            set;
        }

        /// <summary>
        /// Removes the selected element from the canvas, then removes its tree node and
        /// AnimationTree entry, both matched by its Uid, and returns to pointer mode.
        /// </summary>
        private void DeleteCommand(object senderobj, ExecutedRoutedEventArgs e) {
            if (selectedObject != null) {
                isDirty = 1;
                isMovieDirty = 1;
                CanvasPage.Children.Remove(selectedObject);
                deleteTreeItem(selectedObject);


                deSelectAll.Execute();
                Pointer.IsChecked = true;
                SetCommand("Pointer");
            }
        }

        // this is for SHAPE outline
        private void OutlineCommand(object sender, ExecutedRoutedEventArgs e) {
            // Stroke colour picker for a rectangle or ellipse, read the same way as in
            // FillColorCommand; a shape with no stroke starts at black.
            ColorDialog cpd = new ColorDialog();

            if (selectedObject != null) {
                if (selectedObject.GetType().ToString() == "System.Windows.Shapes.Rectangle" ||
                    selectedObject.GetType().ToString() == "System.Windows.Shapes.Ellipse") {
                    if (((Shape)(selectedObject)).Stroke != null) {
                        string s = String.Format("#{0}", ((Shape)(selectedObject)).Stroke.ToString().Substring(3));
                        cpd.CurrentColor = (Color)ColorConverter.ConvertFromString(s);
                    } else {
                        cpd.CurrentColor = Colors.Black;
                    }
                } else {
                    cpd.CurrentColor = Colors.Black;
                }
            } else {
                cpd.CurrentColor = Colors.Black;
            }
            cpd.Owner = this;
            cpd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            bool? result = cpd.ShowDialog();

            if (result == true) {
                isDirty = 1;
                isMovieDirty = 1;

                if (selectedObject != null) {
                    if (selectedObject.GetType().ToString() == "System.Windows.Shapes.Rectangle" ||
                        selectedObject.GetType().ToString() == "System.Windows.Shapes.Ellipse") {
                        ((Shape)(selectedObject)).Stroke = new SolidColorBrush(cpd.Color);
                    }
                }
            }
        }

        private void fontColorComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {

        }

        /// <summary>
        /// Opens the modal canvas-size dialog with the current size. Both dirty flags are set
        /// before it opens, whatever the dialog then does.
        /// </summary>
        private void CanvasCommand(object sender, ExecutedRoutedEventArgs e) {
            isDirty = 1;
            isMovieDirty = 1;

            CanvasDialog cd = new CanvasDialog(this);
            cd.Owner = this;
            cd.setHeight(CanvasPage.Height);
            cd.setWidth(CanvasPage.Width);
            cd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            cd.ShowDialog();
        }

        private void EffectsCommand(object sender, ExecutedRoutedEventArgs e) {

            // An effect needs an element to copy and attach to, so without a selection only a
            // message is shown.
            if (selectedObject == null) {
                MessageBox.Show("No object is selected for an effect to be applied.");
                return;
            }
            
            this.DisplayPreviewWindow("","AddEffect");
        }
    }
}
