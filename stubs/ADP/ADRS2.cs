// Stand-in for the ADP desktop SDK's ADP.ADRS2 application object (COM); the SDK is not installed here.
namespace ADP.ADRS2
{
    public interface Application
    {
        bool Visible { get; set; }
    }

    public class ApplicationClass : Application
    {
        public ApplicationClass()
        {
            throw NotInstalled.Error("ADP.ADRS2." + nameof(ApplicationClass));
        }

        public bool Visible { get; set; }
    }
}
