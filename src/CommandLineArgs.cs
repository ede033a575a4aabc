/// <summary>
/// Stores one shared argument array statically: SetArguments writes it, GetArguments returns it.
/// </summary>
public sealed class CommandLineArgs
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private static string[] arguments;

    public CommandLineArgs()
    {
    }

    public static string[] GetArguments()
    {
        // Null until SetArguments is first called.
        return arguments;
    }

    public static void SetArguments(string[] args)
    {
        arguments = args;
    }
}
