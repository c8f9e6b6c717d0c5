/*
 * Each test starts a package through Player, advances it tick by tick and reads positions,
 * opacities, transforms and brushes off the stage. The expected numbers come from the fixed 600 by
 * 400 movie and the Text and Box items: an effect starting at frame 1 holds its start value on the
 * first tick and moves one 1/40 step per later tick, so it ends on tick 41. The cases cover timing
 * and repeat, restarting, an empty package, startup errors, slide edges, anchor points, colours,
 * fade-in holding and backgrounds.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Xunit;
using static Animaton.Tests.Player;

namespace Animaton.Tests
{
    public class PlayerTests
    {
        /// <summary>
        /// A 200 by 40 text block at (100, 50); its size sets how far off stage the slides start
        /// and end.
        /// </summary>
        private const string Text = "Text=\"Hello\" FontFamily=\"Arial\" FontSize=\"24\" Foreground=\"#FF000000\" Width=\"200\" Height=\"40\" Canvas.Left=\"100\" Canvas.Top=\"50\" Panel.ZIndex=\"1\"";
        /// <summary>
        /// An 80 by 60 box at (300, 200); its size gives the anchor points in the scale and rotate
        /// test.
        /// </summary>
        private const string Box = "Fill=\"#FFFF0000\" Stroke=\"#FF0000FF\" StrokeThickness=\"3\" Width=\"80\" Height=\"60\" Canvas.Left=\"300\" Canvas.Top=\"200\" Panel.ZIndex=\"2\"";

        [Fact]
        public void PlaysTheEffectsOfAnimatonXmlOnTheTimerAndRepeats()
        {
            Player player = Start(Xml(Movie(),
                Item("TextBlock"), Element("TextBlock", Text), Effect("SlideFromLeft"),
                Item("Shape"), Element("Rectangle", Box), Effect("FadeIn")));

            Assert.Equal(600, player.Stage.Width);
            Assert.Equal(400, player.Stage.Height);
            Assert.Equal(Colors.White, ((SolidColorBrush)player.Stage.Background).Color);
            Assert.Equal(600, ((FrameworkElement)player.Host.Application.RootVisual).Width);
            Assert.Equal(2, player.Stage.Children.Count);
            // Before any tick the entry slide already puts the text one width left of the stage,
            // at -200.
            Assert.Equal(-200, Canvas.GetLeft(player.Child<TextBlock>(0)));
            Assert.Equal("Hello", player.Child<TextBlock>(0).Text);
            Assert.Equal(3, player.Child<Rectangle>(1).StrokeThickness);

            player.Tick(1);
            Assert.Equal(0, player.Child<Rectangle>(1).Opacity);
            player.Tick(9);
            // Ten ticks are nine steps of 300 / 40 = 7.5, so -200 + 67.5 = -132.5, and the fade is
            // at 9 / 40 = 0.225.
            Assert.Equal(-132.5, Canvas.GetLeft(player.Child<TextBlock>(0)), 9);
            Assert.Equal(0.225, player.Child<Rectangle>(1).Opacity, 9);

            player.Tick(31);
            // Tick 41 is the fortieth step, leaving both effects at their targets.
            Assert.Equal(100, Canvas.GetLeft(player.Child<TextBlock>(0)), 9);
            Assert.Equal(1, player.Child<Rectangle>(1).Opacity, 9);

            player.Tick(1);
            // With PlayMode Repeat, tick 42 returns both items to their start values.
            Assert.Equal(-200, Canvas.GetLeft(player.Child<TextBlock>(0)));
            Assert.Equal(0, player.Child<Rectangle>(1).Opacity);
        }

        [Fact]
        public void StartingAgainLeavesOneTimerDrivingTheFrames()
        {
            Player player = Start(Xml(Movie(), Item("TextBlock"), Element("TextBlock", Text), Effect("SlideFromLeft")));
            // The package's own copy of the player, loaded apart from the one the tests reference.
            dynamic controller = ((Grid)((UserControl)player.Host.Application.RootVisual).Content).Children[0];

            controller.Start("XAP");
            player.Tick(10);
            // Ten ticks after starting again still give exactly nine 7.5 steps, so only one timer
            // moves the frames.
            Assert.Equal(-132.5, Canvas.GetLeft(player.Child<TextBlock>(0)), 9);

            controller.Stop();
            player.Tick(10);
            // After Stop nothing advances the frames, so the position stays put.
            Assert.Equal(-132.5, Canvas.GetLeft(player.Child<TextBlock>(0)), 9);
        }

        [Fact]
        public void APackageWithoutAnimatonXmlPlaysAnEmptyStage()
        {
            Player player = Start();
            player.Tick(3);

            Assert.Empty(player.Stage.Children);
            // Without Animaton.xml the stage keeps a 400 by 300 size.
            Assert.Equal(400, player.Stage.Width);
            Assert.Equal(300, player.Stage.Height);
        }

        [Fact]
        public void AnErrorAtStartupIsReportedToThePage()
        {
            (Player player, string page) = StartReportingErrors(Xml(Movie(), Item("Shape"), Element("Polygon", "Points=\"0,0 10,0 5,5\""), Effect("FadeIn")));

            // A Polygon item with a fade makes startup throw, so no root visual is set.
            Assert.Null(player.Host.Application.RootVisual);
            // Taking the text from a new exception's Message matches the runtime's own wording for
            // NullReferenceException.
            Assert.StartsWith("throw new Error(\"Unhandled Error in Silverlight 2 Application " + new NullReferenceException().Message, page);
        }

        // Starts the package with standard error, where the page's script goes, caught.
        private static (Player, string) StartReportingErrors(params (string, object)[] entries)
        {
            TextWriter console = Console.Error;
            var page = new StringWriter();
            // Console.Error is process-wide, which is why the test assembly does not run tests in
            // parallel.
            Console.SetError(page);
            try
            {
                // Tuple elements are evaluated left to right, so Start finishes before the
                // captured text is read and it includes startup output.
                return (Start(entries), page.ToString());
            }
            finally
            {
                // Restored even when Start throws, so later tests write to the real stream.
                Console.SetError(console);
            }
        }

        [Theory]
        [InlineData("SlideFromLeft", "Entry", true, -200, 100)]
        [InlineData("SlideFromLeft", "Exit", true, 100, 600)]
        [InlineData("SlideFromRight", "Entry", true, 600, 100)]
        [InlineData("SlideFromRight", "Exit", true, 100, -200)]
        [InlineData("SlideFromTop", "Entry", false, -40, 50)]
        [InlineData("SlideFromTop", "Exit", false, 50, 400)]
        [InlineData("SlideFromBottom", "Entry", false, 400, 50)]
        [InlineData("SlideFromBottom", "Exit", false, 50, -40)]
        public void SlidesRunFromAndToTheStageEdges(string name, string type, bool horizontal, double start, double end)
        {
            // Left edge -200 is minus the text width, right edge 600 the stage width, top edge -40
            // minus the text height and bottom edge 400 the stage height; entries end and exits
            // start at the placed (100, 50).
            Player player = Start(Xml(Movie(), Item("TextBlock"), Element("TextBlock", Text), Effect(name, type)));
            Func<double> position = () => horizontal ? Canvas.GetLeft(player.Child<TextBlock>(0)) : Canvas.GetTop(player.Child<TextBlock>(0));

            Assert.Equal(start, position());
            player.Tick(41);
            Assert.Equal(end, position(), 9);
        }

        [Theory]
        [InlineData("Center", 40, 30)]
        [InlineData("BottomRight", 79, 59)]
        [InlineData("Top", 40, 0)]
        [InlineData("", 0, 0)]
        public void ScaleAndRotateTurnAboutTheirAnchorPoint(string anchor, double x, double y)
        {
            Player player = Start(Xml(Movie(),
                Item("Shape"), Element("Rectangle", Box), Effect("ScaleFromCurrentSize", more: "startTime=\"1\" duration=\"40\" param1=\"3\" param2=\"2\" param5=\"" + anchor + "\""),
                Item("Shape"), Element("Ellipse", Box), Effect("RotateFromCurrentAngle", more: "startTime=\"1\" duration=\"40\" param1=\"-90\" param5=\"" + anchor + "\"")));
            player.Tick(41);

            var scale = (ScaleTransform)player.Child<Rectangle>(0).RenderTransform;
            // Center is (80 / 2, 60 / 2) = (40, 30), BottomRight is (80 - 1, 60 - 1) = (79, 59),
            // Top is (40, 0) and an empty anchor leaves (0, 0); rounding to 9 places absorbs error
            // from the stepped values.
            Assert.Equal((3.0, 2.0, x, y), (Math.Round(scale.ScaleX, 9), Math.Round(scale.ScaleY, 9), scale.CenterX, scale.CenterY));
            var rotate = (RotateTransform)player.Child<Ellipse>(1).RenderTransform;
            Assert.Equal((-90.0, x, y), (Math.Round(rotate.Angle, 9), rotate.CenterX, rotate.CenterY));
        }

        [Fact]
        public void ColourEffectsMoveBetweenTheParametersAndTheSavedColour()
        {
            // param1 to param3 act as red, green and blue, as the end colours show.
            const string toRed = "startTime=\"1\" duration=\"40\" param1=\"255\" param2=\"50\" param3=\"50\" param4=\"255\"";
            Player player = Start(Xml(Movie(),
                Item("TextBlock"), Element("TextBlock", Text), Effect("ChangeToCurrentColor", more: toRed),
                Item("Shape"), Element("Rectangle", Box), Effect("ChangeFromCurrentColor", more: "startTime=\"1\" duration=\"40\" param1=\"0\" param2=\"0\" param3=\"255\" param4=\"255\"")));

            player.Tick(21);
            // Tick 21 is 20 of 40 steps: the text moves from (255, 50, 50) toward its saved black,
            // so red 127.5 comes out as 127 (0x7F) and green and blue 25 (0x19); the box moves
            // from its saved red toward blue, 127 each.
            Assert.Equal("#FF7F1919", player.Child<TextBlock>(0).Foreground.ToString());
            Assert.Equal("#FF7F007F", player.Child<Rectangle>(1).Fill.ToString());
            player.Tick(20);
            // ChangeToCurrentColor ends on the element's saved colour and ChangeFromCurrentColor
            // on the parameters.
            Assert.Equal("#FF000000", player.Child<TextBlock>(0).Foreground.ToString());
            Assert.Equal("#FF0000FF", player.Child<Rectangle>(1).Fill.ToString());
        }

        [Fact]
        public void AFadeInIsHeldAtZeroBeforeItsStartOnlyAsTheFirstEffect()
        {
            string late = "startTime=\"5\" duration=\"40\"";
            Player player = Start(Xml(Movie(),
                Item("Shape"), Element("Rectangle", Box), Effect("FadeIn", more: late),
                Item("Shape"), Element("Ellipse", Box), Effect("ScaleFromCurrentSize", more: late), Effect("FadeIn", more: late)));

            player.Tick(3);
            // Before frame 5 the fade that is the rectangle's first effect holds it at 0, while
            // the ellipse, whose fade follows a scale, keeps full opacity.
            Assert.Equal(0, player.Child<Rectangle>(0).Opacity);
            Assert.Equal(1, player.Child<Ellipse>(1).Opacity);
            player.Tick(3);
            // Tick 6 is one step past frame 5, giving 1 / 40 = 0.025.
            Assert.Equal(0.025, player.Child<Rectangle>(0).Opacity, 9);
        }

        [Fact]
        public void TheBackgroundIsTheColourOrElseThePicture()
        {
            Player coloured = Start(Xml(Movie("BackgroundBrush=\"#80336699\" ImageSrc=\"{x:Null}\"")));
            Assert.Equal("#80336699", coloured.Stage.Background.ToString());

            // With ImageSrc set, the picture is used instead of the BackgroundBrush colour.
            string picture = "ImageSrc=\"file:///C:/pictures/sky.png\" BackgroundBrush=\"#FF336699\"";
            string image = "<ImageObject Source=\"file:///C:/pictures/sky.png\" Stretch=\"Fill\" Width=\"80\" Height=\"60\" av:Canvas.Left=\"10\" av:Canvas.Top=\"20\" av:Panel.ZIndex=\"3\" xmlns=\"clr-namespace:Net.PelriNex.Studio.ValueObjects;assembly=Animator\" xmlns:av=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" />";
            // The package holds the picture under just its file name, sky.png, not the full path
            // given in ImageSrc.
            Player pictured = Start(Xml(Movie(picture), Item("Image"), image, Effect("FadeIn")), ("sky.png", new byte[] { 137, 80, 78, 71 }));
            var brush = (ImageBrush)pictured.Stage.Background;
            Assert.IsType<BitmapImage>(brush.ImageSource);
            Assert.Equal(Stretch.Fill, brush.Stretch);
            var shown = pictured.Child<Image>(0);
            Assert.Equal((10.0, 20.0, 3, 80.0), (Canvas.GetLeft(shown), Canvas.GetTop(shown), Canvas.GetZIndex(shown), shown.Width));
            Assert.IsType<BitmapImage>(shown.Source);

            (Player missing, string page) = StartReportingErrors(Xml(Movie(picture), Item("TextBlock"), Element("TextBlock", Text)));
            // The same movie without sky.png fails at startup and reports a NullReferenceException
            // to the page.
            Assert.Null(missing.Host.Application.RootVisual);
            Assert.StartsWith("throw new Error(\"Unhandled Error in Silverlight 2 Application " + new NullReferenceException().Message, page);
        }
    }
}
