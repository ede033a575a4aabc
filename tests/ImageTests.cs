/*
 * Draws images with ThemedImageFactory and checks single pixels, sizes and colour sets against
 * expected ARGB values. Most checks compare ToArgb integers, so a colour only has to match channel
 * by channel. Shapes are checked at edge midpoints, corners and centres. Background and face
 * colours are checked as exact greys. Gradient colours are checked as ranges.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Xunit;

public class ImageTests
{
    private readonly ThemedImageFactory factory = new ThemedImageFactory();

    /// <summary>
    /// Returns the ARGB integer of an opaque grey. For example, Grey(46) is FromArgb(46, 46, 46).
    /// Comparing integers avoids Color.Equals, which treats a named colour and an equal ARGB colour
    /// as different.
    /// </summary>
    private static int Grey(int value)
    {
        return Color.FromArgb(value, value, value).ToArgb();
    }

    private static int At(Image image, int x, int y)
    {
        // The cast throws if the factory returns an Image that is not a Bitmap.
        return ((Bitmap)image).GetPixel(x, y).ToArgb();
    }

    private static Bitmap Icon4()
    {
        // A 4x4 all-red bitmap, whose size lets tests find the icon's first and last pixels.
        var icon = new Bitmap(4, 4);
        using (Graphics graphics = Graphics.FromImage(icon))
        {
            graphics.Clear(Color.Red);
        }
        return icon;
    }

    [Fact]
    public void EdgeImageColoursOnlyTheNamedEdges()
    {
        var size = new Size(10, 8);
        // These are the midpoints of the top, right, bottom and left edges of a 10x8 image, with
        // the right at x = 9 and the bottom at y = 7. They follow the same order as edges, so m ==
        // e picks the one pixel that should be blue.
        Point[] middles = { new Point(5, 0), new Point(9, 4), new Point(5, 7), new Point(0, 4) };
        BorderEdge[] edges = { BorderEdge.Top, BorderEdge.Right, BorderEdge.Bottom, BorderEdge.Left };
        for (int e = 0; e < edges.Length; e++)
        {
            Image image = factory.CreateEdgeImage(size, edges[e], Color.Gray, Color.Blue);
            for (int m = 0; m < middles.Length; m++)
            {
                Assert.Equal((m == e ? Color.Blue : Color.Gray).ToArgb(), At(image, middles[m].X, middles[m].Y));
            }
            // The centre pixel keeps the background colour for every edge.
            Assert.Equal(Color.Gray.ToArgb(), At(image, 5, 4));
        }
        Image rectangle = factory.CreateEdgeImage(size, BorderEdge.Rectangle, Color.Gray, Color.Blue);
        foreach (Point middle in middles)
        {
            Assert.Equal(Color.Blue.ToArgb(), At(rectangle, middle.X, middle.Y));
        }
        Assert.Equal(Color.Gray.ToArgb(), At(rectangle, 5, 4));
    }

    [Fact]
    public void PatternImagesPaintBlocksBarsAndHatching()
    {
        var blocks = new List<ThemedImageFactory.ColorBlock>
        {
            new ThemedImageFactory.ColorBlock(Color.Red, new Size(4, 4), new Point(1, 1)),
            new ThemedImageFactory.ColorBlock(Color.Lime, new Size(4, 4), new Point(3, 3))
        };
        Image map = factory.CreateBlockMapImage(new Size(10, 10), Color.Blue, blocks);
        Assert.Equal(Color.Red.ToArgb(), At(map, 1, 1));
        // The blocks overlap from (3,3) to (4,4), and (4,4) is expected to be lime, so the later
        // block in the list paints over the earlier one.
        Assert.Equal(Color.Lime.ToArgb(), At(map, 4, 4));
        Assert.Equal(Color.Blue.ToArgb(), At(map, 8, 8));
        Image empty = factory.CreateBlockMapImage(new Size(10, 10), Color.Blue, new List<ThemedImageFactory.ColorBlock>());
        Assert.Equal(Color.Blue.ToArgb(), At(empty, 4, 4));

        // 30x30 with length 20: bars at x = 3, 6, ... 18, each x pixels high.
        Image stripes = factory.CreateStripedImage(new Size(30, 30), 20);
        int white = Color.White.ToArgb();
        // A bar at x = 6 in a 30-high image covers rows 30 - 6 = 24 to 29, so row 23 is background
        // grey.
        Assert.Equal(white, At(stripes, 6, 24));
        Assert.Equal(Grey(46), At(stripes, 6, 23));
        Assert.Equal(white, At(stripes, 18, 12));
        Assert.Equal(Grey(46), At(stripes, 18, 11));
        // Column 7 lies between bars, and column 21 lies past the last bar at 18.
        Assert.Equal(Grey(46), At(stripes, 7, 29));
        Assert.Equal(Grey(46), At(stripes, 21, 29));

        var seen = new HashSet<int>();
        Bitmap hatched = (Bitmap)factory.CreateHatchedImage(new Size(16, 16), HatchStyle.Cross);
        for (int x = 0; x < 16; x++)
        {
            for (int y = 0; y < 16; y++)
            {
                seen.Add(hatched.GetPixel(x, y).ToArgb());
            }
        }
        // Set equality also fails if any third colour, such as a blended pixel, appears anywhere
        // in the 16x16 image.
        Assert.Equal(new HashSet<int> { Grey(36), Grey(62) }, seen);
    }

    [Fact]
    public void ButtonImageHasBorderHighlightsAndWhiteFace()
    {
        // For a 20x10 button the test expects grey 204 on the left, right and bottom edges. It
        // expects 244 on row 1, 249 on row 2 and on columns 1 and 18, and white inside.
        Image image = factory.CreateButtonImage(new Size(20, 10));
        Assert.Equal(Grey(204), At(image, 0, 5));
        Assert.Equal(Grey(204), At(image, 19, 5));
        Assert.Equal(Grey(204), At(image, 5, 9));
        Assert.Equal(Grey(244), At(image, 5, 1));
        Assert.Equal(Grey(249), At(image, 5, 2));
        Assert.Equal(Grey(249), At(image, 1, 5));
        Assert.Equal(Grey(249), At(image, 18, 5));
        Assert.Equal(Color.White.ToArgb(), At(image, 5, 5));
    }

    [Fact]
    public void LabelImagesWithoutTextDrawThreeRings()
    {
        var size = new Size(20, 10);
        // An empty text and a null text must give the same drawing, and so must the scaled
        // variant.
        Image[] images =
        {
            factory.CreateLabelImage(size, ""),
            factory.CreateLabelImage(size, null),
            factory.CreateScaledLabelImage(size, null, 8f, 3)
        };
        foreach (Image image in images)
        {
            // The outermost pixel is 77, the next ring is 37 on both sides (1,1) and (18,8), and
            // from (2,2) inward the fill is 46.
            Assert.Equal(Grey(77), At(image, 0, 0));
            Assert.Equal(Grey(37), At(image, 1, 1));
            Assert.Equal(Grey(37), At(image, 18, 8));
            Assert.Equal(Grey(46), At(image, 2, 2));
            Assert.Equal(Grey(46), At(image, 10, 5));
        }
        // A call that throws while drawing does not keep later calls out.
        Assert.Throws<OverflowException>(() => factory.CreateScaledLabelImage(size, "Label", 8f, int.MaxValue));
        // The call above passed int.MaxValue as its last argument; this call with 3 must still
        // return an image.
        Assert.NotNull(factory.CreateScaledLabelImage(size, null, 8f, 3));
    }

    [Fact]
    public void StateButtonsTakeTheStateFaceAndPlaceTheIcon()
    {
        var size = new Size(20, 10);
        // Each state maps to its expected centre grey. (ControlVisualState)99 is no defined member
        // and expects the Normal face, 248.
        var faces = new Dictionary<ControlVisualState, int>
        {
            { ControlVisualState.Normal, 248 },
            { ControlVisualState.Hover, 240 },
            { ControlVisualState.Pressed, 233 },
            { ControlVisualState.Disabled, 222 },
            { (ControlVisualState)99, 248 }
        };
        foreach (var face in faces)
        {
            Image image = factory.CreateTextButtonImage(size, "", face.Key, 0);
            Assert.Equal(Grey(face.Value), At(image, 10, 5));
            // Row 8, one above the bottom, is 211 whatever the state.
            Assert.Equal(Grey(211), At(image, 10, 8));
        }

        // Height 10 and a 4-pixel icon put it at y = 5 - 2 = 3.
        Image button = factory.CreateIconButtonImage(size, "", Icon4(), 3, 0, ControlVisualState.Hover);
        // The icon's x comes straight from the 3 argument, so it covers x and y 3 to 6, and the
        // pixels just outside show the hover face 240.
        Assert.Equal(Color.Red.ToArgb(), At(button, 3, 3));
        Assert.Equal(Color.Red.ToArgb(), At(button, 6, 6));
        Assert.Equal(Grey(240), At(button, 2, 3));
        Assert.Equal(Grey(240), At(button, 7, 7));
    }

    [Fact]
    public void GradientFacesShowNormalAndHoverOnly()
    {
        var size = new Size(20, 10);
        Color normal = ((Bitmap)factory.CreateGradientButtonImage(size, ControlVisualState.Normal, "")).GetPixel(10, 5);
        // The test accepts a band of greys at the centre, not one value.
        Assert.True(normal.R == normal.G && normal.G == normal.B && normal.R >= 70 && normal.R <= 106);
        Color hover = ((Bitmap)factory.CreateGradientButtonImage(size, ControlVisualState.Hover, "")).GetPixel(10, 5);
        Assert.True(hover.B > hover.R && hover.B >= 78 && hover.B <= 91);
        foreach (ControlVisualState state in new[] { ControlVisualState.Pressed, ControlVisualState.Disabled })
        {
            // Only Normal and Hover draw a face; the other states leave the centre black, as is
            // the corner (0,0) even for Normal.
            Assert.Equal(Color.Black.ToArgb(), At(factory.CreateGradientButtonImage(size, state, ""), 10, 5));
        }
        Assert.Equal(Color.Black.ToArgb(), At(factory.CreateGradientButtonImage(size, ControlVisualState.Normal, ""), 0, 0));

        Image icon = factory.CreateGradientIconImage(size, ControlVisualState.Pressed, Icon4(), new Point(2, 3), "");
        Assert.Equal(Color.Red.ToArgb(), At(icon, 2, 3));
        Assert.Equal(Color.Red.ToArgb(), At(icon, 5, 6));
        // An icon placed at (2,3) covers up to (5,6), so (6,7) just past it is still black.
        Assert.Equal(Color.Black.ToArgb(), At(icon, 6, 7));
    }

    [Fact]
    public void ResizeBitmapKeepsResolutionAndEdgeColour()
    {
        var source = new Bitmap(4, 4);
        source.SetResolution(150f, 150f);
        using (Graphics graphics = Graphics.FromImage(source))
        {
            graphics.Clear(Color.Red);
        }
        Bitmap result = ThemedImageFactory.ResizeBitmap(source, 9, 6);
        Assert.Equal(new Size(9, 6), result.Size);
        Assert.Equal(150f, result.HorizontalResolution);
        // The centre (4,3) must be pure red; the rim is checked separately below.
        Assert.Equal(Color.Red.ToArgb(), result.GetPixel(4, 3).ToArgb());
        // libgdiplus ignores the wrap mode and fades the rim's alpha, so only its colour is checked.
        foreach (Color edge in new[] { result.GetPixel(0, 0), result.GetPixel(8, 5) })
        {
            // R > 250 allows for blending at the rim while G and B must stay 0.
            Assert.True(edge.R > 250 && edge.G == 0 && edge.B == 0);
        }
    }

    [Fact]
    public void VerticalTextImageIsSizedFromTheTextAndPadding()
    {
        var size = new Size(40, 200);
        Image plain = factory.CreateVerticalTextImage(size, "Label", 10f, "DejaVu Sans", new Point(0, 0), Color.Black);
        Image padded = factory.CreateVerticalTextImage(size, "Label", 10f, "DejaVu Sans", new Point(3, 5), Color.Black);
        Image longer = factory.CreateVerticalTextImage(size, "A longer label", 10f, "DejaVu Sans", new Point(0, 0), Color.Black);
        // Padding (3,5) adds 2 * 3 to the width and 2 * 5 to the height, so it applies on both
        // sides. The sizes depend on the DejaVu Sans font being installed.
        Assert.Equal(new Size(plain.Width + 6, plain.Height + 10), padded.Size);
        Assert.True(plain.Width > 4 && plain.Height > 4);
        // A longer text makes the image taller, so the text runs along the height.
        Assert.True(longer.Height > plain.Height);
    }
}
