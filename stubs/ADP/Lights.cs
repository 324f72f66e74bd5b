// Stand-in for the ADP desktop SDK's ADP.Lights application object (COM); the SDK is not installed here.
namespace ADP.Lights
{
    public interface Application
    {
        bool Visible { get; set; }
    }

    public class ApplicationClass : Application
    {
        public ApplicationClass()
        {
            throw NotInstalled.Error("ADP.Lights." + nameof(ApplicationClass));
        }

        public bool Visible { get; set; }
    }
}
