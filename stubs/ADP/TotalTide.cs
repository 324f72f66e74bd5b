// Stand-in for the ADP desktop SDK's ADP.TotalTide application object (COM); the SDK is not installed here.
namespace ADP.TotalTide
{
    public interface Application2
    {
        bool Visible { get; set; }
    }

    public class Application2Class : Application2
    {
        public Application2Class()
        {
            throw NotInstalled.Error("ADP.TotalTide." + nameof(Application2Class));
        }

        public bool Visible { get; set; }
    }
}
