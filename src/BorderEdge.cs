/// <summary>
/// The edge that CreateEdgeImage draws; Rectangle draws all four.
/// </summary>
public enum BorderEdge
{
    Top,
    Right,
    Bottom,
    Left,
    Rectangle
}
