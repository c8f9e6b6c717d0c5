/*
 * Animates WPF elements on a clipped canvas by stepping numeric values once per DispatcherTimer
 * tick. Start picks a source mode. InitializeParameters sizes the canvas, builds the timer and, in
 * preview mode, fills _initialChildren. CreateDuplicateTreeFromInitial copies those elements and
 * effects into _mainChildren, and CalcFirstScene gives each effect a start value and a per-tick
 * increment and queues the copies for adding. On every tick CalcNextScene advances _currentTime
 * and adds increments to active effects, then DrawNextFrame applies queued canvas adds and writes
 * the values to position, opacity, transforms or brushes. Only the copies are animated, so Reset
 * and SimulatePlayTo can rebuild from the untouched source list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Markup;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace Animaton {
    public partial class TimeLineController : UserControl {
        /// <summary>
        /// Frames per second. InitializeParameters turns it into the timer interval by integer
        /// truncation, so 40 gives 1000 / 40 = 25 ms, while 30 gives (int)33.3 = 33 ms and a real
        /// rate of about 30.3 frames per second.
        /// </summary>
        public int FRAMERATE = 40;              //total 1,000,000 microseconds / frame seconds
        /// <summary>
        /// Compared as an exact string once _currentTime passes _endTime. "Normal" freezes the last
        /// drawn frame, and "Repeat" rebuilds and restarts through Reset. Any other value skips
        /// both branches, so ticks keep counting and drawing with no effect active.
        /// </summary>
        public string _playmode = "Repeat";     //Normal, Repeat

        /// <summary>
        /// Sets the canvas width and the clip width, and is the off-screen x that a right entry
        /// starts from and a left exit ends at.
        /// </summary>
        public int _movieWidth = 400;           //width of displayed movie
        /// <summary>
        /// Plays the same roles as _movieWidth on the vertical axis: canvas height, clip height,
        /// the start of a bottom entry and the end of a top exit.
        /// </summary>
        public int _movieHeight=300;			//height of displayed movie
        
        //basic parameters
        public double _currentTime;				//time in logical second, but is just a counter to count number of frames
        /// <summary>
        /// Set to 1.0 by InitializeParameters, so one tick is one unit of effect time and start
        /// times and durations are counted in ticks. Before InitializeParameters runs it is 0, and
        /// SimulatePlayTo could then never advance toward its target.
        /// </summary>
        public double _timeIncrement;			//increment to _currentTime for each frame
        /// <summary>
        /// Timer interval in whole milliseconds, derived from FRAMERATE; a FRAMERATE above 1000
        /// truncates it to 0.
        /// </summary>
        public int _timerinc;

        //used for preview only
        public string _previewString = "";                  //empty means it is being played from the complete tree
        /// <summary>
        /// Counted in ticks. With _timeIncrement at 1.0 the default 40 runs for 40 ticks, which is
        /// one second at the default 25 ms interval.
        /// </summary>
        public double _previewDuration = 40; 		//duration of time in counter seconds, figure out time increment from there
        /// <summary>
        /// Stored as the element's _type. The drawing code casts the element by this name, so it
        /// must match the element's real class or those casts throw.
        /// </summary>
        public string _previewObjectType = "TextBlock";     //type of object to use for preview: "TextBlock", "Image", "Shape"
        /// <summary>
        /// Copied to each effect's param5 and compared case-sensitively against "Center",
        /// "TopRight" and the other names in SetScaleTransformPoint and SetRotateTransformPoint.
        /// Any other value, lowercase forms included, anchors the transform at the top-left corner.
        /// </summary>
        public string _previewParam5 = "";          //for determining center for scale and rotate transforms: center, left, right, top, bottom
        /// <summary>
        /// Copied into the effect's effectsType in preview mode. The edge slides branch only on
        /// "Entry" or "Exit" and compute nothing for any other value.
        /// </summary>
        public string _previewEffectsType = "Entry";    //effects: entry or exit

        /// <summary>
        /// Source list that playback never changes. Each restart copies it again, so an animation
        /// replays from the same start values.
        /// </summary>
        public List<AnimatableObject> _initialChildren = new List<AnimatableObject>();    //if one animation is to be previewed, this list contains one object, else this list contains one or more objects
        /// <summary>
        /// Rebuilt by CreateDuplicateTreeFromInitial. CalcFirstScene, CalcNextScene and
        /// DrawNextFrame read and change only these copies.
        /// </summary>
        public List<AnimatableObject> _mainChildren = new List<AnimatableObject>();      //copy from the initial children to be rendered in real time - this list is the main list to be added to canvas
        

        //dispatch timer
        private DispatcherTimer dispatchtimer;  //for calling the function at every frame

        /// <summary>
        /// Compared with _currentTime by strict greater-than in CalcNextScene and DrawNextFrame, so
        /// a tick exactly equal to it still plays.
        /// </summary>
        public double _endTime;                 //keeps the largest (startTime + duration) from all objects - need to know to stop timer
        public bool hasReset = false;

        //for next frame add/remove
        private List<UIElement> _nextFrameAddRemoveList = new List<UIElement>();
        /// <summary>
        /// Kept parallel to _nextFrameAddRemoveList: the entry at the same index says what to do
        /// with that element, so both lists are appended and cleared together.
        /// </summary>
        private List<int> _nextFrameAddRemoveOperation = new List<int>();     //0 - remove, 1 - add //operation is done before anything else at next frame

        //--------------------------------------
        public UIElement _previewObject;                  //can be received from outside, used for preview only
        public double _previewParam1;             //parameter 1: can be changed state value or logical value depending on ToCurrent or FromCurrent for transformation types
        /// <summary>
        /// Second preview parameter: the target y for SlideFromCurrentLocation, the start y for
        /// SlideToCurrentLocation, the vertical factor for the scales and the green channel for the
        /// color changes.
        /// </summary>
        public double _previewParam2;
        /// <summary>
        /// Third preview parameter, read only by the color effects, as the blue channel.
        /// </summary>
        public double _previewParam3;
        /// <summary>
        /// Fourth preview parameter, read only by the color effects, as the alpha channel.
        /// </summary>
        public double _previewParam4;

        /// <summary>
        /// Start sets exactly one of these three flags. Only this flag and _useAnimationTree select
        /// a source step in InitializeParameters.
        /// </summary>
        public bool _usePreviewParam;
        public bool _useAnimationTree;
        public bool _useXapXML;


        /// <summary>
        /// Loop bound for building _initialChildren; InitializeParameters_TranslateFromLocal sets
        /// it to 1.
        /// </summary>
        public int _numInitialChildren = 1;
        /// <summary>
        /// Used as the loop bound by CalcFirstScene, CalcNextScene and DrawNextFrame instead of
        /// _mainChildren.Count, so it must equal that count. CreateDuplicateTreeFromInitial keeps
        /// it in step.
        /// </summary>
        public int _numMainChildren = 1;

        //--------------------------------------------
        //main display element
        public TimeLineController() {
            // Creates the XAML-declared parts, including mainCanvas and mainClipper, which
            // InitializeParameters sizes and every draw step writes to.
            InitializeComponent();
        }
        
        //InitializeParameters
        //init parameters based on what is passed in from the page
        public void InitializeParameters() {
            //compute initial values
            _timeIncrement = 1.0;
            _timerinc = (int)(1000.0 / FRAMERATE);

            //set clipping of the main canvas
            mainCanvas.Width = _movieWidth;
            mainCanvas.Height = _movieHeight;
            // The clip matches the canvas, so elements parked off-canvas by the entry slides, such
            // as at x = -Width or y = _movieHeight, stay hidden until they move in.
            Rect rectangle = new Rect(0, 0, _movieWidth, _movieHeight);
            mainClipper.Rect = rectangle;

            //create the dispatch timer
            // A timer from an earlier Start is stopped first, so frames advance once per tick and
            // Stop detaches the only handler.
            if (dispatchtimer != null) {
                dispatchtimer.Stop();
            }
            // Ticks run on the UI dispatcher, so none can fire before Start returns. By then
            // RenderFrame is attached and the first scene is built.
            dispatchtimer = new DispatcherTimer();                          //create timer
            // The constructor takes days, hours, minutes, seconds and milliseconds, which gives 25
            // ms at the default rate.
            dispatchtimer.Interval = new TimeSpan(0, 0, 0, 0, _timerinc);   //set update interval

            //start timer
            dispatchtimer.Start();                                          //start the timer

            // The source step must run before DetermineEndTime, which reads the list it fills. In
            // XAP mode neither branch runs, and _initialChildren keeps whatever an earlier call
            // left in it.
            if (_usePreviewParam) {
                InitializeParameters_TranslateFromLocal(_previewString);       //for preview only - if string is empty then for test
            }
            else if (_useAnimationTree) {
                // Its body is empty, so in editor mode _initialChildren is used as the caller or
                // an earlier run left it.
                InitializeParameters_TranslateFromEditor();                 //for editor
            }

            // Computed from _initialChildren. The copies carry the same start times and durations,
            // so the same end applies to them.
            _endTime = DetermineEndTime();
        }

        //DetermineEndTime
        //compute end time from initial children
        public double DetermineEndTime() {
            // Starts at 0, so an empty child list or an empty effect list gives an end time of 0.
            // Playback then stops or repeats on the first tick, because time 1 already exceeds it.
            double endtime = 0;
            for (int i = 0; i < _initialChildren.Count; i++) {
                AnimatableObject obj = _initialChildren[i];
                for (int j = 0; j < obj._effectsList.Count; j++) {
                    Effects eff = obj._effectsList[j];
                    // The largest MaxFinalTime over all effects of all children wins; if two
                    // effects report 41 and 60, the result is 60.
                    if (endtime < eff.MaxFinalTime()) {
                        endtime = eff.MaxFinalTime();
                    }
                }
            }
            return endtime;
        }
        
        //InitializeParameters_TranslateFromEditor
        public void InitializeParameters_TranslateFromEditor() {
        }

        //CreateDuplicateTreeFromInitial
        //creates a duplicate copy from the initial children and stores in _mainChildren
        //use this during initial and each reset time
        public void CreateDuplicateTreeFromInitial() {
            // Clearing drops the old copies, but any of their elements already on mainCanvas stay
            // there until DrawFirstFrame clears the canvas.
            _mainChildren.Clear();
            for (int i = 0; i < _initialChildren.Count; i++) {
                AnimatableObject obj = _initialChildren[i];

                // Each copy starts with an empty _refString and a new Effects list, so values
                // computed during one run are not carried into the next.
                AnimatableObject dupobj = new AnimatableObject();
                dupobj._refString = "";
                dupobj._type = obj._type;
                // A new element instance, so animating it leaves the source element's position,
                // opacity, transform and brush untouched.
                dupobj._element = DuplicateElement(obj._element);
                dupobj._effectsList = new List<Effects>();
                _mainChildren.Add(dupobj);

                // Only the configuration fields are copied. The logical start, finish, value and
                // increment fields come from the new Effects instance and are filled in by
                // CalcFirstScene.
                for (int j = 0; j < obj._effectsList.Count; j++) {
                    Effects eff = obj._effectsList[j];
                    Effects dupeff = new Effects();
                    
                    //param1-7
                    //startTime, duration
                    //effectsType, effectsName
                    //class and property
                    //copy 
                    dupeff.param1 = eff.param1;
                    dupeff.param2 = eff.param2;
                    dupeff.param3 = eff.param3;
                    dupeff.param4 = eff.param4;
                    dupeff.param5 = eff.param5;
                    dupeff.param6 = eff.param6;
                    dupeff.param7 = eff.param7;
                    dupeff.startTime = eff.startTime;
                    dupeff.duration = eff.duration;
                    dupeff.effectsName = eff.effectsName;
                    dupeff.effectsType = eff.effectsType;
                    dupeff._class = eff._class;
                    dupeff._classProperty = eff._classProperty;

                    dupobj._effectsList.Add(dupeff);
                }

            }
            // Keeps the loop bound used by the per-frame methods equal to the new list length.
            _numMainChildren = _mainChildren.Count;
        }

        //DuplicateElement
        //param is the element to be duplicated
        public UIElement DuplicateElement(UIElement element) {
            // XamlWriter serialises the element's current property values, including the attached
            // Canvas.Left and Canvas.Top that CalcFirstScene reads. XamlReader.Parse then builds a
            // new, parentless tree that can be added to mainCanvas. Event handlers are not carried
            // over.
            string XamlOfElement = XamlWriter.Save(element);
            return (UIElement)XamlReader.Parse(XamlOfElement);
        }

        //InitializeParameters_TranslateFromXML
        public void InitializeParameters_TranslateFromXML() { 

        }

        //InitializeParameters_TranslateFromLocal
        //generates list with hard-coded values for initial testing
        //this is the default depending on the effect string passed in
        public void InitializeParameters_TranslateFromLocal(string effectString) {
            
            // One effect per element. With _numInitialChildren also set to 1, this builds a single
            // element with a single effect.
            int numCount = 1;
            _numInitialChildren = 1;
            // The list is rebuilt from scratch, so repeated Start calls do not stack preview
            // elements.
            _initialChildren.Clear();

            for (int i = 0; i < _numInitialChildren; i++) {                     //for each displayed element

                AnimatableObject curObject = new AnimatableObject();

                // A caller-supplied element is used as given, apart from being placed at
                // (120,120). Its _type comes from _previewObjectType.
                if (_previewObject != null) {
                    curObject._element = _previewObject;
                    Canvas.SetLeft(curObject._element, 120);
                    Canvas.SetTop(curObject._element, 120);
                    curObject._type = _previewObjectType;
                }
                else {
                    // Fallback sample element: bold Verdana text of size 30 reading "Hello".
                    curObject._element = new TextBlock();
                    curObject._type = "TextBlock";
                    ((TextBlock)curObject._element).Text = "Hello";
                    ((TextBlock)curObject._element).FontFamily = new FontFamily("Verdana");
                    ((TextBlock)curObject._element).FontSize = 30;
                    ((TextBlock)curObject._element).FontWeight = FontWeights.Bold;
                    // The entry slides and the transform anchors read Width and Height, which an
                    // auto-sized text leaves NaN, so the text is given the size it measures to.
                    curObject._element.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    ((TextBlock)curObject._element).Width = curObject._element.DesiredSize.Width;
                    ((TextBlock)curObject._element).Height = curObject._element.DesiredSize.Height;
                    // Both the supplied and the fallback element rest at (120,120). The
                    // CurrentLocation slides and the entry slides treat that point as home.
                    Canvas.SetLeft(curObject._element, 120);
                    Canvas.SetTop(curObject._element, 120);
                
                }

                for (int j = 0; j < numCount; j++) {                                //for each effects the element performs
                    // Every effect built here starts at tick 1 and runs 40 ticks, unless preview
                    // parameters override the duration.
                    Effects curEffects = new Effects();
                    curEffects.effectsName = effectString;
                    curEffects.effectsType = "Entry";
                    curEffects.startTime = 1;
                    curEffects.duration = 40;

                    // Preview parameters replace the hard-coded sample values below entirely;
                    // param6 and param7 are not set here.
                    if (_usePreviewParam) {
                        curEffects.param1 = _previewParam1;
                        curEffects.param2 = _previewParam2;
                        curEffects.param3 = _previewParam3;
                        curEffects.param4 = _previewParam4;
                        curEffects.param5 = _previewParam5;
                        curEffects.duration = _previewDuration;
                        curEffects.effectsType = _previewEffectsType;
                        // An empty effect name in preview mode falls back to a visible default: a
                        // 3x scale from normal size.
                        if (effectString == "") {
                            curEffects.effectsName = "ScaleFromCurrentSize";
                            curEffects.param1 = 3.0;
                            curEffects.param2 = 3.0;
                        }
                    }
                    else {
                        // Without preview parameters the effect gets fixed sample values: canvas
                        // pixels for slides, an opacity for fades, scale factors, an angle in
                        // degrees, or R, G, B, A for colors. The edge slides and the plain fades
                        // need none.
                        if (effectString == "SlideFromCurrentLocation") {
                            // With the element resting at (120,120), this slides it to (150,200):
                            // 30 right and 80 down over 40 ticks.
                            curEffects.param1 = 150;
                            curEffects.param2 = 200;
                        }
                        else if (effectString == "SlideToCurrentLocation") {
                            // Start point for the slide back home. From (200,150) to (120,120)
                            // over 40 ticks is -2 and -0.75 per tick.
                            curEffects.param1 = 200;
                            curEffects.param2 = 150;
                        }
                        else if (effectString == "SlideFromLeft") {
                        }
                        else if (effectString == "SlideFromRight") {
                        }
                        else if (effectString == "SlideFromTop") {
                        }
                        else if (effectString == "SlideFromBottom") {
                        }
                        else if (effectString == "FadeIn") {
                        }
                        else if (effectString == "FadeOut") {
                        }
                        else if (effectString == "FadeToCurrentOpacity") {
                            // Opacity to start from before fading toward the element's own
                            // opacity.
                            curEffects.param1 = 0.4;
                        }
                        else if (effectString == "FadeFromCurrentOpacity") {
                            // Opacity to end at when fading away from the element's own opacity.
                            curEffects.param1 = 0.4;
                        }
                        else if (effectString == "ScaleFromCurrentSize") {
                            // Grows from 1x to 3x, (3 - 1) / 40 = 0.05 per tick.
                            curEffects.param1 = 3;
                            curEffects.param2 = 3;
                        }
                        else if (effectString == "ScaleToCurrentSize") {
                            // Shrinks from 3x back to 1x, -0.05 per tick.
                            curEffects.param1 = 3;
                            curEffects.param2 = 3;
                        }
                        else if (effectString == "RotateToCurrentAngle") {
                            // Starts at -90 degrees and turns to 0, (0 + 90) / 40 = 2.25 degrees
                            // per tick.
                            curEffects.param1 = -90;
                        }
                        else if (effectString == "RotateFromCurrentAngle") {
                            // Turns from 0 to -90 degrees, -2.25 per tick.
                            curEffects.param1 = -90;
                        }
                        else if (effectString == "ChangeToCurrentColor") {
                            // Starting color channels. Each is later cast to byte, so the values
                            // stay within 0 to 255.
                            curEffects.param1 = 255;    //R
                            curEffects.param2 = 50;     //G
                            curEffects.param3 = 50;     //B
                            curEffects.param4 = 255;    //A
                        }
                        else if (effectString == "ChangeFromCurrentColor") {
                            // End color for the change away from the element's own brush color.
                            curEffects.param1 = 255;    //R
                            curEffects.param2 = 50;     //G
                            curEffects.param3 = 50;     //B
                            curEffects.param4 = 255;    //A
                        }
                    }

                    curObject._effectsList.Add(curEffects);
                }

                _initialChildren.Add(curObject);
            }
        }

        //RenderFrame
        //handles calculation and rendering of each frame
        private void RenderFrame(object sender, EventArgs e) {
            // Calculation must come before drawing: CalcNextScene may call Reset at the end of a
            // repeat, and DrawNextFrame then works from that fresh state.
            CalcNextScene(false);
            DrawNextFrame();
        }
        
        //CalcFirstScene - position shapes, textboxes and images for first scene, stateToLogical, etc
        public void CalcFirstScene(bool isReset) {
            // Time restarts at 0. The first tick takes it to 1, which is not after a start time of
            // 1, so effects starting at 1 first move on tick 2.
            _currentTime = 0;
            // Pending operations from an earlier run are dropped, so the canvas is rebuilt only
            // from the adds queued at the end of this loop.
            _nextFrameAddRemoveList.Clear();
            _nextFrameAddRemoveOperation.Clear();
            for (int i = 0; i < _numMainChildren; i++) { 
                AnimatableObject curObject = _mainChildren[i];

                int numEffects = curObject._effectsList.Count;

                for (int j = 0; j < numEffects; j++) {
                    Effects eff = curObject._effectsList[j];
                    // Each branch reads the element's current state unless isReset keeps an
                    // earlier capture. It then sets the start value and the per-tick increment
                    // (end - start) / duration. A zero duration gives infinite or NaN increments,
                    // but its window is empty, so they are never applied.
                    if (eff.effectsName == "SlideFromCurrentLocation") {
                        if (!isReset) {
                            // The current canvas position becomes the start, and param1 and param2
                            // become the target.
                            eff.logicalstart1 = Canvas.GetLeft(curObject._element);
                            eff.logicalstart2 = Canvas.GetTop(curObject._element);
                        }
                        eff.logicalvalue1 = eff.logicalstart1;  //starting point
                        eff.logicalvalue2 = eff.logicalstart2;

                        // Example: resting at left 120 with param1 150 and duration 40 gives (150
                        // - 120) / 40 = 0.75 per tick, reaching 150 after 40 ticks.
                        eff.logicalinc1 = (eff.param1 - eff.logicalstart1) / eff.duration;  //partial x
                        eff.logicalinc2 = (eff.param2 - eff.logicalstart2) / eff.duration;  //partial y
                    }
                    else if (eff.effectsName == "SlideToCurrentLocation") {
                        if (!isReset) {
                            // Here the current position is the finish and param1, param2 the
                            // start, so the element appears near the param point on its first
                            // active tick and travels home.
                            eff.logicalfinish1 = Canvas.GetLeft(curObject._element);
                            eff.logicalfinish2 = Canvas.GetTop(curObject._element);
                        }
                        eff.logicalstart1 = eff.param1;
                        eff.logicalstart2 = eff.param2;
                        eff.logicalvalue1 = eff.logicalstart1;  //starting point
                        eff.logicalvalue2 = eff.logicalstart2;

                        eff.logicalinc1 = (eff.logicalfinish1 - eff.logicalstart1) / eff.duration;  //partial x
                        eff.logicalinc2 = (eff.logicalfinish2 - eff.logicalstart2) / eff.duration;  //partial y
                    }
                    else if (eff.effectsName == "SlideFromLeft") {
                        // An exit slides from the current x to _movieWidth, the right canvas edge,
                        // where the clip hides it. From 120 on a 400-wide canvas over 40 ticks,
                        // that is 7 per tick.
                        if (eff.effectsType == "Exit") {
                            if (!isReset) {
                                eff.logicalstart = Canvas.GetLeft(curObject._element);
                            }
                            eff.logicalvalue = eff.logicalstart;
                            eff.logicalinc = (_movieWidth - eff.logicalstart) / eff.duration;  //partial x
                        }
                        else if (eff.effectsType == "Entry") {
                            if (!isReset) {
                                eff.logicalfinish = Canvas.GetLeft(curObject._element);
                            }
                            if (curObject._type == "TextBlock") {
                                // An entry starts one element width left of the canvas, fully
                                // clipped; a 100-wide element resting at 120 moves (120 + 100) /
                                // 40 = 5.5 per tick. Width must be set explicitly, because an
                                // auto-sized element reports NaN here and NaN then carries through
                                // every value.
                                eff.logicalstart = -((TextBlock)curObject._element).Width;
                            }
                            else if (curObject._type == "Image") {
                                eff.logicalstart = -((Image)curObject._element).Width;
                            }
                            else if (curObject._type == "Shape") {
                                eff.logicalstart = -((Shape)curObject._element).Width;
                            }
                            eff.logicalvalue = eff.logicalstart;
                            eff.logicalinc = (eff.logicalfinish - eff.logicalstart) / eff.duration;  //partial x
                        }
                    }
                    else if (eff.effectsName == "SlideFromRight") {
                        if (eff.effectsType == "Exit") {
                            // An exit leaves past the left edge, ending at minus the element
                            // width. An unrecognised _type leaves the end at 0.
                            double finalvalue = 0.0;
                            if (curObject._type == "TextBlock") {
                                finalvalue = -((TextBlock)curObject._element).Width;
                            }
                            else if (curObject._type == "Image") {
                                finalvalue = -((Image)curObject._element).Width;
                            }
                            else if (curObject._type == "Shape") {
                                finalvalue = -((Shape)curObject._element).Width;
                            }
                            if (!isReset) {
                                eff.logicalstart = Canvas.GetLeft(curObject._element);
                            }
                            eff.logicalvalue = eff.logicalstart;
                            eff.logicalinc = (finalvalue - eff.logicalstart) / eff.duration; 
                        }
                        else if (eff.effectsType == "Entry") {
                            if (!isReset) {
                                eff.logicalfinish = Canvas.GetLeft(curObject._element);
                            }
                            // The entry starts at the right canvas edge, just outside the clip.
                            eff.logicalstart = _movieWidth;
                            eff.logicalvalue = eff.logicalstart;
                            eff.logicalinc = (eff.logicalfinish - eff.logicalstart) / eff.duration;  //partial x
                        }

                    }
                    else if (eff.effectsName == "SlideFromTop") {
                        // The exit moves y from its current value down to _movieHeight, the bottom
                        // edge. The entry starts one element height above the canvas.
                        if (eff.effectsType == "Exit") {
                            if (!isReset) {
                                eff.logicalstart = Canvas.GetTop(curObject._element);
                            }
                            eff.logicalvalue = eff.logicalstart;
                            eff.logicalinc = (_movieHeight - eff.logicalstart) / eff.duration;  //partial x
                        }
                        else if (eff.effectsType == "Entry") {
                            if (!isReset) {
                                eff.logicalfinish = Canvas.GetTop(curObject._element);
                            }
                            if (curObject._type == "TextBlock") {
                                eff.logicalstart = -((TextBlock)curObject._element).Height;
                            }
                            else if (curObject._type == "Image") {
                                eff.logicalstart = -((Image)curObject._element).Height;
                            }
                            else if (curObject._type == "Shape") {
                                eff.logicalstart = -((Shape)curObject._element).Height;
                            }
                            eff.logicalvalue = eff.logicalstart;
                            eff.logicalinc = (eff.logicalfinish - eff.logicalstart) / eff.duration;  //partial x
                        }
                    }
                    else if (eff.effectsName == "SlideFromBottom") {
                        if (eff.effectsType == "Exit") {
                            // The exit moves y up to minus the element height, above the top edge.
                            // The entry starts at _movieHeight, below the bottom edge.
                            double finalvalue = 0.0;
                            if (curObject._type == "TextBlock") {
                                finalvalue = -((TextBlock)curObject._element).Height;
                            }
                            else if (curObject._type == "Image") {
                                finalvalue = -((Image)curObject._element).Height;
                            }
                            else if (curObject._type == "Shape") {
                                finalvalue = -((Shape)curObject._element).Height;
                            }
                            if (!isReset) {
                                eff.logicalstart = Canvas.GetTop(curObject._element);
                            }
                            eff.logicalvalue = eff.logicalstart;
                            eff.logicalinc = (finalvalue - eff.logicalstart) / eff.duration;
                        }
                        else if (eff.effectsType == "Entry") {
                            if (!isReset) {
                                eff.logicalfinish = Canvas.GetTop(curObject._element);
                            }
                            eff.logicalstart = _movieHeight;
                            eff.logicalvalue = eff.logicalstart;
                            eff.logicalinc = (eff.logicalfinish - eff.logicalstart) / eff.duration;  //partial x
                        }
                    }
                    else if (eff.effectsName == "FadeIn") {
                        // Fades from 0 to the element's own opacity; an opacity of 1 over 40 ticks
                        // gives 0.025 per tick.
                        if (!isReset) {
                            eff.logicalfinish = curObject._element.Opacity;
                        }
                        eff.logicalstart = 0;
                        eff.logicalvalue = eff.logicalstart;
                        eff.logicalinc = (eff.logicalfinish - eff.logicalstart) / eff.duration;  //partial x
                    }
                    else if (eff.effectsName == "FadeOut") {
                        // Fades from the current opacity down to 0.
                        if (!isReset) {
                            eff.logicalstart = curObject._element.Opacity;
                        }
                        eff.logicalvalue = eff.logicalstart;
                        eff.logicalinc = (0 - eff.logicalstart) / eff.duration;  //partial x
                    }
                    else if (eff.effectsName == "FadeToCurrentOpacity") {
                        // Ends at the element's own opacity, starting from param1; from 0.4 to 1
                        // over 40 ticks is 0.015 per tick.
                        if (!isReset) {
                            eff.logicalfinish = curObject._element.Opacity;
                        }
                        eff.logicalstart = eff.param1; //starting value for preview
                        eff.logicalvalue = eff.logicalstart;
                        eff.logicalinc = (eff.logicalfinish - eff.logicalstart) / eff.duration;  //partial x
                    }
                    else if (eff.effectsName == "FadeFromCurrentOpacity") {
                        // Starts from the element's own opacity and ends at param1.
                        if (!isReset) {
                            eff.logicalstart = curObject._element.Opacity;
                        }
                        eff.logicalvalue = eff.logicalstart;
                        eff.logicalinc = (eff.param1 - eff.logicalstart) / eff.duration;  //partial x
                    }
                    else if (eff.effectsName == "ScaleFromCurrentSize") {
                        // Scaling starts at the identity 1.0 and ends at the factors in param1 and
                        // param2. Nothing is read from the element, so isReset plays no part.
                        eff.logicalstart1 = 1.0;
                        eff.logicalstart2 = 1.0;
                        eff.logicalvalue1 = eff.logicalstart1;  //starting point
                        eff.logicalvalue2 = eff.logicalstart2;

                        eff.logicalinc1 = (eff.param1 - eff.logicalstart1) / eff.duration;  //partial x
                        eff.logicalinc2 = (eff.param2 - eff.logicalstart2) / eff.duration;  //partial y
                    }
                    else if (eff.effectsName == "ScaleToCurrentSize") {
                        // Starts at the param factors and returns to 1.0, the element's
                        // untransformed size.
                        eff.logicalstart1 = eff.param1;
                        eff.logicalstart2 = eff.param2;
                        eff.logicalvalue1 = eff.logicalstart1;  //starting point
                        eff.logicalvalue2 = eff.logicalstart2;

                        eff.logicalinc1 = (1.0 - eff.logicalstart1) / eff.duration;  //partial x
                        eff.logicalinc2 = (1.0 - eff.logicalstart2) / eff.duration;  //partial y
                    }
                    else if (eff.effectsName == "RotateToCurrentAngle") {
                        // Angles are in degrees, here from param1 to 0, the untransformed angle.
                        eff.logicalstart = eff.param1;
                        eff.logicalvalue = eff.logicalstart;
                        eff.logicalinc = (0 - eff.logicalstart) / eff.duration;  //partial x
                    }
                    else if (eff.effectsName == "RotateFromCurrentAngle") {
                        // Turns from 0 to param1. Drawing replaces any existing RenderTransform
                        // instead of composing with it.
                        eff.logicalstart = 0.0;
                        eff.logicalvalue = eff.logicalstart;
                        eff.logicalinc = (eff.param1 - eff.logicalstart) / eff.duration;  //partial x
                    }
                    else if (eff.effectsName == "ChangeToCurrentColor") {
                        // Only a TextBlock's foreground and a Shape's fill are animated. For an
                        // Image, or for a null brush, no values are computed here, so drawing an
                        // Image skips the effect.
                        if (curObject._type == "TextBlock" || curObject._type == "Shape") {

                            Brush curBrush = null;
                            if (curObject._type == "TextBlock") {
                                curBrush = ((TextBlock)curObject._element).Foreground;
                            }
                            else if (curObject._type == "Shape") {
                                curBrush = ((Shape)curObject._element).Fill;
                            }
                            if (curBrush != null) {
                                string typeString = curBrush.GetType().ToString();
                                double rColor = 0.0;
                                double gColor = 0.0;
                                double bColor = 0.0;
                                double aColor = 255.0;
                                // Only a SolidColorBrush supplies channels; for a gradient or any
                                // other brush, the channels stay at opaque black, 0, 0, 0, 255.
                                if (typeString == "System.Windows.Media.SolidColorBrush") {
                                    SolidColorBrush scb = (SolidColorBrush)curBrush;
                                    Color myColor = scb.Color;
                                    rColor = myColor.R;
                                    gColor = myColor.G;
                                    bColor = myColor.B;
                                    aColor = myColor.A;
                                }
                                // The finish is the element's own color and the start is param1 to
                                // param4. Alpha uses the unnumbered start, finish, value and
                                // increment fields, so a color effect fills all four value slots.
                                if (!isReset) {
                                    eff.logicalfinish1 = rColor;   //R
                                    eff.logicalfinish2 = gColor;   //G
                                    eff.logicalfinish3 = bColor;   //B
                                    eff.logicalfinish = aColor;   //A
                                }
                                eff.logicalstart1 = eff.param1;  //starting point
                                eff.logicalstart2 = eff.param2;  //starting point
                                eff.logicalstart3 = eff.param3;  //starting point
                                eff.logicalstart = eff.param4;  //starting point
                                eff.logicalvalue1 = eff.logicalstart1;  //starting point
                                eff.logicalvalue2 = eff.logicalstart2;  //starting point
                                eff.logicalvalue3 = eff.logicalstart3;  //starting point
                                eff.logicalvalue = eff.logicalstart;  //starting point

                                // Example: from 255, 50, 50, 255 to opaque black over 40 ticks,
                                // red moves (0 - 255) / 40 = -6.375 per tick and green moves
                                // -1.25.
                                eff.logicalinc1 = (eff.logicalfinish1 - eff.logicalstart1) / eff.duration;  //partial x
                                eff.logicalinc2 = (eff.logicalfinish2 - eff.logicalstart2) / eff.duration;  //partial y
                                eff.logicalinc3 = (eff.logicalfinish3 - eff.logicalstart3) / eff.duration;  //partial y
                                eff.logicalinc = (eff.logicalfinish - eff.logicalstart) / eff.duration;  //partial y
                            }
                        }
                    }
                    else if (eff.effectsName == "ChangeFromCurrentColor") {
                        // Mirrors ChangeToCurrentColor: it starts at the element's color and ends
                        // at param1 to param4.
                        if (curObject._type == "TextBlock" || curObject._type == "Shape") {

                            Brush curBrush = null;
                            if (curObject._type == "TextBlock") {
                                curBrush = ((TextBlock)curObject._element).Foreground;
                            }
                            else if (curObject._type == "Shape") {
                                curBrush = ((Shape)curObject._element).Fill;
                            }
                            if (curBrush != null) {
                                string typeString = curBrush.GetType().ToString();
                                double rColor = 0.0;
                                double gColor = 0.0;
                                double bColor = 0.0;
                                double aColor = 255.0;
                                if (typeString == "System.Windows.Media.SolidColorBrush") {
                                    SolidColorBrush scb = (SolidColorBrush)curBrush;
                                    Color myColor = scb.Color;
                                    rColor = myColor.R;
                                    gColor = myColor.G;
                                    bColor = myColor.B;
                                    aColor = myColor.A;
                                }
                                if (!isReset) {
                                    eff.logicalstart1 = rColor;   //R
                                    eff.logicalstart2 = gColor;   //G
                                    eff.logicalstart3 = bColor;   //B
                                    eff.logicalstart = aColor;   //A
                                }
                                eff.logicalvalue1 = eff.logicalstart1;  //starting point
                                eff.logicalvalue2 = eff.logicalstart2;  //starting point
                                eff.logicalvalue3 = eff.logicalstart3;  //starting point
                                eff.logicalvalue = eff.logicalstart;  //starting point

                                eff.logicalinc1 = (eff.param1 - eff.logicalstart1) / eff.duration;  //partial x
                                eff.logicalinc2 = (eff.param2 - eff.logicalstart2) / eff.duration;  //partial y
                                eff.logicalinc3 = (eff.param3 - eff.logicalstart3) / eff.duration;  //partial y
                                eff.logicalinc = (eff.param4 - eff.logicalstart) / eff.duration;  //partial y
                            }
                        }
                    }
                }

                //position the object at the start of its first entry slide
                for (int j = 0; j < numEffects; j++) {
                    // Only an entry slide in the first position moves the element off-canvas
                    // before it is added, so it never shows at home first. A later entry slide
                    // leaves the element visible at home until its own window begins.
                    Effects eff = curObject._effectsList[j];
                    if (eff.effectsName == "SlideFromLeft") {
                        if (eff.effectsType == "Entry" && j == 0) {
                            Canvas.SetLeft(curObject._element, eff.logicalstart);
                        }
                    }
                    else if (eff.effectsName == "SlideFromRight") {
                        if (eff.effectsType == "Entry" && j == 0) {
                            Canvas.SetLeft(curObject._element, eff.logicalstart);
                        }
                    }
                    else if (eff.effectsName == "SlideFromTop") {
                        if (eff.effectsType == "Entry" && j == 0) {
                            Canvas.SetTop(curObject._element, eff.logicalstart);
                        }
                    }
                    else if (eff.effectsName == "SlideFromBottom") {
                        if (eff.effectsType == "Entry" && j == 0) {
                            Canvas.SetTop(curObject._element, eff.logicalstart);
                        }
                    }
                }

                //add the object to the canvas at the next frame
                _nextFrameAddRemoveList.Add(curObject._element);
                // Queued, not added now; DrawFirstFrame, or else the next DrawNextFrame, performs
                // the add.
                _nextFrameAddRemoveOperation.Add(1);
            }
        }
        
        //CalcNextScene
        //ignore time check is activated with a call from jump to time
        public void CalcNextScene(bool ignoreTimeCheck) {
            // Time advances before the end check, so the first tick past _endTime is the one that
            // stops or repeats.
            _currentTime += _timeIncrement;//logical ticks per _timerinc milli-seconds

            //this code does not include state variable setup for exits like FadeOut
            if (!ignoreTimeCheck) {
                // With ignoreTimeCheck set, as SimulatePlayTo does, the end is never tested, so no
                // Reset can happen in the middle of a jump.
                if (_currentTime > _endTime) {
                    if (_playmode == "Normal") {
                        return;
                    }
                    else if (_playmode == "Repeat") {
                        // Reset rebuilds the copies and sets _currentTime to 0. Returning skips
                        // the increments, so the restarted run begins from the fresh start values.
                        Reset();
                        return;
                    }
                }
            }

            for (int i = 0; i < _numMainChildren; i++) {
                AnimatableObject curObject = _mainChildren[i];

                //compute next frame values

                for (int numEffects = curObject._effectsList.Count, j = 0; j < numEffects; j++) {
                    Effects eff = curObject._effectsList[j];
                    // An effect is active on ticks after startTime up to and including startTime +
                    // duration. Start 1 with duration 40 covers ticks 2 to 41, exactly 40 steps,
                    // so the value lands on its finish. All four accumulators move whichever ones
                    // the effect uses, and each effect updates only its own fields.
                    if (_currentTime > eff.startTime && _currentTime <= eff.startTime + eff.duration) {
                        eff.logicalvalue += eff.logicalinc;
                        eff.logicalvalue1 += eff.logicalinc1;
                        eff.logicalvalue2 += eff.logicalinc2;
                        eff.logicalvalue3 += eff.logicalinc3;
                    }
                }
            }
        }

        //DrawFirstFrame - tie the values to shape locations, texbox locations and image locations
        public void DrawFirstFrame() {
            // Clearing first removes everything from an earlier run, including elements of
            // discarded copies, before the queued adds are applied.
            mainCanvas.Children.Clear();
            // Queued operations are applied in order: 1 adds the element, and any other code
            // removes it.
            for (int i = 0; i < _nextFrameAddRemoveList.Count; i++) { 
                if (_nextFrameAddRemoveOperation[i] == 1) {
                    mainCanvas.Children.Add(_nextFrameAddRemoveList[i]);
                }
                else {
                    mainCanvas.Children.Remove(_nextFrameAddRemoveList[i]);
                }
            }
            // Both lists are emptied so DrawNextFrame does not add the same elements again, which
            // WPF rejects for an element that already has a parent.
            _nextFrameAddRemoveList.Clear();
            _nextFrameAddRemoveOperation.Clear();
        }

        //DrawNextFrame
        public void DrawNextFrame() {
            // In Normal mode nothing is drawn past the end, so the last frame stays. In Repeat
            // mode CalcNextScene has already reset time to 0, so this check passes.
            if (_currentTime > _endTime) {
                if (_playmode == "Normal") {
                    return;
                }
            }

            // Pending adds go first, so an element queued by a Reset is on the canvas before its
            // properties are written.
            for (int i = 0; i < _nextFrameAddRemoveList.Count; i++) { 
                if (_nextFrameAddRemoveOperation[i] == 1) {
                    mainCanvas.Children.Add(_nextFrameAddRemoveList[i]);
                }
                else {
                    mainCanvas.Children.Remove(_nextFrameAddRemoveList[i]);
                }
            }
            _nextFrameAddRemoveList.Clear();
            _nextFrameAddRemoveOperation.Clear();

            for (int i = 0; i < _numMainChildren; i++) { 
                AnimatableObject curObject = _mainChildren[i];

                for (int numEffects = curObject._effectsList.Count, j = 0; j < numEffects; j++) {
                    Effects eff = curObject._effectsList[j];
                    // Same window as CalcNextScene, so drawing writes exactly the values just
                    // advanced. Outside the window the element keeps whatever was last written to
                    // it.
                    if (_currentTime > eff.startTime && _currentTime <= eff.startTime + eff.duration) {
                        if (eff.effectsName == "SlideFromCurrentLocation") {
                            Canvas.SetLeft(curObject._element, eff.logicalvalue1);
                            Canvas.SetTop(curObject._element, eff.logicalvalue2);
                        }
                        else if (eff.effectsName == "SlideToCurrentLocation") {
                            Canvas.SetLeft(curObject._element, eff.logicalvalue1);
                            Canvas.SetTop(curObject._element, eff.logicalvalue2);
                        }
                        else if (eff.effectsName == "SlideFromLeft") {
                            Canvas.SetLeft(curObject._element, eff.logicalvalue);
                        }
                        else if (eff.effectsName == "SlideFromRight") {
                            Canvas.SetLeft(curObject._element, eff.logicalvalue);
                        }
                        else if (eff.effectsName == "SlideFromTop") {
                            Canvas.SetTop(curObject._element, eff.logicalvalue);
                        }
                        else if (eff.effectsName == "SlideFromBottom") {
                            Canvas.SetTop(curObject._element, eff.logicalvalue);
                        }
                        else if (eff.effectsName == "FadeIn") {
                            curObject._element.Opacity = eff.logicalvalue;
                        }
                        else if (eff.effectsName == "FadeOut") {
                            curObject._element.Opacity = eff.logicalvalue;
                        }
                        else if (eff.effectsName == "FadeToCurrentOpacity") {
                            curObject._element.Opacity = eff.logicalvalue;
                        }
                        else if (eff.effectsName == "FadeFromCurrentOpacity") {
                            curObject._element.Opacity = eff.logicalvalue;
                        }
                        else if (eff.effectsName == "ScaleFromCurrentSize") {
                            // A new transform is built each tick and replaces RenderTransform, so
                            // when a scale and a rotate are active together, the one later in the
                            // list wins for that tick.
                            ScaleTransform st = new ScaleTransform();
                            st.ScaleX = eff.logicalvalue1;
                            st.ScaleY = eff.logicalvalue2;
                            // The anchor is set from the element's own Width and Height, in
                            // untransformed element coordinates.
                            SetScaleTransformPoint(eff.param5, curObject._element, curObject._type, st);
                            curObject._element.RenderTransform = st;
                        }
                        else if (eff.effectsName == "ScaleToCurrentSize") {
                            ScaleTransform st = new ScaleTransform();
                            st.ScaleX = eff.logicalvalue1;
                            st.ScaleY = eff.logicalvalue2;
                            SetScaleTransformPoint(eff.param5, curObject._element, curObject._type, st);
                            curObject._element.RenderTransform = st;
                        }
                        else if (eff.effectsName == "RotateToCurrentAngle") {
                            RotateTransform rt = new RotateTransform();
                            rt.Angle = eff.logicalvalue;
                            SetRotateTransformPoint(eff.param5, curObject._element, curObject._type, rt);
                            curObject._element.RenderTransform = rt;
                        }
                        else if (eff.effectsName == "RotateFromCurrentAngle") {
                            RotateTransform rt = new RotateTransform();
                            rt.Angle = eff.logicalvalue;
                            SetRotateTransformPoint(eff.param5, curObject._element, curObject._type, rt);
                            curObject._element.RenderTransform = rt;
                        }
                        else if (eff.effectsName == "ChangeToCurrentColor") {
                            if (curObject._type == "TextBlock") {
                                // Casting a double to byte truncates toward zero, so 248.625
                                // becomes 248.
                                SolidColorBrush scb = new SolidColorBrush(new Color() { R = (byte)eff.logicalvalue1, G = (byte)eff.logicalvalue2, B = (byte)eff.logicalvalue3, A = (byte)eff.logicalvalue});
                                ((TextBlock)curObject._element).Foreground = scb;
                            }
                            else if (curObject._type == "Shape") {
                                SolidColorBrush scb = new SolidColorBrush(new Color() { R = (byte)eff.logicalvalue1, G = (byte)eff.logicalvalue2, B = (byte)eff.logicalvalue3, A = (byte)eff.logicalvalue});
                                ((Shape)curObject._element).Fill = scb;
                            }
                        }
                        else if (eff.effectsName == "ChangeFromCurrentColor") {
                            if (curObject._type == "TextBlock") {
                                SolidColorBrush scb = new SolidColorBrush(new Color() { R = (byte)eff.logicalvalue1, G = (byte)eff.logicalvalue2, B = (byte)eff.logicalvalue3, A = (byte)eff.logicalvalue});
                                ((TextBlock)curObject._element).Foreground = scb;
                            }
                            else if (curObject._type == "Shape") {
                                SolidColorBrush scb = new SolidColorBrush(new Color() { R = (byte)eff.logicalvalue1, G = (byte)eff.logicalvalue2, B = (byte)eff.logicalvalue3, A = (byte)eff.logicalvalue});
                                ((Shape)curObject._element).Fill = scb;
                            }
                        }
                    }
                    // Held through the start tick itself, since the fade first rises on the tick
                    // after it.
                    else if (_currentTime <= eff.startTime && j == 0) {
                        // Only the first effect in the list gets this hold, so a FadeIn placed
                        // later shows the element at its own opacity until its window opens.
                        if (eff.effectsName == "FadeIn") {
                            curObject._element.Opacity = 0;
                        }
                    }
                }
            }
        }

        //SetRotateTransformPoint
        public void SetRotateTransformPoint(string param, UIElement element, string _type, RotateTransform rt) {
            // Computes the rotation centre from an anchor name, using the element's explicit Width
            // and Height. NaN sizes give a NaN centre for every anchor that uses them.
            double xPoint;
            double yPoint;
            double Width;
            double Height;

            // The cast follows _type, so _type must match the element's real class or the cast
            // throws.
            if (_type == "TextBlock") {
                Width = ((TextBlock)element).Width;
                Height = ((TextBlock)element).Height;
            }
            else if (_type == "Image") {
                Width = ((Image)element).Width;
                Height = ((Image)element).Height;
            }
            else if (_type == "Shape") {
                Width = ((Shape)element).Width;
                Height = ((Shape)element).Height;
            }
            else {
                Width = 0.0;
                Height = 0.0;
            }

            // Example: a 100 by 40 element gives Center (50, 20), BottomRight (99, 39) and Top
            // (50, 0). The right and bottom anchors use size minus 1.
            if (param == "Center") {
                xPoint = Width / 2.0;
                yPoint = Height / 2.0;
            }
            else if (param == "BottomLeft") {
                xPoint = 0;
                yPoint = Height - 1;
            }
            else if (param == "BottomRight") {
                xPoint = Width - 1;
                yPoint = Height - 1;
            }
            else if (param == "TopRight") {
                xPoint = Width - 1;
                yPoint = 0;
            }
            else if (param == "Top") {
                xPoint = Width / 2.0;
                yPoint = 0;
            }
            else if (param == "Bottom") {
                xPoint = Width / 2.0;
                yPoint = Height - 1;
            }
            else if (param == "Left") {
                xPoint = 0;
                yPoint = Height / 2.0;
            }
            else if (param == "Right") {
                xPoint = Width - 1;
                yPoint = Height / 2.0;
            }
            else {  //TopLeft or any other string
                xPoint = 0;
                yPoint = 0;
            }

            // CenterX and CenterY are relative to the element's own top-left corner, not to the
            // canvas.
            rt.CenterX = xPoint;
            rt.CenterY = yPoint;
        }

        //SetScaleTransformPoint
        public void SetScaleTransformPoint(string param, UIElement element, string _type, ScaleTransform st) {
            // Same anchor rules as SetRotateTransformPoint, applied to the scale centre. Scaling
            // about Center grows the element evenly, while the default top-left anchor grows it
            // right and down.
            double xPoint;
            double yPoint;
            double Width;
            double Height;

            if (_type == "TextBlock") {
                Width = ((TextBlock)element).Width;
                Height = ((TextBlock)element).Height;
            }
            else if (_type == "Image") {
                Width = ((Image)element).Width;
                Height = ((Image)element).Height;
            }
            else if (_type == "Shape") {
                Width = ((Shape)element).Width;
                Height = ((Shape)element).Height;
            }
            else {
                Width = 0.0;
                Height = 0.0;
            }

            // A 3x scale about Center of a 100-wide element keeps x = 50 fixed, so the left edge
            // moves to 50 - 3 × 50 = -100 relative to the element.
            if (param == "Center") {
                xPoint = Width / 2.0;
                yPoint = Height / 2.0;
            }
            else if (param == "BottomLeft") {
                xPoint = 0;
                yPoint = Height - 1;
            }
            else if (param == "BottomRight") {
                xPoint = Width - 1;
                yPoint = Height - 1;
            }
            else if (param == "TopRight") {
                xPoint = Width - 1;
                yPoint = 0;
            }
            else if (param == "Top") {
                xPoint = Width / 2.0;
                yPoint = 0;
            }
            else if (param == "Bottom") {
                xPoint = Width / 2.0;
                yPoint = Height - 1;
            }
            else if (param == "Left") {
                xPoint = 0;
                yPoint = Height / 2.0;
            }
            else if (param == "Right") {
                xPoint = Width - 1;
                yPoint = Height / 2.0;
            }
            else {  //TopLeft or any other string
                xPoint = 0;
                yPoint = 0;
            }

            st.CenterX = xPoint;
            st.CenterY = yPoint;
        }

        //Start
        public void Start(string modestr) {
            // All three flags are cleared first, so the mode string alone decides which source is
            // used.
            _usePreviewParam = false;
            _useAnimationTree = false;
            _useXapXML = false;

            // Any string other than "XAP" or "Editor", including null, selects preview mode.
            if (modestr == "XAP") {
                _useXapXML = true;
            }
            else if (modestr == "Editor") {
                _useAnimationTree = true;
            }
            else {
                _usePreviewParam = true;
            }

            // Creates a new timer on every call and stops the one an earlier call made.
            InitializeParameters();//parameter initialization, and translate to local variables if necessary
            // The copies must exist before CalcFirstScene reads their positions, opacity and
            // brushes. Attaching the handler before DrawFirstFrame is fine because no tick can run
            // until this method returns.
            CreateDuplicateTreeFromInitial();
            CalcFirstScene(false);
            // Each Start attaches RenderFrame to the new timer. The earlier timer was stopped in
            // InitializeParameters but keeps its own subscription.
            dispatchtimer.Tick += new EventHandler(RenderFrame);
            DrawFirstFrame();
        }

        //Stop
        public void Stop() {
            // Removing a new delegate instance works because delegates compare by target and
            // method; it removes one subscription of RenderFrame. The timer stops too, so a
            // controller that is replaced after Stop leaves nothing running.
            dispatchtimer.Tick -= new EventHandler(RenderFrame);
            dispatchtimer.Stop();
        }

        //Play
        public void Play() {
            // Any earlier subscription is removed first, so a Play on a controller that Start
            // already runs still advances one frame per tick.
            dispatchtimer.Tick -= new EventHandler(RenderFrame);
            // Play after Stop resumes from the current time. Nothing is recomputed, so playback
            // continues from where Stop left it.
            dispatchtimer.Tick += new EventHandler(RenderFrame);
            dispatchtimer.Start();
        } 

        //Reset
        public void Reset() {
            // Rebuilds the copies from the source list, recomputes every effect from the fresh
            // elements, then clears and refills the canvas. The timer and its subscription are
            // left as they are.
            CreateDuplicateTreeFromInitial();
            CalcFirstScene(false);
            DrawFirstFrame();
        }

        //DisplayNextFrame
        public void DisplayNextFrame() {
            // Advances one tick by hand with the same end handling as a timer tick, so in Repeat
            // mode stepping past the end restarts.
            CalcNextScene(false);
            DrawNextFrame();
        }

        //SimulatePlayTo
        public void SimulatePlayTo(double _time) {
            // Always replays from time 0, so a jump backwards works the same way as a jump
            // forwards.
            CreateDuplicateTreeFromInitial();
            CalcFirstScene(false);
            DrawFirstFrame();

            // Steps are whole increments of _timeIncrement: a target of 10 runs 10 steps to time
            // 10, and 10.5 runs 11 steps to 11. Every step is drawn, so the result matches timed
            // playback, except that no restart happens past _endTime, and in Normal mode drawing
            // stops there.
            while (_currentTime < _time) {
                CalcNextScene(true);
                DrawNextFrame();
            }
        }
    }

}
