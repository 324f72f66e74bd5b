// Stand-in for the ADP desktop SDK's ADP.ADRS application object (COM); the SDK is not installed here.
namespace ADP.ADRS
{
    public interface Application
    {
        bool Visible { get; set; }
    }

    public class ApplicationClass : Application
    {
        public ApplicationClass()
        {
            throw NotInstalled.Error("ADP.ADRS." + nameof(ApplicationClass));
        }

        public bool Visible { get; set; }
    }
}
