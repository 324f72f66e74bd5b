// Stand-in for the ADP desktop SDK's ADP.Licensing objects (COM); the SDK is not installed here, so nothing is ever activated.
namespace ADP.Licensing
{
    public interface Settings
    {
        string WebServiceURL_Activate { get; }
    }

    public class SettingsClass : Settings
    {
        public SettingsClass()
        {
            throw NotInstalled.Error("ADP.Licensing." + nameof(SettingsClass));
        }

        public string WebServiceURL_Activate => throw NotInstalled.Error(nameof(SettingsClass));
    }

    public interface KeyManager
    {
        string LicenceStatus { get; }
        string LicenceWarningMessage { get; }
        bool NeedToRunWizard { get; }
        bool RunWizard(int mode);
        void AddKey(string key);
        string ActivationRequest(bool isMain);
    }

    public class KeyManagerClass : KeyManager
    {
        public KeyManagerClass()
        {
            throw NotInstalled.Error("ADP.Licensing." + nameof(KeyManagerClass));
        }

        public string LicenceStatus => throw NotInstalled.Error(nameof(KeyManagerClass));
        public string LicenceWarningMessage => throw NotInstalled.Error(nameof(KeyManagerClass));
        public bool NeedToRunWizard => throw NotInstalled.Error(nameof(KeyManagerClass));
        public bool RunWizard(int mode) => throw NotInstalled.Error(nameof(KeyManagerClass));
        public void AddKey(string key) => throw NotInstalled.Error(nameof(KeyManagerClass));
        public string ActivationRequest(bool isMain) => throw NotInstalled.Error(nameof(KeyManagerClass));
    }
}
