/*
 * Redirects Console.Out to a StringWriter and compares the lines TaskbarManager prints, one per
 * call. It checks that overlay, progress and reset calls reach the taskbar, and that an overlay
 * animation resets it exactly once.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.WindowsAPICodePack.Taskbar;
using Xunit;

public class TaskbarTests
{
    private static string[] Lines(StringWriter output)
    {
        // RemoveEmptyEntries drops the empty piece after the final newline.
        return output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
    }

    private static StringWriter Capture()
    {
        var output = new StringWriter();
        Console.SetOut(output);
        return output;
    }

    [Fact]
    public void OverlayProgressAndResetReachTheTaskbar()
    {
        StringWriter output = Capture();
        Icon icon = SystemIcons.Application;
        ThemedImageFactory.SetTaskbarOverlay(icon);
        ThemedImageFactory.SetTaskbarProgress(30, 100, TaskbarProgressBarState.Paused);
        ThemedImageFactory.ResetTaskbarIndicators();
        // A reset is three calls: a null overlay printed as none, progress 100/100, and state
        // NoProgress.
        Assert.Equal(new[]
        {
            "SetOverlayIcon " + icon.Width + "x" + icon.Height,
            "SetProgressValue 30/100",
            "SetProgressState Paused",
            "SetOverlayIcon none",
            "SetProgressValue 100/100",
            "SetProgressState NoProgress"
        }, Lines(output));
    }

    [Fact]
    public void OverlayAnimationResetsOnceAfterTheInterval()
    {
        StringWriter output = Capture();
        ThemedImageFactory.StartOverlayAnimation(50);
        var watch = Stopwatch.StartNew();
        // DoEvents processes pending window messages, so callbacks that need the message loop can
        // run. The loop gives up after 5 seconds.
        while (Lines(output).Length < 3 && watch.ElapsedMilliseconds < 5000)
        {
            Application.DoEvents();
        }
        // Four more intervals pass without a second reset.
        long reset = watch.ElapsedMilliseconds;
        while (watch.ElapsedMilliseconds < reset + 200)
        {
            Application.DoEvents();
        }
        // Exactly three lines means starting the animation printed nothing and no second reset
        // came.
        Assert.Equal(new[] { "SetOverlayIcon none", "SetProgressValue 100/100", "SetProgressState NoProgress" }, Lines(output));
    }
}
