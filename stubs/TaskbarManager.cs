// Stand-in for the Windows taskbar API (Microsoft.WindowsAPICodePack.Taskbar), which no registry
// serves and these machines lack. It keeps what it is given and prints one line a call, so that a
// run shows what the taskbar would show.
using System;
using System.Drawing;

namespace Microsoft.WindowsAPICodePack.Taskbar
{
    public enum TaskbarProgressBarState
    {
        NoProgress,
        Indeterminate,
        Normal,
        Error,
        Paused
    }

    public sealed class TaskbarManager
    {
        public static readonly TaskbarManager Instance = new TaskbarManager();

        private Icon overlay;
        private int value;
        private int maximum;
        private TaskbarProgressBarState state;

        public void SetOverlayIcon(Icon icon, string accessibilityText)
        {
            overlay = icon;
            Console.WriteLine("SetOverlayIcon " + (icon == null ? "none" : icon.Width + "x" + icon.Height));
        }

        public void SetProgressValue(int currentValue, int maximumValue)
        {
            value = currentValue;
            maximum = maximumValue;
            Console.WriteLine("SetProgressValue " + value + "/" + maximum);
        }

        public void SetProgressState(TaskbarProgressBarState newState)
        {
            state = newState;
            Console.WriteLine("SetProgressState " + state);
        }
    }
}
