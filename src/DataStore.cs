/// <summary>
/// Sealed class with only an empty public constructor and no state.
/// </summary>
public sealed class DataStore
{
    public DataStore()
    {
    }
}
