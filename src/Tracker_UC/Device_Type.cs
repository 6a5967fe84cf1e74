namespace Tracker_UC
{
    /// <summary>
    /// Tracker models this tool sets up; Program maps each to the version prefix it reports.
    /// </summary>
    public enum Device_Type
    {
        GL500M,
        GL501M
    }
}
