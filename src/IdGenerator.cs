/// <summary>
/// Returns 0, 1, 2 and onward from one static counter.
/// </summary>
public sealed class IdGenerator
{
    public IdGenerator()
    {
    }

    private static int counter = 0;

    public static int NextId()
    {
        return counter++;
    }
}
