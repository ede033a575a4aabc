/*
 * Builds seven themed images and saves each as a PNG in the output folder, updating the taskbar
 * progress after each save. It makes one edge image, one button image per ControlVisualState value
 * (four states), one hover gradient image and one block map, all at 96x28. Every image goes into a
 * dictionary keyed by its file name stem, so a repeated key would throw before anything is saved.
 * Each save raises the progress by one out of the dictionary's count. The taskbar indicators are
 * reset at the end.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Microsoft.WindowsAPICodePack.Taskbar;

/// <summary>
/// Saves a few themed images as PNG files in the folder given as the first argument ("out" when
/// none is given), showing progress on the taskbar.
/// </summary>
internal static class Program
{
    private static void Main(string[] args)
    {
        CommandLineArgs.SetArguments(args);
        string folder = CommandLineArgs.GetArguments().Length > 0 ? CommandLineArgs.GetArguments()[0] : "out";
        // Does nothing if the folder exists, but without it Image.Save would fail on a missing
        // folder.
        Directory.CreateDirectory(folder);

        ThemedImageFactory factory = new ThemedImageFactory();
        Size size = new Size(96, 28);
        Dictionary<string, Image> images = new Dictionary<string, Image>();
        images.Add("edge-rectangle", factory.CreateEdgeImage(size, BorderEdge.Rectangle, Color.White, Color.SteelBlue));
        foreach (ControlVisualState state in Enum.GetValues(typeof(ControlVisualState)))
        {
            // Gives the keys button-normal, button-hover, button-pressed and button-disabled, so
            // no key repeats.
            images.Add("button-" + state.ToString().ToLowerInvariant(), factory.CreateTextButtonImage(size, "", state, 0));
        }
        images.Add("gradient-hover", factory.CreateGradientButtonImage(size, ControlVisualState.Hover, ""));
        List<ThemedImageFactory.ColorBlock> blocks = new List<ThemedImageFactory.ColorBlock>();
        blocks.Add(new ThemedImageFactory.ColorBlock(Color.IndianRed, new Size(40, 16), new Point(6, 6)));
        blocks.Add(new ThemedImageFactory.ColorBlock(Color.SeaGreen, new Size(40, 16), new Point(30, 10)));
        images.Add("block-map", factory.CreateBlockMapImage(size, Color.FromArgb(46, 46, 46), blocks));

        int done = 0;
        foreach (KeyValuePair<string, Image> image in images)
        {
            string path = Path.Combine(folder, image.Key + ".png");
            image.Value.Save(path, ImageFormat.Png);
            Console.WriteLine("wrote " + path);
            done++;
            // After the third of the seven images this reports 3/7, and the last save reports 7/7.
            ThemedImageFactory.SetTaskbarProgress(done, images.Count, TaskbarProgressBarState.Normal);
        }
        ThemedImageFactory.ResetTaskbarIndicators();
    }
}
