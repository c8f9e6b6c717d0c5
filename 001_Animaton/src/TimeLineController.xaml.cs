/*
 * Plays a frame-stepped animation on mainCanvas: objects, each an element with timed effects, are
 * loaded from one of three sources and advanced one frame per DispatcherTimer tick. Start picks
 * the source, InitializeParameters fills _initialChildren and _endTime,
 * CreateDuplicateTreeFromInitial copies that list into _mainChildren, CalcFirstScene gives each
 * effect a start value and a per-frame step, and DrawFirstFrame puts the copies on the canvas. On
 * each tick, CalcNextScene advances the frame counter and steps the effects whose window holds it,
 * and DrawNextFrame writes those values onto the elements. Reset and SimulatePlayTo rebuild the
 * copy from _initialChildren, so a replay starts from the loaded state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.Windows.Ink;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using System.Windows.Controls.Primitives;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Media.Animation;


namespace Animaton
{
    public partial class TimeLineController : UserControl
    {
        /* 
         * FRAMERATE									Set animation framerate
         * _currentTime									Store to current elapsed time (always incremented by _timeIncrement)
         * _timeIncrement								Time increment for each animation frame (always 1)
         * _playmode									Repeat or Normal
         * _timerinc									Time interval between each dispatch timer tick
         * _endTime										The end time for the whole animation
         * _numMainChildren								Number of objects on the animation main tree
         * _numInitialChildren							Number of objects on the animation initial tree
         * hasReset										Has Reset been activated before
         * _movieWiidth									The width of the movie or canvas
         * _movieHeight									The height of the movie or canvas
         * _previewObject								Currently selected object for effect preview
         * _previewObjectType							Object type
         * _previewString								Currently selected effect name for effect preview
         * _previewEffectsType							Currently selected effect type for effect preview
         * _previewParam1 to _previewParam5				Preview object/effect related parameters
         * _previewDuration								Preview effect duration
         * _usePreviewParam								Preview animation; use these predefined parameters
         * _useAnimationTree							Use a given animation tree - editor playback
         * _useXapXML									Use saved animation tree - used with customized animatable object
         * _dispatchtimer								The DispatcherTimer for smoother animation
         * _initialChildren								The initial tree that the animation was saved with
         * _mainChildren								The duplicated tree as the source for animation rendering
         * _nextFrameAddRemoveList						The elements to remove or add in the next animation frame
         * _nextFrameAddRemoveOperation					Keep track of whether to to add or to remove those elements
         */
        public int FRAMERATE = 40;
        /// <summary>
        /// Counted in frames, not seconds: effect startTime and duration use the same unit.
        /// CalcFirstScene sets it to 0, and each CalcNextScene adds _timeIncrement, so the first
        /// tick after a reset sees 1.
        /// </summary>
        public double _currentTime = 0;
        public double _timeIncrement;
        /// <summary>
        /// Compared as an exact string in CalcNextScene and DrawNextFrame. "Normal" freezes the
        /// scene once _currentTime passes _endTime, and "Repeat" rebuilds and restarts it. Any
        /// other string matches neither branch, so effects keep stepping past the end.
        /// </summary>
        public string _playmode = "Repeat";
        public int _timerinc;
        /// <summary>
        /// Stays 0 until InitializeParameters runs DetermineEndTime. With 0, the very first tick
        /// already passes the end, so a "Repeat" scene resets on every tick and never shows motion.
        /// </summary>
        public double _endTime = 0;
        public int _numMainChildren = 0;
        public int _numInitialChildren = 0;
        public bool hasReset;
        /// <summary>
        /// Defaults used to size the canvas and clip in InitializeParameters. XML loading
        /// overwrites them from MovieParameters. The slide effects also read them as the off-stage
        /// edges, so a change here moves where those slides start or finish.
        /// </summary>
        public int _movieWidth = 400;
        public int _movieHeight = 300;
        /// <summary>
        /// In preview mode this element is placed into the tree as it is, not copied, and is moved
        /// to (120,120). Only its copy in _mainChildren is animated, but that move stays on the
        /// element afterwards.
        /// </summary>
        public UIElement _previewObject = null;
        public string _previewString = "";
        /// <summary>
        /// Used only by preview mode, as the effect's length in frames. At the 25 ms tick interval,
        /// 40 frames run for about one second.
        /// </summary>
        public double _previewDuration = 40;
        public double _previewParam1;
        public double _previewParam2;
        public double _previewParam3;
        public double _previewParam4;
        public string _previewObjectType="TextBlock";
        public string _previewParam5="";
        public string _previewEffectsType="Entry";
        /// <summary>
        /// Start sets exactly one of these three flags and clears the other two.
        /// InitializeParameters then reads them in order to pick where _initialChildren comes from.
        /// </summary>
        public bool _usePreviewParam;
        public bool _useAnimationTree;
        public bool _useXapXML;
        /// <summary>
        /// The loaded scene. CalcFirstScene, CalcNextScene and DrawNextFrame read and change only
        /// _mainChildren, so this list keeps the starting state that every Reset copies again.
        /// </summary>
        public List<AnimatableObject> _initialChildren = new List<AnimatableObject>();
        /// <summary>
        /// The working copy that is placed on the canvas and changed every frame. It is rebuilt
        /// from _initialChildren by CreateDuplicateTreeFromInitial, and its loops run over
        /// _numMainChildren, not over Count.
        /// </summary>
        public List<AnimatableObject> _mainChildren = new List<AnimatableObject>();
        /// <summary>
        /// Parallel lists that must stay the same length. Index i pairs an element with an
        /// operation, where 1 means add to mainCanvas and any other value means remove.
        /// DrawFirstFrame and DrawNextFrame apply the pairs and then empty both lists.
        /// </summary>
        List<UIElement> _nextFrameAddRemoveList = new List<UIElement>();
        List<int> _nextFrameAddRemoveOperation = new List<int>();
        /// <summary>
        /// Created only in InitializeParameters. Stop and Play use it without a null check, so
        /// Start must run before either of them.
        /// </summary>
        private DispatcherTimer dispatchtimer;
        /// <summary>
        /// Optional host page. When XML loading sets a movie size, the page is resized to match the
        /// control; if this is null, only the control and canvas change.
        /// </summary>
        public Page parentPage;

        #region Initializations
        /// <summary>
        /// Only builds the XAML parts (mainCanvas, mainClipper). No timer or scene exists until
        /// Start is called.
        /// </summary>
        public TimeLineController()
        {
            InitializeComponent();
        } /* end TimeLineController :: TimeLineController constructor */



        /// <summary>
        /// Sets the stage size and clip, creates and starts the tick timer, and fills
        /// _initialChildren from the source chosen by Start. _endTime is computed last because it
        /// reads the filled tree. Each call creates a new timer and stops the one an earlier call
        /// made.
        /// </summary>
        public void InitializeParameters()
        {
            // One frame per step, so startTime and duration are plain frame counts.
            _timeIncrement = 1;
            // The integer cast truncates the interval. FRAMERATE 40 gives exactly 25 ms, but
            // FRAMERATE 30 would give 33.3, which becomes 33 ms and runs slightly faster than 30
            // frames per second. FRAMERATE is read only here, so a change needs another
            // InitializeParameters.
            _timerinc = (int)(1000.0 / FRAMERATE); //FRAMERATE = 40, _timerinc = around 25 (ms)
            // Sizes the stage from the current fields. In XML mode, MovieParameters can then
            // resize it again while loading.
            mainCanvas.Width = _movieWidth;
            mainCanvas.Height = _movieHeight;
            Rect myrect = new Rect(0, 0, _movieWidth, _movieHeight);
            mainClipper.Rect = myrect;

            // The timer starts with no Tick handler. Frames advance only once Start or Play
            // attaches RenderFrame. A timer from an earlier Start is stopped first, so frames
            // advance once per tick and Stop detaches the only handler.
            if (dispatchtimer != null)
            {
                dispatchtimer.Stop();
            }
            dispatchtimer = new DispatcherTimer();
            dispatchtimer.Interval = new TimeSpan(0, 0, 0, 0, _timerinc);
            dispatchtimer.Start();

            // If none of the three flags is set, as when this is called without Start,
            // _initialChildren is left as it was, and the end time is computed from that list.
            if (_usePreviewParam)
            {
                InitializeParameters_TranslateFromLocal(_previewString);
            }
            else if (_useAnimationTree)
            {
                InitializeParameters_TranslateFromEditor();
            }
            else if (_useXapXML)
            {
                InitializeParameters_TranslateFromXML();
            }

            _endTime = DetermineEndTime();

        } /* end TimeLineController :: InitializeParameters method */



        public double DetermineEndTime()
        {
            // Takes the largest MaxFinalTime over every effect of every object in the loaded tree.
            // An empty tree, or objects with no effects, gives 0. For example, effects ending at
            // 41 and 80 give 80, so frames 1 to 80 play before the end handling runs.
            double _mytime = 0;
            for (int i = 0; i < _initialChildren.Count; i++)
            {
                AnimatableObject ao = _initialChildren[i];
                for (int j = 0; j < ao._effectsList.Count; j++)
                {
                    Effects effects = ao._effectsList[j];
                    if (_mytime < effects.MaxFinalTime())
                    {
                        _mytime = effects.MaxFinalTime();
                    }
                }
            }
            return _mytime;
        } /* end TimeLineController :: DetermineEndTime method */



        /// <summary>
        /// Does no loading, so the caller must fill _initialChildren before Start("Editor"). Start
        /// duplicates the list immediately after this returns, and _numInitialChildren is left
        /// unchanged.
        /// </summary>
        public void InitializeParameters_TranslateFromEditor()
        {
            //need nothing; in this case main editor automatically creates and sets all ao in _initialChildren list
        } /* end TimeLineController :: InitializeParameters_TranslateFromEditor method */



        /// <summary>
        /// Must run before CalcFirstScene, because that method and the per-frame loops walk
        /// _mainChildren up to _numMainChildren, which is set at the end of this method. Each call
        /// discards the previous copies, and DrawFirstFrame clears them from the canvas.
        /// </summary>
        public void CreateDuplicateTreeFromInitial()
        {
            _mainChildren.Clear();
            for (int i = 0; i < _initialChildren.Count; i++)
            {
                AnimatableObject ao = _initialChildren[i];
                // Each copy gets an empty _refString, the same type string and a fresh element. If
                // DuplicateElement does not recognise the type, the copy's element is null.
                AnimatableObject newao = new AnimatableObject();
                newao._refString = "";
                newao._type = ao._type;
                newao._element = DuplicateElement(ao._element,ao._type);// <TextBlock>...</TextBlock> can't be shared
                // Only the saved settings are copied: the params, timing, names and class fields.
                // The running logical start, value and step fields are filled afresh by
                // CalcFirstScene.
                newao._effectsList = new List<Effects>();
                _mainChildren.Add(newao);
                for (int j = 0; j < ao._effectsList.Count; j++)
                {
                    Effects oldeffects = ao._effectsList[j];
                    Effects neweffects = new Effects();
                    neweffects.param1 = oldeffects.param1;
                    neweffects.param2 = oldeffects.param2;
                    neweffects.param3 = oldeffects.param3;
                    neweffects.param4 = oldeffects.param4;
                    neweffects.param5 = oldeffects.param5;
                    neweffects.param6 = oldeffects.param6;
                    neweffects.param7 = oldeffects.param7;
                    neweffects.startTime = oldeffects.startTime;
                    neweffects.duration = oldeffects.duration;
                    neweffects.effectsName = oldeffects.effectsName;
                    neweffects.effectsType = oldeffects.effectsType;
                    neweffects._class = oldeffects._class;
                    neweffects._classProperty = oldeffects._classProperty;
                    newao._effectsList.Add(neweffects);
                }
            }
            // The per-frame loops use this count rather than _mainChildren.Count, so it must be
            // refreshed whenever the list is rebuilt.
            _numMainChildren = _mainChildren.Count;

        } /* end TimeLineController :: CreateDuplicateTreeFromInitial method */



        //Since <Polygon .../> <Line ...> uses ">" inside of xml, this can't be done via xml
        //So xml must be parsed manually
        public UIElement DuplicateElement(UIElement objectitem, string _type)
        {
            // Copies what the player lays out or animates: position, z-order, size, opacity,
            // colours and outline thickness. Brush and image source objects are assigned by
            // reference, so copy and source share them. The colour effects assign new brushes
            // rather than changing these.
            if (_type == "TextBlock")
            {
                // Every copy wraps text, whatever the source's wrapping was.
                TextBlock anew = new TextBlock();
                anew.FontWeight = ((TextBlock)objectitem).FontWeight;
                anew.FontStyle = ((TextBlock)objectitem).FontStyle;
                anew.TextDecorations = ((TextBlock)objectitem).TextDecorations;
                anew.FontFamily = ((TextBlock)objectitem).FontFamily;
                anew.FontSize = ((TextBlock)objectitem).FontSize;
                anew.TextAlignment = ((TextBlock)objectitem).TextAlignment;
                anew.Foreground = ((TextBlock)objectitem).Foreground;
                anew.Text = ((TextBlock)objectitem).Text;
                anew.Opacity = ((TextBlock)objectitem).Opacity;
                anew.TextWrapping = TextWrapping.Wrap;
                Canvas.SetLeft(anew, Canvas.GetLeft(objectitem));
                Canvas.SetTop(anew, Canvas.GetTop(objectitem));
                Canvas.SetZIndex(anew, Canvas.GetZIndex(objectitem));
                anew.Width = ((TextBlock)objectitem).Width;
                anew.Height = ((TextBlock)objectitem).Height;
                return anew;
            }
            else if (_type == "Image")
            {
                // The copy always uses Stretch.Fill, so it fills its Width and Height even if the
                // source had another stretch.
                Image aimage = new Image();
                aimage.Stretch = Stretch.Fill;
                aimage.Source = ((Image)objectitem).Source;
                aimage.Opacity = ((Image)objectitem).Opacity;
                Canvas.SetLeft(aimage, Canvas.GetLeft(objectitem));
                Canvas.SetTop(aimage, Canvas.GetTop(objectitem));
                Canvas.SetZIndex(aimage, Canvas.GetZIndex(objectitem));
                aimage.Width = ((Image)objectitem).Width;
                aimage.Height = ((Image)objectitem).Height;
                return aimage;
            }
            else if (_type == "Shape")
            {
                // The match is on the exact runtime type name, so only Rectangle and Ellipse are
                // copied. Any other Shape falls through to return null.
                if (objectitem.GetType().ToString() == "System.Windows.Shapes.Rectangle")
                {
                    Rectangle arect = new Rectangle();
                    arect.Stretch = Stretch.Fill;
                    arect.Fill = ((Rectangle)objectitem).Fill;
                    arect.Stroke = ((Rectangle)objectitem).Stroke;
                    arect.StrokeThickness = ((Rectangle)objectitem).StrokeThickness;
                    Canvas.SetLeft(arect, Canvas.GetLeft(objectitem));
                    Canvas.SetTop(arect, Canvas.GetTop(objectitem));
                    Canvas.SetZIndex(arect, Canvas.GetZIndex(objectitem));
                    arect.Width = ((Rectangle)objectitem).Width;
                    arect.Height = ((Rectangle)objectitem).Height;
                    arect.Opacity = ((Rectangle)objectitem).Opacity;
                    return arect;
                }
                else if (objectitem.GetType().ToString() == "System.Windows.Shapes.Ellipse")
                {
                    Ellipse aellipse = new Ellipse();
                    aellipse.Stretch = Stretch.Fill;
                    aellipse.Fill = ((Ellipse)objectitem).Fill;
                    aellipse.Stroke = ((Ellipse)objectitem).Stroke;
                    aellipse.StrokeThickness = ((Ellipse)objectitem).StrokeThickness;
                    Canvas.SetLeft(aellipse, Canvas.GetLeft(objectitem));
                    Canvas.SetTop(aellipse, Canvas.GetTop(objectitem));
                    Canvas.SetZIndex(aellipse, Canvas.GetZIndex(objectitem));
                    aellipse.Width = ((Ellipse)objectitem).Width;
                    aellipse.Height = ((Ellipse)objectitem).Height;
                    aellipse.Opacity = ((Ellipse)objectitem).Opacity;
                    return aellipse;
                }
            }
            // Also reached for any _type other than "TextBlock", "Image" or "Shape".
            return null;
        } /* end TimeLineController :: DuplicateElement method */



        //Loads the animation from the Animaton.xml application resource
        public void InitializeParameters_TranslateFromXML()
        {
            // Any exception from here on ends loading and is thrown on to the application, which
            // reports it to the page. _numInitialChildren is set only when the read completes.
            try
            {
                // A relative Uri makes GetResourceStream look up Animaton.xml among the
                // application's packaged resources.
                Uri animatonUri = new Uri("Animaton.xml", UriKind.Relative);
                StreamResourceInfo fileuriinfo = Application.GetResourceStream(animatonUri);

                // When the resource is not found, nothing is cleared or read. The existing
                // _initialChildren is kept, and only its count is stored below.
                if (fileuriinfo != null)
                {
                    // The stream and the reader are closed when this block ends, whether or not
                    // the read completes.
                    using Stream fileuristream = fileuriinfo.Stream;




                    // Cleared only once the resource stream exists, so a missing file leaves the
                    // earlier scene in place.
                    _initialChildren.Clear();

                    using XmlReader reader = XmlReader.Create(fileuristream);
                    // ao is the most recent AnimatableObject, and currentTextBlock the most recent
                    // TextBlock. Elements and effects read later attach to ao, so their order in
                    // the file matters.
                    AnimatableObject ao = null;
                    TextBlock currentTextBlock = null;
                    // The reader walks the nodes flat and branches only on the node name. Nesting
                    // is not tracked, so an element or Effects node belongs to whichever
                    // AnimatableObject came before it in document order.
                    while (reader.Read())
                    {

                        if (reader.Name == "MovieParameters")
                        {
                            // Only movie size and background are applied from this node. The size
                            // needs both MovieWidth and MovieHeight present.
                            string framerate = reader.GetAttribute("FrameRate");
                            string bgimage = reader.GetAttribute("ImageSrc");
                            string playmode = reader.GetAttribute("PlayMode");
                            string frameextension = reader.GetAttribute("FrameExtension");
                            string bgbrush = reader.GetAttribute("BackgroundBrush");
                            string movieWidth = reader.GetAttribute("MovieWidth");
                            string movieHeight = reader.GetAttribute("MovieHeight");
                            string _filename = "";
                            // TryParse leaves 0 for an unparsable value, so a bad width or height
                            // sets the stage, control and page to 0 in that dimension. The parsed
                            // double is cast to int, so 400.9 becomes 400.
                            if ((movieWidth != null) && (movieHeight != null))
                            {
                                double dv1,dv2;
                                double.TryParse(movieWidth,out dv1);
                                double.TryParse(movieHeight,out dv2);
                                _movieWidth = (int)dv1;
                                _movieHeight = (int)dv2;
                                this.Width = (int)dv1;
                                this.Height = (int)dv2;
                                mainCanvas.Width = _movieWidth;
                                mainCanvas.Height = _movieHeight;
                                Rect myrect = new Rect(0, 0, _movieWidth, _movieHeight);
                                mainClipper.Rect = myrect;
                                if (parentPage != null)
                                {
                                    parentPage.Width = this.Width;
                                    parentPage.Height = this.Height;
                                }
                            }
                            // A background image takes priority over a background brush. Only the
                            // file name is kept from the path, so "a/b/bg.png" is looked up as the
                            // packaged resource "bg.png".
                            if ((bgimage != null) && (bgimage != "{x:Null}"))
                            {
                                _filename = System.IO.Path.GetFileName(bgimage);
                                Uri bgimageuri = new Uri(_filename, UriKind.Relative);
                                StreamResourceInfo resourceStreamInfo = Application.GetResourceStream(bgimageuri);
                                BitmapImage bmimage = new BitmapImage();
                                bmimage.SetSource(resourceStreamInfo.Stream);
                                ImageBrush bgimagebrush = new ImageBrush();
                                bgimagebrush.ImageSource = bmimage;
                                bgimagebrush.Stretch = Stretch.Fill;
                                mainCanvas.Background = bgimagebrush;
                            }
                            else if ((bgbrush != null) && (bgbrush != "{x:Null}"))
                            {
                                // The brush string must be in "#AARRGGBB" form. Any other length
                                // gives opaque white (see ConvertStringToColor).
                                Color bgcolor = ConvertStringToColor(bgbrush);
                                SolidColorBrush mybgsolidbrush = new SolidColorBrush(bgcolor);
                                mainCanvas.Background = mybgsolidbrush;
                            }

                        } /* end if reader.Name == "MovieParameters" */
                        //<Polygon>, <Line> Objects will result in error


                        else if (reader.Name == "AnimatableObject")
                        {
                            // Starts a new object with an empty effects list and makes it the
                            // target for the elements and effects that follow.
                            AnimatableObject newaoitem = new AnimatableObject();
                            newaoitem._type = reader.GetAttribute("_type");
                            newaoitem._refString = reader.GetAttribute("_refString");
                            newaoitem._effectsList = new List<Effects>();
                            ao = newaoitem;
                            _initialChildren.Add(newaoitem);
                        } /* end if reader.Name == "AnimatableObject" */
                        else if(reader.Name == "TextBlock.TextDecorations")
                        {
                            // ReadOuterXml returns this property element's whole markup and moves
                            // the reader past it. Only an underline is picked up: the 20
                            // characters from "Location=" on are searched for "Underline" and
                            // applied to the latest TextBlock.
                            string TextDecorationsStr = reader.ReadOuterXml();
                            string decoration = "{x:Null}";
                            if (TextDecorationsStr.Contains("Location="))
                            {
                                int indx = TextDecorationsStr.IndexOf("Location=");
                                string substringstr = TextDecorationsStr.Substring(indx, 20);
                                if (substringstr.Contains("Underline"))
                                    decoration = "Underline";
                            }
                            if ((decoration != null) && (decoration != "{x:Null}") && (currentTextBlock != null))
                            {
                                if(decoration == "Underline")
                                    currentTextBlock.TextDecorations = TextDecorations.Underline;
                            }
                        }
                        else if (reader.Name == "TextDecoration")
                        {
                            // ReadOuterXml reads and discards this subtree, so its attributes are
                            // never seen by the branches below.
                            reader.ReadOuterXml();
                        }
                        else if (reader.Name == "TextBlock")
                        {
                            //Note for .NET's TextBlock a list of TextDecorations are stored, but for Siverlight 
                            //a single textDecoration is stored. So this code will not complete, but will cover single underline/strike-through
                            string Text = reader.GetAttribute("Text");
                            // Every attribute equal to the literal "{x:Null}" is treated the same
                            // as a missing one, and the element keeps its default for that
                            // property.
                            string _fontfamily = reader.GetAttribute("FontFamily");
                            string _fontstyle = reader.GetAttribute("FontStyle");
                            string _fontweight = reader.GetAttribute("FontWeight");
                            string _fontsize = reader.GetAttribute("FontSize");
                            string _foreground = reader.GetAttribute("Foreground");
                            string _alignment = reader.GetAttribute("TextAlignment");
                            string _textwarping = reader.GetAttribute("TextWrapping");
                            string _width = reader.GetAttribute("Width");
                            string _height = reader.GetAttribute("Height");
                            string _opacity = reader.GetAttribute("Opacity");
                            string _left = reader.GetAttribute("Canvas.Left");
                            string _top = reader.GetAttribute("Canvas.Top");
                            string _zindex = reader.GetAttribute("Panel.ZIndex");
                            // dval is shared by every attribute below. TryParse always writes it,
                            // with 0 on failure, so a bad value becomes 0 rather than carrying
                            // over the value parsed before it.
                            double dval = 0;
                            TextBlock anewTextBlock = new TextBlock();
                            if ((_fontfamily != null) && (_fontfamily != "{x:Null}"))
                            {
                                FontFamily _newFontFamily = new FontFamily(_fontfamily);
                                anewTextBlock.FontFamily = _newFontFamily;
                            }

                            if ((_fontweight != null) && (_fontweight != "{x:Null}"))
                            {
                                // Any weight other than "Bold" (for example "SemiBold") becomes
                                // Normal, and likewise any style other than "Italic".
                                if (_fontweight == "Bold")
                                    anewTextBlock.FontWeight = FontWeights.Bold;
                                else
                                    anewTextBlock.FontWeight = FontWeights.Normal;
                            }
                            if ((_fontstyle != null) && (_fontstyle != "{x:Null}"))
                            {
                                if (_fontstyle == "Italic")
                                    anewTextBlock.FontStyle = FontStyles.Italic;
                                else
                                    anewTextBlock.FontStyle = FontStyles.Normal;
                            }
                            if ((_fontsize != null) && (_fontsize != "{x:Null}"))
                            {
                                double.TryParse(_fontsize, out dval);
                                anewTextBlock.FontSize = dval;
                            }
                            // An alignment string other than Left, Center or Right leaves the
                            // default alignment.
                            if ((_alignment != null) && (_alignment != "{x:Null}"))
                            {
                                if (_alignment == "Left")
                                    anewTextBlock.TextAlignment = TextAlignment.Left;
                                else if (_alignment == "Center")
                                    anewTextBlock.TextAlignment = TextAlignment.Center;
                                else if (_alignment == "Right")
                                    anewTextBlock.TextAlignment = TextAlignment.Right;
                            }
                            if ((_foreground != null) && (_foreground != "{x:Null}"))
                            {
                                Color newcolor = ConvertStringToColor(_foreground);
                                SolidColorBrush mybrush = new SolidColorBrush(newcolor);
                                anewTextBlock.Foreground = mybrush;
                            }
                            if ((_width != null) && (_width != "{x:Null}"))
                            {
                                double.TryParse(_width, out dval);
                                anewTextBlock.Width = dval;

                            }
                            if ((_height != null) && (_height != "{x:Null}"))
                            {
                                double.TryParse(_height, out dval);
                                anewTextBlock.Height = dval;

                            }
                            if ((_opacity != null) && (_opacity != "{x:Null}"))
                            {
                                double.TryParse(_opacity, out dval);
                                anewTextBlock.Opacity = dval;

                            }
                            if ((_left != null) && (_left != "{x:Null}"))
                            {
                                double.TryParse(_left, out dval);
                                Canvas.SetLeft(anewTextBlock, dval);
                            }
                            if ((_top != null) && (_top != "{x:Null}"))
                            {
                                double.TryParse(_top, out dval);
                                Canvas.SetTop(anewTextBlock, dval);
                            }
                            // ZIndex is parsed as a double and truncated, so "2.7" becomes 2.
                            if ((_zindex != null) && (_zindex != "{x:Null}"))
                            {
                                double.TryParse(_zindex, out dval);
                                Canvas.SetZIndex(anewTextBlock, (int)dval);
                            }

                            anewTextBlock.Text = Text;
                            anewTextBlock.TextWrapping = TextWrapping.Wrap;
                            // Kept so a TextBlock.TextDecorations node read later can apply its
                            // underline to this block.
                            currentTextBlock = anewTextBlock;
                            // With no AnimatableObject read yet, the built element is not stored
                            // anywhere.
                            if (ao != null)
                            {
                                ao._element = anewTextBlock;
                            }
                        }
                        else if (reader.Name == "ContextMenu")
                        {
                            // Context menus and their items are editor markup; ReadOuterXml skips
                            // each subtree whole.
                            reader.ReadOuterXml();
                        }
                        else if (reader.Name == "Rectangle.ContextMenu")
                        {
                            reader.ReadOuterXml();
                        }
                        else if (reader.Name == "Ellipse.ContextMenu")
                        {
                            reader.ReadOuterXml();
                        }
                        else if (reader.Name == "Image.ContextMenu")
                        {
                            reader.ReadOuterXml();
                        }
                        else if (reader.Name == "MenuItem")
                        {
                            reader.ReadOuterXml();
                        }
                        else if (reader.Name == "TextDecorationCollection")
                        {
                            reader.ReadOuterXml();
                        }
                        else if (reader.Name == "Ellipse")
                        {
                            // Reads the same placement attributes as TextBlock, plus stretch and
                            // colours. Unknown stretch strings leave the default.
                            string _stretch = reader.GetAttribute("Stretch");
                            string _fill = reader.GetAttribute("Fill");
                            string _stroke = reader.GetAttribute("Stroke");
                            string _strokethickness = reader.GetAttribute("StrokeThickness");
                            string _width = reader.GetAttribute("Width");
                            string _height = reader.GetAttribute("Height");
                            string _opacity = reader.GetAttribute("Opacity");
                            string _left = reader.GetAttribute("Canvas.Left");
                            string _top = reader.GetAttribute("Canvas.Top");
                            string _zindex = reader.GetAttribute("Panel.ZIndex");
                            double dval = 0;
                            Ellipse anewEllipse = new Ellipse();

                            if ((_stretch != null) && (_stretch != "{x:Null}"))
                            {
                                if (_stretch == "Fill")
                                    anewEllipse.Stretch = Stretch.Fill;
                                else if (_stretch == "None")
                                    anewEllipse.Stretch = Stretch.None;
                                else if (_stretch == "Uniform")
                                    anewEllipse.Stretch = Stretch.Uniform;
                                else if (_stretch == "UniformToFill")
                                    anewEllipse.Stretch = Stretch.UniformToFill;
                            }

                            // Fill and stroke colours go through ConvertStringToColor and always
                            // become SolidColorBrush, so only "#AARRGGBB" strings give their own
                            // colour.
                            if ((_fill != null) && (_fill != "{x:Null}"))
                            {
                                Color newcolor = ConvertStringToColor(_fill);
                                SolidColorBrush mybrush = new SolidColorBrush(newcolor);
                                anewEllipse.Fill = mybrush;
                            }
                            if ((_strokethickness != null) && (_strokethickness != "{x:Null}"))
                            {
                                double.TryParse(_strokethickness, out dval);
                                anewEllipse.StrokeThickness = dval;
                            }
                            if ((_stroke != null) && (_stroke != "{x:Null}"))
                            {
                                Color newcolor = ConvertStringToColor(_stroke);
                                SolidColorBrush mybrush = new SolidColorBrush(newcolor);
                                anewEllipse.Stroke = mybrush;
                            }
                            if ((_width != null) && (_width != "{x:Null}"))
                            {
                                double.TryParse(_width, out dval);
                                anewEllipse.Width = dval;

                            }
                            if ((_height != null) && (_height != "{x:Null}"))
                            {
                                double.TryParse(_height, out dval);
                                anewEllipse.Height = dval;

                            }
                            if ((_opacity != null) && (_opacity != "{x:Null}"))
                            {
                                double.TryParse(_opacity, out dval);
                                anewEllipse.Opacity = dval;

                            }
                            if ((_left != null) && (_left != "{x:Null}"))
                            {
                                double.TryParse(_left, out dval);
                                Canvas.SetLeft(anewEllipse, dval);
                            }
                            if ((_top != null) && (_top != "{x:Null}"))
                            {
                                double.TryParse(_top, out dval);
                                Canvas.SetTop(anewEllipse, dval);
                            }
                            if ((_zindex != null) && (_zindex != "{x:Null}"))
                            {
                                double.TryParse(_zindex, out dval);
                                Canvas.SetZIndex(anewEllipse, (int)dval);
                            }
                            if (ao != null)
                            {
                                ao._element = anewEllipse;
                            }
                        } /* end if reader.Name == "Ellipse" */

                        //Assume all rectangles have identity matrices; else then Width, Height, or Location cannot maintained
                        else if (reader.Name == "Rectangle")
                        {
                            // Built the same way as Ellipse, from the same attribute set.
                            string _stretch = reader.GetAttribute("Stretch");
                            string _fill = reader.GetAttribute("Fill");
                            string _stroke = reader.GetAttribute("Stroke");
                            string _strokethickness = reader.GetAttribute("StrokeThickness");
                            string _width = reader.GetAttribute("Width");
                            string _height = reader.GetAttribute("Height");
                            string _opacity = reader.GetAttribute("Opacity");
                            string _left = reader.GetAttribute("Canvas.Left");
                            string _top = reader.GetAttribute("Canvas.Top");
                            string _zindex = reader.GetAttribute("Panel.ZIndex");
                            double dval = 0;
                            Rectangle anewRectangle = new Rectangle();
                            if ((_stretch != null) && (_stretch != "{x:Null}"))
                            {
                                if (_stretch == "Fill")
                                    anewRectangle.Stretch = Stretch.Fill;
                                else if (_stretch == "None")
                                    anewRectangle.Stretch = Stretch.None;
                                else if (_stretch == "Uniform")
                                    anewRectangle.Stretch = Stretch.Uniform;
                                else if (_stretch == "UniformToFill")
                                    anewRectangle.Stretch = Stretch.UniformToFill;
                            }

                            if ((_fill != null) && (_fill != "{x:Null}"))
                            {
                                Color newcolor = ConvertStringToColor(_fill);
                                SolidColorBrush mybrush = new SolidColorBrush(newcolor);
                                anewRectangle.Fill = mybrush;
                            }
                            if ((_strokethickness != null) && (_strokethickness != "{x:Null}"))
                            {
                                double.TryParse(_strokethickness, out dval);
                                anewRectangle.StrokeThickness = dval;
                            }
                            if ((_stroke != null) && (_stroke != "{x:Null}"))
                            {
                                Color newcolor = ConvertStringToColor(_stroke);
                                SolidColorBrush mybrush = new SolidColorBrush(newcolor);
                                anewRectangle.Stroke = mybrush;
                            }
                            if ((_width != null) && (_width != "{x:Null}"))
                            {
                                double.TryParse(_width, out dval);
                                anewRectangle.Width = dval;

                            }
                            if ((_height != null) && (_height != "{x:Null}"))
                            {
                                double.TryParse(_height, out dval);
                                anewRectangle.Height = dval;

                            }
                            if ((_opacity != null) && (_opacity != "{x:Null}"))
                            {
                                double.TryParse(_opacity, out dval);
                                anewRectangle.Opacity = dval;

                            }
                            if ((_left != null) && (_left != "{x:Null}"))
                            {
                                double.TryParse(_left, out dval);
                                Canvas.SetLeft(anewRectangle, dval);
                            }
                            if ((_top != null) && (_top != "{x:Null}"))
                            {
                                double.TryParse(_top, out dval);
                                Canvas.SetTop(anewRectangle, dval);
                            }
                            if ((_zindex != null) && (_zindex != "{x:Null}"))
                            {
                                double.TryParse(_zindex, out dval);
                                Canvas.SetZIndex(anewRectangle, (int)dval);
                            }
                            if (ao != null)
                            {
                                ao._element = anewRectangle;
                            }
                        }
                        else if (reader.Name == "Effects")
                        {
                            // Times and param1 to param4 are parsed as doubles, where a missing
                            // value leaves the Effects default and an unparsable one gives 0.
                            // param5 and param6 are kept as text.
                            string _effectsName = reader.GetAttribute("effectsName");
                            string _effectsType = reader.GetAttribute("effectsType");
                            string _starttime = reader.GetAttribute("startTime");
                            string _duration = reader.GetAttribute("duration");
                            string _param1 = reader.GetAttribute("param1");
                            string _param2 = reader.GetAttribute("param2");
                            string _param3 = reader.GetAttribute("param3");
                            string _param4 = reader.GetAttribute("param4");
                            string _param5 = reader.GetAttribute("param5");
                            string _param6 = reader.GetAttribute("param6");
                            string _param7 = reader.GetAttribute("param7");
                            string _class = reader.GetAttribute("_classStr");
                            string _classProperty = reader.GetAttribute("_classProperty");
                            string _refString = reader.GetAttribute("_refString");
                            Effects neweffects = new Effects();
                            neweffects.effectsName = _effectsName;
                            neweffects.effectsType = _effectsType;
                            double dval;
                            if ((_starttime != null) && (_starttime != "{x:Null}"))
                            {
                                double.TryParse(_starttime, out dval);
                                neweffects.startTime = dval;
                            }
                            if ((_duration != null) && (_duration != "{x:Null}"))
                            {
                                double.TryParse(_duration, out dval);
                                neweffects.duration = dval;
                            }
                            if ((_param1 != null) && (_param1 != "{x:Null}"))
                            {
                                double.TryParse(_param1, out dval);
                                neweffects.param1 = dval;
                            }
                            if ((_param2 != null) && (_param2 != "{x:Null}"))
                            {
                                double.TryParse(_param2, out dval);
                                neweffects.param2 = dval;
                            }
                            if ((_param3 != null) && (_param3 != "{x:Null}"))
                            {
                                double.TryParse(_param3, out dval);
                                neweffects.param3 = dval;
                            }
                            if ((_param4 != null) && (_param4 != "{x:Null}"))
                            {
                                double.TryParse(_param4, out dval);
                                neweffects.param4 = dval;
                            }
                            // Stored without the "{x:Null}" check, so a missing attribute gives
                            // null, and the literal "{x:Null}" is kept as text. The scale and
                            // rotate effects pass param5 as the pivot name, and any unknown name
                            // falls back to the top-left pivot.
                            neweffects.param5 = _param5;
                            neweffects.param6 = _param6;
                            // param7 is a colour: parsed when present, otherwise black.
                            if ((_param7 != null) && (_param7 != "{x:Null}"))
                            {
                                neweffects.param7 = ConvertStringToColor(_param7);
                            }
                            else
                            {
                                neweffects.param7 = Colors.Black;
                            }
                            neweffects._class = _class;
                            neweffects._classProperty = _classProperty;
                            neweffects._refString = _refString;
                            // An Effects node seen before any AnimatableObject is read and then
                            // not stored.
                            if (ao != null)
                            {
                                ao._effectsList.Add(neweffects);
                            }
                        } /* end if reader.Name == "Effects" */
                        else if (reader.Name == "ImageObject")
                        {
                            // Position and z-order are read with the "av:" prefix here, unlike the
                            // TextBlock, Ellipse and Rectangle branches, so these attribute names
                            // must carry that prefix in the file.
                            string _source = reader.GetAttribute("Source");
                            string _stretch = reader.GetAttribute("Stretch");
                            string _width = reader.GetAttribute("Width");
                            string _height = reader.GetAttribute("Height");
                            string _opacity = reader.GetAttribute("Opacity");
                            string _left = reader.GetAttribute("av:Canvas.Left");
                            string _top = reader.GetAttribute("av:Canvas.Top");
                            string _zindex = reader.GetAttribute("av:Panel.ZIndex");
                            double dval = 0;
                            Image anewImage = new Image();
                            if ((_source != null) && (_source != "{x:Null}"))
                            {
                                // As for the background, only the file name of Source is used to
                                // find a packaged resource.
                                string _filename = System.IO.Path.GetFileName(_source);
                                Uri uri_filename = new Uri(_filename, UriKind.Relative);
                                StreamResourceInfo resourceStreamInfo = Application.GetResourceStream(uri_filename);

                                BitmapImage newImageSource = new BitmapImage();
                                newImageSource.SetSource(resourceStreamInfo.Stream);
                                anewImage.Source = newImageSource;
                            }
                            if ((_stretch != null) && (_stretch != "{x:Null}"))
                            {
                                if (_stretch == "Fill")
                                    anewImage.Stretch = Stretch.Fill;
                                else if (_stretch == "None")
                                    anewImage.Stretch = Stretch.None;
                                else if (_stretch == "Uniform")
                                    anewImage.Stretch = Stretch.Uniform;
                                else if (_stretch == "UniformToFill")
                                    anewImage.Stretch = Stretch.UniformToFill;
                            }
                            if ((_width != null) && (_width != "{x:Null}"))
                            {
                                double.TryParse(_width, out dval);
                                anewImage.Width = dval;
                            }
                            if ((_height != null) && (_height != "{x:Null}"))
                            {
                                double.TryParse(_height, out dval);
                                anewImage.Height = dval;
                            }
                            if ((_opacity != null) && (_opacity != "{x:Null}"))
                            {
                                double.TryParse(_opacity, out dval);
                                anewImage.Opacity = dval;
                            }
                            if ((_left != null) && (_left != "{x:Null}"))
                            {
                                double.TryParse(_left, out dval);
                                Canvas.SetLeft(anewImage, dval);
                            }
                            if ((_top != null) && (_top != "{x:Null}"))
                            {
                                double.TryParse(_top, out dval);
                                Canvas.SetTop(anewImage, dval);
                            }
                            if ((_zindex != null) && (_zindex != "{x:Null}"))
                            {
                                double.TryParse(_zindex, out dval);
                                Canvas.SetZIndex(anewImage, (int)dval);
                            }
                            if (ao != null)
                            {
                                ao._element = anewImage;
                            }
                        } /* end if reader.Name == "ImageObject" */
                    } /* end while (reader.Read()) */
                }
                // Outside the null check, so it runs whenever the method gets this far, even when
                // no file was read.
                _numInitialChildren = _initialChildren.Count;
            }

            catch (Exception)
            {
                // Rethrows with the original stack trace, so the caller receives the same
                // exception unchanged.
                throw;
            }

        } /* end TimeLineController :: InitializeParameters_TranslateFromXML method */



        public void InitializeParameters_TranslateFromLocal(string effectString)
        {

            // Builds one object with one effect: both loop bounds are 1.
            int numiterator = 1;
            _numInitialChildren = 1;
            _initialChildren.Clear();
            for (int i = 0; i < _numInitialChildren; i++)
            {
                AnimatableObject newao = new AnimatableObject();
                // Uses the caller's element itself rather than a copy, and moves it to (120,120).
                // CreateDuplicateTreeFromInitial later makes the copy that actually animates.
                if (_previewObject != null)
                {
                    newao._element = _previewObject;
                    Canvas.SetLeft(newao._element, 120);
                    Canvas.SetTop(newao._element, 120);
                    newao._type = _previewObjectType;
                }
                else
                {
                    // Fallback preview subject when no object is given: a bold 30-point Verdana
                    // "Hello" at (120,120).
                    newao._element = new TextBlock();
                    newao._type = "TextBlock";

                    ((TextBlock)newao._element).Text = "Hello";
                    ((TextBlock)newao._element).FontFamily = new FontFamily("Verdana");
                    ((TextBlock)newao._element).FontSize = 30;
                    ((TextBlock)newao._element).FontWeight = FontWeights.Bold;

                    Canvas.SetLeft(newao._element, 120);
                    Canvas.SetTop(newao._element, 120);
                }
                for (int j = 0; j < numiterator; j++)
                {
                    // Defaults: an Entry effect from frame 1 lasting 40 frames. CalcNextScene
                    // steps it while _currentTime is in (1,41], that is frames 2 to 41, for 40
                    // steps in all.
                    Effects neweffects = new Effects();
                    neweffects.effectsName = effectString;

                    neweffects.effectsType = "Entry";
                    neweffects.startTime = 1;
                    neweffects.duration = 40;

                    // An empty name becomes ScaleFromCurrentSize at 3 times size. effectString is
                    // reassigned too, so the checks below see the new name.
                    if (effectString == "")
                    {
                        effectString = "ScaleFromCurrentSize";
                        neweffects.effectsName = "ScaleFromCurrentSize";
                        neweffects.param1 = 3;
                        neweffects.param2 = 3;
                    }

                    // Via InitializeParameters this branch always runs, because that is the only
                    // way this method is reached there. The preview fields then replace param1 to
                    // param5, the duration and the type, including the 3 and 3 set just above.
                    if (_usePreviewParam)
                    {
                        neweffects.param1 = _previewParam1;
                        neweffects.param2 = _previewParam2;
                        neweffects.param3 = _previewParam3;
                        neweffects.param4 = _previewParam4;
                        neweffects.param5 = _previewParam5;

                        neweffects.duration = _previewDuration;
                        neweffects.effectsType = _previewEffectsType;

                        if (effectString == "")
                        {
                            neweffects.effectsName = "ScaleFromCurrentSize";
                            neweffects.param1 = 3;
                            neweffects.param2 = 3;
                            
                        }
                    }
                    else
                    {
                        // Reached only when this method is called directly with _usePreviewParam
                        // false; then each effect gets a built-in sample value. Names with empty
                        // branches keep the Effects defaults.
                        if (effectString == "SlideFromCurrentLocation")
                        {
                            neweffects.param1 = 150;
                            neweffects.param2 = 200;
                        }
                        else if (effectString == "SlideToCurrentLocation")
                        {
                            neweffects.param1 = 200;
                            neweffects.param2 = 150;
                        }
                        else if (effectString == "SlideFromLeft")
                        {
                        }
                        else if (effectString == "SlideFromRight")
                        {
                        }
                        else if (effectString == "SlideFromTop")
                        {
                        }
                        else if (effectString == "SlideFromBottom")
                        {
                        }
                        else if (effectString == "FadeIn")
                        {
                        }
                        else if (effectString == "FadeOut")
                        {
                        }
                        else if (effectString == "FadeToCurrentOpacity")
                        {
                            neweffects.param1 = 0.4;
                        }
                        else if (effectString == "FadeFromCurrentOpacity")
                        {
                            neweffects.param1 = 0.4;
                        }
                        else if (effectString == "ScaleFromCurrentSize")
                        {
                            neweffects.param1 = 3;
                            neweffects.param2 = 3;
                        }
                        else if (effectString == "ScaleToCurrentSize")
                        {
                            neweffects.param1 = 3;
                            neweffects.param2 = 3;
                        }
                        else if (effectString == "RotateToCurrentAngle")
                        {
                            neweffects.param1 = -90;
                        }
                        else if (effectString == "RotateFromCurrentAngle")
                        {
                            neweffects.param1 = -90;
                        }
                        else if (effectString == "ChangeToCurrentColor")
                        {
                            // CalcFirstScene reads param1 to param4 as red, green, blue and alpha,
                            // so this sample is R 255, G 50, B 50, fully opaque.
                            neweffects.param1 = 255;
                            neweffects.param2 = 50;
                            neweffects.param3 = 50;
                            neweffects.param4 = 255;
                        }
                        else if (effectString == "ChangeFromCurrentColor")
                        {
                            neweffects.param1 = 255;
                            neweffects.param2 = 50;
                            neweffects.param3 = 50;
                            neweffects.param4 = 255;
                        }
                    }
                    newao._effectsList.Add(neweffects);
                } //end for (int j = 0; j < numiterator; j++)
                _initialChildren.Add(newao);
            } //end for (int i = 0; i < _numInitialChildren; i++)

        } /* end TimeLineController :: InitializeParameters_TranslateFromLocal method */
        #endregion Initializations




        #region Conversion Methods
        //Converts a string of AARRGGBB to Color object
        public Color ConvertStringToColor(string colorstr)
        {
            // Expects "#AARRGGBB": nine characters with the first one skipped unchecked. Any other
            // length returns opaque white. For example "#FF102030" gives A 255, R 16, G 32, B 48.
            Color mycolor = new Color();
            mycolor.R = 255; mycolor.G = 255; mycolor.B = 255; mycolor.A = 255;
            if (colorstr.Length != 9)
                return mycolor;
            int r, g, b, a;
            string s0 = colorstr.Substring(1, 2); //temporarily alpha 1
            string s1 = colorstr.Substring(3, 2);
            string s2 = colorstr.Substring(5, 2);
            string s3 = colorstr.Substring(7, 2);
            a = HexStringToInt(s0);
            r = HexStringToInt(s1);
            g = HexStringToInt(s2);
            b = HexStringToInt(s3);
            mycolor.A = (byte)a;
            mycolor.B = (byte)b;
            mycolor.G = (byte)g;
            mycolor.R = (byte)r;
            return mycolor;

        } /* end TimeLineController :: ConvertStringToColor method */



        int HexStringToInt(string hexstr)
        {
            // Convert.ToInt32 with base 16 throws FormatException for non-hex text, so a
            // nine-character string with a bad digit throws here rather than falling back to
            // white.
            int dec_value = System.Convert.ToInt32(hexstr, 16);
            return dec_value;
        } /* end TimeLineController :: HexStringToInt method */
        #endregion Conversion Methods




        #region Calculation and Rendering Methods
        /// <summary>
        /// Tick handler attached by Start and Play: one step of time followed by one draw, the same
        /// as DisplayNextFrame.
        /// </summary>
        private void RenderFrame(object sender, EventArgs e)
        {

            CalcNextScene(false);
            DrawNextFrame();
        } /* end TimeLineController :: RenderFrame method */



        /// <summary>
        /// Gives every effect on the copied objects its logical start, its running value (equal to
        /// the start) and a per-frame step of (finish - start) / duration, so after duration steps
        /// the value reaches finish. With isReset true, values captured from the element are kept
        /// from the previous run instead of being read again; every shown caller passes false.
        /// </summary>
        public void CalcFirstScene(bool isReset)
        {
            // Rewinds the clock and drops any queued adds or removes, so the queue below holds
            // only this scene's elements.
            _currentTime = 0;
            _nextFrameAddRemoveList.Clear();
            _nextFrameAddRemoveOperation.Clear();

            AnimatableObject ao;
            for (int k = 0; k < _numMainChildren; k++)
            {
                ao = _mainChildren[k];
                int numEffects = ao._effectsList.Count;
                for (int j = 0; j < numEffects; j++)
                {
                    Effects effects = ao._effectsList[j];

                    // Moves from the element's position to (param1, param2). For example, left 120
                    // and param1 150 over 40 frames give a step of 0.75, so the left edge reaches
                    // 150 on the last frame.
                    if (effects.effectsName == "SlideFromCurrentLocation")
                    {
                        if (!isReset)
                        {
                            effects.logicalstart1 = Canvas.GetLeft(ao._element);
                            effects.logicalstart2 = Canvas.GetTop(ao._element);
                        }
                        effects.logicalvalue1 = effects.logicalstart1;
                        effects.logicalvalue2 = effects.logicalstart2;
                        effects.logicalinc1 = (effects.param1 - effects.logicalstart1) / effects.duration;
                        effects.logicalinc2 = (effects.param2 - effects.logicalstart2) / effects.duration;

                    }
                    else if (effects.effectsName == "SlideToCurrentLocation")
                    {
                        if (!isReset)
                        {
                            effects.logicalfinish1 = Canvas.GetLeft(ao._element);
                            effects.logicalfinish2 = Canvas.GetTop(ao._element);
                        }
                        effects.logicalstart1 = effects.param1;
                        effects.logicalstart2 = effects.param2;
                        effects.logicalvalue1 = effects.logicalstart1;
                        effects.logicalvalue2 = effects.logicalstart2;
                        effects.logicalinc1 = (effects.logicalfinish1 - effects.logicalstart1) / effects.duration;
                        effects.logicalinc2 = (effects.logicalfinish2 - effects.logicalstart2) / effects.duration;

                    }
                    else if (effects.effectsName == "SlideFromLeft")
                    {
                        // Exit moves the left edge from its current value to _movieWidth, just off
                        // the right side. For example, left 100 on a 400-wide stage over 40 frames
                        // gives a step of 7.5.
                        if (effects.effectsType == "Exit")
                        {
                            if (!isReset)
                            {
                                effects.logicalstart = Canvas.GetLeft(ao._element);
                            }
                            effects.logicalvalue = effects.logicalstart;
                            effects.logicalinc = (_movieWidth - effects.logicalstart) / effects.duration;

                        }
                        else if (effects.effectsType == "Entry")
                        {
                            if (!isReset)
                            {
                                effects.logicalfinish = Canvas.GetLeft(ao._element);
                            }
                            // Entry starts one element-width left of the stage (-Width) and ends
                            // at the current left. For an unlisted _type, logicalstart is not
                            // assigned here and keeps its earlier value.
                            if (ao._type == "TextBlock")
                            {
                                effects.logicalstart = (-((TextBlock)(ao._element)).Width);
                            }
                            else if (ao._type == "Image")
                            {
                                effects.logicalstart = (-((Image)(ao._element)).Width);
                            }
                            else if (ao._type == "Shape")
                            {
                                effects.logicalstart = (-((Shape)(ao._element)).Width);
                            }
                            effects.logicalvalue = effects.logicalstart;
                            effects.logicalinc = (effects.logicalfinish - effects.logicalstart) / effects.duration;

                        }
                    }
                    else if (effects.effectsName == "SlideFromRight")
                    {

                        // Exit moves left to -Width, just off the left side. Entry starts at
                        // _movieWidth and ends at the current left.
                        if (effects.effectsType == "Exit")
                        {
                            double _outleftloc = 0;
                            if (ao._type == "TextBlock")
                            {
                                _outleftloc = -((TextBlock)(ao._element)).Width;
                            }
                            else if (ao._type == "Image")
                            {
                                _outleftloc = -((Image)(ao._element)).Width;
                            }
                            else if (ao._type == "Shape")
                            {
                                _outleftloc = -((Shape)(ao._element)).Width;
                            }
                            if (!isReset)
                            {
                                effects.logicalstart = Canvas.GetLeft(ao._element);
                            }
                            effects.logicalvalue = effects.logicalstart;
                            effects.logicalinc = (_outleftloc - effects.logicalstart) / effects.duration;

                        }
                        else if (effects.effectsType == "Entry")
                        {
                            if (!isReset)
                            {
                                effects.logicalfinish = Canvas.GetLeft(ao._element);
                            }
                            effects.logicalstart = _movieWidth;
                            effects.logicalvalue = effects.logicalstart;
                            effects.logicalinc = (effects.logicalfinish - effects.logicalstart) / effects.duration;

                        }
                    }
                    else if (effects.effectsName == "SlideFromTop")
                    {

                        // Vertical versions of the horizontal slides: Exit runs down to
                        // _movieHeight, and Entry starts at -Height and ends at the current top.
                        if (effects.effectsType == "Exit")
                        {
                            if (!isReset)
                            {
                                effects.logicalstart = Canvas.GetTop(ao._element);
                            }
                            effects.logicalvalue = effects.logicalstart;
                            effects.logicalinc = (_movieHeight - effects.logicalstart) / effects.duration;

                        }
                        else if (effects.effectsType == "Entry")
                        {
                            if (!isReset)
                            {
                                effects.logicalfinish = Canvas.GetTop(ao._element);
                            }
                            if (ao._type == "TextBlock")
                            {
                                effects.logicalstart = (-((TextBlock)(ao._element)).Height);
                            }
                            else if (ao._type == "Image")
                            {
                                effects.logicalstart = (-((Image)(ao._element)).Height);
                            }
                            else if (ao._type == "Shape")
                            {
                                effects.logicalstart = (-((Shape)(ao._element)).Height);
                            }
                            effects.logicalvalue = effects.logicalstart;
                            effects.logicalinc = (effects.logicalfinish - effects.logicalstart) / effects.duration;

                        }
                    }
                    else if (effects.effectsName == "SlideFromBottom")
                    {

                        // Exit moves up to -Height, above the stage. Entry starts at _movieHeight
                        // and ends at the current top.
                        if (effects.effectsType == "Exit")
                        {
                            double _outtoploc = 0;
                            if (ao._type == "TextBlock")
                            {
                                _outtoploc = -((TextBlock)(ao._element)).Height;
                            }
                            else if (ao._type == "Image")
                            {
                                _outtoploc = -((Image)(ao._element)).Height;
                            }
                            else if (ao._type == "Shape")
                            {
                                _outtoploc = -((Shape)(ao._element)).Height;
                            }
                            if (!isReset)
                            {
                                effects.logicalstart = Canvas.GetTop(ao._element);
                            }
                            effects.logicalvalue = effects.logicalstart;
                            effects.logicalinc = (_outtoploc - effects.logicalstart) / effects.duration;

                        }
                        else if (effects.effectsType == "Entry")
                        {
                            if (!isReset)
                            {
                                effects.logicalfinish = Canvas.GetTop(ao._element);
                            }
                            effects.logicalstart = _movieHeight;
                            effects.logicalvalue = effects.logicalstart;
                            effects.logicalinc = (effects.logicalfinish - effects.logicalstart) / effects.duration;

                        }
                    }
                    else if (effects.effectsName == "FadeIn")
                    {
                        // Rises from 0 to the element's own opacity. For example, opacity 1 over
                        // 40 frames steps 0.025 per frame.
                        if (!isReset)
                        {
                            effects.logicalfinish = ao._element.Opacity;
                        }
                        effects.logicalstart = 0.0;
                        effects.logicalvalue = effects.logicalstart;
                        effects.logicalinc = (effects.logicalfinish - effects.logicalstart) / effects.duration;

                    }
                    else if (effects.effectsName == "FadeOut")
                    {
                        // Falls from the current opacity to 0. The two relative fades below use
                        // param1 as the other end: FadeTo goes from param1 to the current opacity,
                        // and FadeFrom goes from the current opacity to param1.
                        if (!isReset)
                        {
                            effects.logicalstart = ao._element.Opacity;
                        }
                        effects.logicalvalue = effects.logicalstart;
                        effects.logicalinc = (0.0 - effects.logicalstart) / effects.duration;
                    }
                    else if (effects.effectsName == "FadeToCurrentOpacity")
                    {
                        if (!isReset)
                        {
                            effects.logicalfinish = ao._element.Opacity;
                        }
                        effects.logicalstart = effects.param1;
                        effects.logicalvalue = effects.logicalstart;
                        effects.logicalinc = (effects.logicalfinish - effects.logicalstart) / effects.duration;
                    }
                    else if (effects.effectsName == "FadeFromCurrentOpacity")
                    {
                        if (!isReset)
                        {
                            effects.logicalstart = ao._element.Opacity;
                        }
                        effects.logicalvalue = effects.logicalstart;
                        effects.logicalinc = (effects.param1 - effects.logicalstart) / effects.duration;
                    }
                    else if (effects.effectsName == "ScaleFromCurrentSize")
                    {
                        // Scale factors run from 1 to (param1, param2). For example, 3 over 40
                        // frames steps 0.05 per frame, and ScaleTo runs the same path backwards,
                        // from param to 1.
                        effects.logicalstart1 = 1;
                        effects.logicalstart2 = 1;
                        effects.logicalvalue1 = effects.logicalstart1;
                        effects.logicalvalue2 = effects.logicalstart2;
                        effects.logicalinc1 = (effects.param1 - effects.logicalstart1) / effects.duration;
                        effects.logicalinc2 = (effects.param2 - effects.logicalstart2) / effects.duration;

                    }
                    else if (effects.effectsName == "ScaleToCurrentSize")
                    {
                        effects.logicalstart1 = effects.param1;
                        effects.logicalstart2 = effects.param2;
                        effects.logicalvalue1 = effects.logicalstart1;
                        effects.logicalvalue2 = effects.logicalstart2;
                        effects.logicalinc1 = (1 - effects.logicalstart1) / effects.duration;
                        effects.logicalinc2 = (1 - effects.logicalstart2) / effects.duration;


                    }
                    else if (effects.effectsName == "RotateToCurrentAngle")
                    {
                        // The angle runs from param1 to 0 degrees. For example, -90 over 40 frames
                        // steps 2.25 per frame; RotateFromCurrentAngle instead runs from 0 to
                        // param1.
                        effects.logicalstart = effects.param1;
                        effects.logicalvalue = effects.logicalstart;
                        effects.logicalinc = (0.0 - effects.logicalstart) / effects.duration;


                    }
                    else if (effects.effectsName == "RotateFromCurrentAngle")
                    {
                        effects.logicalstart = 0.0;
                        effects.logicalvalue = effects.logicalstart;
                        effects.logicalinc = (effects.param1 - effects.logicalstart) / effects.duration;
                    }
                    else if (effects.effectsName == "ChangeToCurrentColor")
                    {

                        // Only TextBlock foreground and Shape fill are animated. An Image, or a
                        // null brush, gets no colour values here, and its logical fields keep what
                        // they held before.
                        if (ao._type == "TextBlock" || ao._type == "Shape")
                        {
                            Brush mybrush;
                            if (ao._type == "TextBlock")
                                mybrush = ((TextBlock)(ao._element)).Foreground;
                            else
                                mybrush = ((Shape)(ao._element)).Fill;
                            if (mybrush != null)
                            {
                                double _oR = 0;
                                double _oG = 0;
                                double _oB = 0;
                                double _oA = 255;
                                // Only a SolidColorBrush has its colour read; any other brush
                                // counts as opaque black (0,0,0,255). The alpha channel travels in
                                // the plain logicalstart, logicalvalue and logicalinc fields.
                                if (mybrush.GetType().ToString() == "System.Windows.Media.SolidColorBrush")
                                {
                                    SolidColorBrush myscb = (SolidColorBrush)mybrush;
                                    Color mycolor = myscb.Color;
                                    _oR = mycolor.R;
                                    _oG = mycolor.G;
                                    _oB = mycolor.B;
                                    _oA = mycolor.A;
                                }

                                if (!isReset)
                                {
                                    effects.logicalfinish1 = _oR;
                                    effects.logicalfinish2 = _oG;
                                    effects.logicalfinish3 = _oB;
                                    effects.logicalfinish = (_oA);
                                }
                                effects.logicalstart1 = effects.param1;
                                effects.logicalstart2 = effects.param2;
                                effects.logicalstart3 = effects.param3;
                                effects.logicalstart = (effects.param4);
                                effects.logicalvalue1 = effects.logicalstart1;
                                effects.logicalvalue2 = effects.logicalstart2;
                                effects.logicalvalue3 = effects.logicalstart3;
                                effects.logicalvalue = effects.logicalstart;
                                effects.logicalinc1 = (effects.logicalfinish1 - effects.logicalstart1) / effects.duration;
                                effects.logicalinc2 = (effects.logicalfinish2 - effects.logicalstart2) / effects.duration;
                                effects.logicalinc3 = (effects.logicalfinish3 - effects.logicalstart3) / effects.duration;
                                effects.logicalinc = (effects.logicalfinish - effects.logicalstart) / effects.duration;
                            }
                        }
                    }
                    else if (effects.effectsName == "ChangeFromCurrentColor")
                    {

                        // The reverse of ChangeToCurrentColor: it starts from the brush colour and
                        // heads to param1 to param4 as R, G, B and A.
                        if (ao._type == "TextBlock" || ao._type == "Shape")
                        {
                            Brush mybrush;
                            if (ao._type == "TextBlock")
                                mybrush = ((TextBlock)(ao._element)).Foreground;
                            else
                                mybrush = ((Shape)(ao._element)).Fill;
                            if (mybrush != null)
                            {
                                double _oR = 0;
                                double _oG = 0;
                                double _oB = 0;
                                double _oA = 255;
                                if (mybrush.GetType().ToString() == "System.Windows.Media.SolidColorBrush")
                                {
                                    SolidColorBrush myscb = (SolidColorBrush)mybrush;
                                    Color mycolor = myscb.Color;
                                    _oR = mycolor.R;
                                    _oG = mycolor.G;
                                    _oB = mycolor.B;
                                    _oA = mycolor.A;
                                }
                                if (!isReset)
                                {
                                    effects.logicalstart1 = _oR;
                                    effects.logicalstart2 = _oG;
                                    effects.logicalstart3 = _oB;
                                    effects.logicalstart = (_oA);
                                }
                                effects.logicalvalue1 = effects.logicalstart1;
                                effects.logicalvalue2 = effects.logicalstart2;
                                effects.logicalvalue3 = effects.logicalstart3;
                                effects.logicalvalue = effects.logicalstart;
                                effects.logicalinc1 = (effects.param1 - effects.logicalstart1) / effects.duration;
                                effects.logicalinc2 = (effects.param2 - effects.logicalstart2) / effects.duration;
                                effects.logicalinc3 = (effects.param3 - effects.logicalstart3) / effects.duration;
                                effects.logicalinc = (effects.param4 - effects.logicalstart) / effects.duration;
                            }

                        }
                    }
                }//end for (int j = 0; j < numEffects; j++)
                // An Entry slide that is the object's first effect is placed at its off-stage
                // start now. Otherwise the element would show at its final position during the
                // frames before the slide starts. Entry slides later in the list are not
                // pre-placed.
                for (int j = 0; j < numEffects; j++)
                {
                    Effects effects = ao._effectsList[j];
                    if (effects.effectsName == "SlideFromLeft")
                    {
                        if ((effects.effectsType == "Entry") && (j == 0))
                        {
                            Canvas.SetLeft(ao._element, effects.logicalstart);
                        }
                    }
                    else if (effects.effectsName == "SlideFromRight")
                    {
                        if ((effects.effectsType == "Entry") && (j == 0))
                        {
                            Canvas.SetLeft(ao._element, effects.logicalstart);
                        }
                    }
                    else if (effects.effectsName == "SlideFromTop")
                    {
                        if ((effects.effectsType == "Entry") && (j == 0))
                        {
                            Canvas.SetTop(ao._element, effects.logicalstart);
                        }
                    }
                    else if (effects.effectsName == "SlideFromBottom")
                    {
                        if ((effects.effectsType == "Entry") && (j == 0))
                        {
                            Canvas.SetTop(ao._element, effects.logicalstart);
                        }
                    }
                } //end for (int j = 0; j < numEffects; j++)
                // Every copied element is queued for adding, and DrawFirstFrame then puts it on
                // the canvas.
                _nextFrameAddRemoveList.Add(ao._element);
                _nextFrameAddRemoveOperation.Add(1);
            } //end for (int k = 0; k < _numMainChildren; k++)
        } /* end TimeLineController :: CalcFirstScene method */



        public void CalcNextScene(bool ignoreTimeCheck)
        {
            // The clock advances even when the end is passed in "Normal" mode, so _currentTime
            // keeps growing on every tick while nothing else changes.
            _currentTime += _timeIncrement;
            if ((!ignoreTimeCheck) && (_currentTime > _endTime))
            {
                // With ignoreTimeCheck false, passing _endTime either freezes the values
                // ("Normal") or rebuilds the scene through Reset ("Repeat"). After a Reset,
                // _currentTime is 0, so the next tick resumes at frame 1.
                if (_playmode == "Normal")
                {
                    return;
                }
                else if (_playmode == "Repeat")
                {
                    Reset();
                    return;
                }
            }
            AnimatableObject ao;
            for (int k = 0; k < _numMainChildren; k++)
            {
                ao = _mainChildren[k];
                int numEffects = ao._effectsList.Count;
                for (int j = 0; j < numEffects; j++)
                {
                    Effects effects = ao._effectsList[j];
                    // The window is (startTime, startTime + duration], so an effect takes exactly
                    // duration steps. A duration of 0 gives an empty window, and the effect is
                    // never stepped even though its step was a division by zero.
                    if ((_currentTime > effects.startTime) && (_currentTime <= effects.startTime + effects.duration))
                    {
                        //when you're in the action time range: calculate an incremental animation by effects.logicalinc, param1, param2 as necessary                                 
                        effects.logicalvalue += effects.logicalinc;
                        // All four running values are stepped whatever the effect kind;
                        // DrawNextFrame reads only the fields that kind uses.
                        effects.logicalvalue1 += effects.logicalinc1;
                        effects.logicalvalue2 += effects.logicalinc2;
                        effects.logicalvalue3 += effects.logicalinc3;
                    }
                } //end for (int j = 0; j < numEffects; j++)
            } //end for (int k = 0; k < _numMainChildren; k++)
        } /* end TimeLineController :: CalcNextScene method */



        //Basically erases all and redraws from beginning
        public void DrawFirstFrame()
        {

            // Clearing first removes the elements of any earlier run, so only the copies queued by
            // CalcFirstScene remain on the canvas.
            mainCanvas.Children.Clear();
            for (int i = 0; i < _nextFrameAddRemoveList.Count; i++)
            {
                if (_nextFrameAddRemoveOperation[i] == 1)
                {
                    mainCanvas.Children.Add(_nextFrameAddRemoveList[i]);
                }
                else
                {
                    mainCanvas.Children.Remove(_nextFrameAddRemoveList[i]);
                }
            }
            _nextFrameAddRemoveList.Clear();
            _nextFrameAddRemoveOperation.Clear();


        } /* end TimeLineController :: DrawFirstFrame method */




        public void DrawNextFrame()
        {

            // In "Normal" mode nothing is drawn past the end, so the elements keep their last
            // drawn state. In "Repeat" mode CalcNextScene has already reset the clock, so this
            // check does not pass.
            if (_currentTime > _endTime)
            {
                if (_playmode == "Normal")
                {
                    return;
                }
                else if (_playmode == "Repeat")
                {
                }
            }
            //this for loop mainly for enablign the add/remove mechanism - 
            //to be refreshed every other call to DrawNextFrame())
            for (int i = 0; i < _nextFrameAddRemoveList.Count; i++)
            {
                if (_nextFrameAddRemoveOperation[i] == 1)
                {
                    mainCanvas.Children.Add(_nextFrameAddRemoveList[i]);
                }
                else
                {
                    mainCanvas.Children.Remove(_nextFrameAddRemoveList[i]);
                }
            }
            _nextFrameAddRemoveList.Clear();
            _nextFrameAddRemoveOperation.Clear();
            //active animatable objects after calculating a frame - initiates at _currentTime = 1            
            AnimatableObject ao;
            for (int k = 0; k < _numMainChildren; k++)
            {
                ao = _mainChildren[k];
                int numEffects = ao._effectsList.Count;
                for (int j = 0; j < numEffects; j++)
                {
                    Effects effects = ao._effectsList[j];
                    // Uses the same window as CalcNextScene, so each draw shows the values stepped
                    // for this frame. Effects are applied in list order, so for the same property
                    // a later effect overwrites an earlier one.
                    if ((_currentTime > effects.startTime) && (_currentTime <= effects.startTime + effects.duration))
                    {
                        //when you're in the action time range: calculate an incremental animation by effects.logicalinc, param1, param2 as necessary 
                        if (effects.effectsName == "SlideFromCurrentLocation")
                        {
                            Canvas.SetLeft(ao._element, effects.logicalvalue1);
                            Canvas.SetTop(ao._element, effects.logicalvalue2);
                        }
                        else if (effects.effectsName == "SlideToCurrentLocation")
                        {
                            Canvas.SetLeft(ao._element, effects.logicalvalue1);
                            Canvas.SetTop(ao._element, effects.logicalvalue2);

                        }
                        else if (effects.effectsName == "SlideFromLeft")
                        {
                            Canvas.SetLeft(ao._element, effects.logicalvalue);
                        }
                        else if (effects.effectsName == "SlideFromRight")
                        {
                            Canvas.SetLeft(ao._element, effects.logicalvalue);
                        }
                        else if (effects.effectsName == "SlideFromTop")
                        {
                            Canvas.SetTop(ao._element, effects.logicalvalue);
                        }
                        else if (effects.effectsName == "SlideFromBottom")
                        {
                            Canvas.SetTop(ao._element, effects.logicalvalue);
                        }
                        else if (effects.effectsName == "FadeIn")
                        {
                            ao._element.Opacity = effects.logicalvalue;
                        }
                        else if (effects.effectsName == "FadeOut")
                        {
                            ao._element.Opacity = effects.logicalvalue;
                        }
                        else if (effects.effectsName == "FadeToCurrentOpacity")
                        {
                            ao._element.Opacity = effects.logicalvalue;
                        }
                        else if (effects.effectsName == "FadeFromCurrentOpacity")
                        {
                            ao._element.Opacity = effects.logicalvalue;
                        }
                        else if (effects.effectsName == "ScaleFromCurrentSize")
                        {

                            // A new transform replaces RenderTransform on every frame. If a scale
                            // and a rotation are active together, the one later in the effects
                            // list wins that frame.
                            ScaleTransform st = new ScaleTransform();
                            st.ScaleX = effects.logicalvalue1;
                            st.ScaleY = effects.logicalvalue2;
                            SetScaleTransformPoint(effects.param5, ao._element, ao._type, st);
                            ao._element.RenderTransform = st;
                        }
                        else if (effects.effectsName == "ScaleToCurrentSize")
                        {
                            ScaleTransform st = new ScaleTransform();
                            st.ScaleX = effects.logicalvalue1;
                            st.ScaleY = effects.logicalvalue2;
                            SetScaleTransformPoint(effects.param5, ao._element, ao._type, st);
                            ao._element.RenderTransform = st;
                        }
                        else if (effects.effectsName == "RotateToCurrentAngle")
                        {
                            RotateTransform rt = new RotateTransform();
                            rt.Angle = effects.logicalvalue;
                            SetRotateTransformPoint(effects.param5, ao._element, ao._type, rt);
                            ao._element.RenderTransform = rt;
                        }
                        else if (effects.effectsName == "RotateFromCurrentAngle")
                        {
                            RotateTransform rt = new RotateTransform();
                            rt.Angle = effects.logicalvalue;
                            SetRotateTransformPoint(effects.param5, ao._element, ao._type, rt);
                            ao._element.RenderTransform = rt;
                        }
                        else if (effects.effectsName == "ChangeToCurrentColor")
                        {
                            //params: udated R,G,B and A
                            if (ao._type == "TextBlock")
                            {
                                // Each channel is truncated through int to byte. For example, red
                                // falling from 255 to 0 over 40 frames steps -6.375, so after one
                                // frame 248.625 gives 248.
                                SolidColorBrush mybrush = new SolidColorBrush(new Color()
                                {
                                    R = (byte)((int)effects.logicalvalue1),
                                    G = (byte)((int)effects.logicalvalue2),
                                    B = (byte)((int)effects.logicalvalue3),
                                    A = (byte)((int)effects.logicalvalue)
                                });
                                ((TextBlock)(ao._element)).Foreground = mybrush;
                            }
                            else if (ao._type == "Shape")
                            {
                                SolidColorBrush mybrush = new SolidColorBrush(new Color()
                                {
                                    R = (byte)((int)effects.logicalvalue1),
                                    G = (byte)((int)effects.logicalvalue2),
                                    B = (byte)((int)effects.logicalvalue3),
                                    A = (byte)((int)effects.logicalvalue)
                                });
                                ((Shape)(ao._element)).Fill = mybrush;
                            }
                        }
                        else if (effects.effectsName == "ChangeFromCurrentColor")
                        {
                            //params: udated R,G,B and A
                            if (ao._type == "TextBlock")
                            {
                                SolidColorBrush mybrush = new SolidColorBrush(new Color()
                                {
                                    R = (byte)((int)effects.logicalvalue1),
                                    G = (byte)((int)effects.logicalvalue2),
                                    B = (byte)((int)effects.logicalvalue3),
                                    A = (byte)((int)effects.logicalvalue)
                                });
                                ((TextBlock)(ao._element)).Foreground = mybrush;
                            }
                            else if (ao._type == "Shape")
                            {
                                SolidColorBrush mybrush = new SolidColorBrush(new Color()
                                {
                                    R = (byte)((int)effects.logicalvalue1),
                                    G = (byte)((int)effects.logicalvalue2),
                                    B = (byte)((int)effects.logicalvalue3),
                                    A = (byte)((int)effects.logicalvalue)
                                });
                                ((Shape)(ao._element)).Fill = mybrush;
                            }
                        }
                    }
                    else if ((_currentTime <= effects.startTime) && (j == 0))
                    {
                        // Before the first effect starts, a FadeIn object is held at opacity 0 so
                        // it does not show at its saved opacity. This applies only when FadeIn is
                        // the object's first effect, and while _currentTime is at or below its
                        // startTime, the last tick before it starts to rise.
                        if (effects.effectsName == "FadeIn")
                        {
                            ao._element.Opacity = 0;
                        }
                    }
                }//end for (int j = 0; j < numEffects; j++)
            } //end for (int k = 0; k < _numMainChildren; k++)
        } /* end TimeLineController :: DrawNextFrame method */



        //Set rotation TransformPoint
        public void SetRotateTransformPoint(string param, UIElement element, string _type, RotateTransform rt)
        {
            // Turns a pivot name into a point in the element's own coordinates from its explicit
            // Width and Height. An unknown _type counts as size 0, so every pivot becomes (0,0).
            double cx;
            double cy;
            double objwidth, objheight;
            if (_type == "TextBlock")
            {
                objwidth = ((TextBlock)(element)).Width;
                objheight = ((TextBlock)(element)).Height;
            }
            else if (_type == "Image")
            {
                objwidth = ((Image)(element)).Width;
                objheight = ((Image)(element)).Height;
            }
            else if (_type == "Shape")
            {
                objwidth = ((Shape)(element)).Width;
                objheight = ((Shape)(element)).Height;
            }
            else
            {
                objwidth = 0;
                objheight = 0;
            }
            // The far edges use size minus 1. For example, a 100 by 40 element with "BottomRight"
            // pivots at (99,39), and with "Center" at (50,20).
            if (param == "Center")
            {
                cx = objwidth / 2.0;
                cy = objheight / 2.0;
            }
            else if (param == "BottomLeft")
            {
                cx = 0;
                cy = objheight - 1;
            }
            else if (param == "BottomRight")
            {
                cx = objwidth - 1;
                cy = objheight - 1;
            }
            else if (param == "TopRight")
            {
                cx = objwidth - 1;
                cy = 0;
            }
            else if (param == "Top")
            {
                cx = objwidth / 2.0;
                cy = 0;
            }
            else if (param == "Bottom")
            {
                cx = objwidth / 2.0;
                cy = objheight - 1;
            }
            else if (param == "Left")
            {
                cx = 0;
                cy = objheight / 2.0;
            }
            else if (param == "Right")
            {
                cx = objwidth - 1;
                cy = objheight / 2.0;
            }
            else
            {
                // Any other name, including null, pivots at the top-left corner (0,0).
                cx = 0;
                cy = 0;
            }
            rt.CenterX = cx;
            rt.CenterY = cy;
            //render with RenderTransform
        } /* end TimeLineController :: SetRotateTransformPoint method */



        //Set scale TransformPoint
        public void SetScaleTransformPoint(string param, UIElement element, string _type, ScaleTransform st)
        {
            // Same pivot rules as SetRotateTransformPoint, applied to a ScaleTransform, so the
            // named point stays fixed while the element grows or shrinks.
            double cx;
            double cy;
            double objwidth, objheight;
            if (_type == "TextBlock")
            {
                objwidth = ((TextBlock)(element)).Width;
                objheight = ((TextBlock)(element)).Height;
            }
            else if (_type == "Image")
            {
                objwidth = ((Image)(element)).Width;
                objheight = ((Image)(element)).Height;
            }
            else if (_type == "Shape")
            {
                objwidth = ((Shape)(element)).Width;
                objheight = ((Shape)(element)).Height;
            }
            else
            {
                objwidth = 0;
                objheight = 0;
            }
            if (param == "Center")
            {
                cx = objwidth / 2.0;
                cy = objheight / 2.0;
            }
            else if (param == "BottomLeft")
            {
                cx = 0;
                cy = objheight - 1;
            }
            else if (param == "BottomRight")
            {
                cx = objwidth - 1;
                cy = objheight - 1;
            }
            else if (param == "TopRight")
            {
                cx = objwidth - 1;
                cy = 0;
            }
            else if (param == "Top")
            {
                cx = objwidth / 2.0;
                cy = 0;
            }
            else if (param == "Bottom")
            {
                cx = objwidth / 2.0;
                cy = objheight - 1;
            }
            else if (param == "Left")
            {
                cx = 0;
                cy = objheight / 2.0;
            }
            else if (param == "Right")
            {
                cx = objwidth - 1;
                cy = objheight / 2.0;
            }
            else
            {
                cx = 0;
                cy = 0;
            }
            st.CenterX = cx;
            st.CenterY = cy;
            //render with RenderTransform
        } /* end TimeLineController :: SetScaleTransformPoint method */
        #endregion Calculation and Rendering Methods


        #region Controller Functions
        /// <summary>
        /// "XAP" loads the packaged XML and "Editor" uses a list the caller filled; any other
        /// string, including null, plays a one-effect preview. The steps run in a fixed order: load
        /// and end time, copy, first scene, handler, first draw.
        /// </summary>
        public void Start(string modestr)
        {
            /*        
            * XAP       - animation is created by Animator lib and loaded XAP XML parser mode
            * Editor    - animation is prepared as an animaton tree then passed to this controller
            * other     - plays with a preview object            
            */
            _usePreviewParam = false;
            _useAnimationTree = false;
            _useXapXML = false;
            if (modestr == "XAP")
            {
                _useXapXML = true;
            }
            else if (modestr == "Editor")
            {
                _useAnimationTree = true;
            }
            else
            {
                _usePreviewParam = true;
            }
            InitializeParameters();
            CreateDuplicateTreeFromInitial();
            CalcFirstScene(false);
            // The timer is already running, but its Tick is raised on the dispatcher thread, so no
            // frame can run before Start returns and DrawFirstFrame has placed the elements.
            // Calling Play without Stop after this attaches a second handler and runs two frames
            // per tick.
            dispatchtimer.Tick += new EventHandler(RenderFrame);
            DrawFirstFrame();
        } /* end TimeLineController :: Start method */



        public void Stop()
        {
            // Removal matches a handler with the same target and method, so this new delegate
            // detaches one earlier RenderFrame. Each Play therefore needs its own Stop.
            dispatchtimer.Tick -= new EventHandler(RenderFrame);
        } /* end TimeLineController :: Stop method */


        public void Play()
        {
            // Resumes from the current frame, since the clock and values were left where Stop
            // found them. It adds one more handler every call.
            dispatchtimer.Tick += new EventHandler(RenderFrame);
        } /* end TimeLineController :: Play method */



        public void Reset()
        {
            // Rebuilds the copy and the canvas from the loaded scene and rewinds to frame 0. The
            // timer and its handler are untouched, so playback goes on if it was running.
            CreateDuplicateTreeFromInitial();
            CalcFirstScene(false);
            DrawFirstFrame();
        } /* end TimeLineController :: Reset method */



        //Show a single frame at the next time
        public void DisplayNextFrame()
        {
            // Steps exactly one frame with the end check on, so calling it past the end behaves as
            // a tick would, freezing or restarting by _playmode.
            CalcNextScene(false);
            DrawNextFrame();
        } /* end TimeLineController :: DisplayNextFrame method */



        //Simulates timeline to _time
        //Does not calculate time, but calculates animatable object states based on given _time, as if time has passed
        public void SimulatePlayTo(double _time)
        {
            // Restarts from frame 0 and then replays frames with the end check off, so "Repeat"
            // cannot restart the run partway through.
            CreateDuplicateTreeFromInitial();
            CalcFirstScene(false);
            DrawFirstFrame();

            // Steps until _currentTime reaches _time. For example, _time 10 runs 10 steps and ends
            // at frame 10, and 9.5 also runs 10 steps. A _time of 0 or less shows only the first
            // frame. Each step is drawn, so the elements show the state at that frame.
            while (_currentTime < _time)
            {
                CalcNextScene(true);
                DrawNextFrame();
            }

        } /* end TimeLineController :: SimulatePlayTo method */
        #endregion Controller Functions
    } /* end public partial class TimeLineController : UserControl */
} /* namespace */
