// Stand-in for the ADP desktop SDK's ADP.ADRS6 application object (COM); the SDK is not installed here.
namespace ADP.ADRS6
{
    public interface Application
    {
        bool Visible { get; set; }
        string Version { get; }
    }

    public class ApplicationClass : Application
    {
        public ApplicationClass()
        {
            throw NotInstalled.Error("ADP.ADRS6." + nameof(ApplicationClass));
        }

        public bool Visible { get; set; }
        public string Version => throw NotInstalled.Error(nameof(ApplicationClass));
    }
}
