/// <summary>
/// Who first called StringDecryptor, as its static constructor records it.
/// </summary>
[System.Flags]
internal enum GuardFlags
{
    RuntimeCaller = 2,
    NoCaller = 4,
    ForeignCaller = 8,
    OwnCaller = 16
}
