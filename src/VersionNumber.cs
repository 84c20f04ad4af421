/// <summary>
/// Holds the leading major and minor version numbers as a constant.
/// </summary>
internal class VersionNumber
{
    public const string MajorMinorPrefix = "7.13.";
}
