// Stand-in for the ADP desktop SDK's ADP.Updating objects (COM); the SDK is not installed here.
namespace ADP.Updating
{
    public interface UpdateState
    {
        string DataUpdateStatus { get; }
        int DrawCertificate();
    }

    public class UpdateStateClass : UpdateState
    {
        public UpdateStateClass()
        {
            throw NotInstalled.Error("ADP.Updating." + nameof(UpdateStateClass));
        }

        public string DataUpdateStatus => throw NotInstalled.Error(nameof(UpdateStateClass));
        public int DrawCertificate() => throw NotInstalled.Error(nameof(UpdateStateClass));
    }

    public interface ApplyDataUpdates
    {
        void StartWizard();
    }

    public class ApplyDataUpdatesClass : ApplyDataUpdates
    {
        public ApplyDataUpdatesClass()
        {
            throw NotInstalled.Error("ADP.Updating." + nameof(ApplyDataUpdatesClass));
        }

        public void StartWizard() => throw NotInstalled.Error(nameof(ApplyDataUpdatesClass));
    }
}
