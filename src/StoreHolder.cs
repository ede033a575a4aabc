/// <summary>
/// Holds a private DataStore created along with each instance.
/// </summary>
public sealed class StoreHolder
{
    private DataStore store = new DataStore();

    public StoreHolder()
    {
    }
}
