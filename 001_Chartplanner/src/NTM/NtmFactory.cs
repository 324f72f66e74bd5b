namespace Chartplanner.NTM
{
    /// <summary>
    /// Entry point of the NtM tab's parts: the repositories and the functions on the NtM folders.
    /// </summary>
    public class NtmFactory
    {
        public Repos Repository { get; } = new Repos();

        public Functions.NtmFunctions Functions { get; } = new Functions.NtmFunctions();
    }
}
