/// <summary>
/// The state of a control whose face the button images draw.
/// </summary>
public enum ControlVisualState
{
    Normal,
    Hover,
    Pressed,
    Disabled
}
