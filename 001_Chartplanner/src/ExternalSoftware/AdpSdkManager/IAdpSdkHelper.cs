/*
 * Contract over the ADP SDK: activation, app and data versions, licence expiry and warning text,
 * whether a wizard must run, saving a certificate, and starting its tools and wizards.
 */
using System;
using Dalmefen.Shared.Net.DateTimeHelpers;

namespace Chartplanner.ExternalSoftware.AdpSdkManager
{
    public interface IAdpSdkHelper
    {
        void ActivateAdpOnline();
        Version GetAdpAppVersion();
        YearWeek GetAdpDataVersion();
        DateTime? GetAdpLicenceExpiryDate();
        string GetLicenseWarningMessage();
        bool GetNeedToRunWizard();
        bool IsAdpActivated();
        void ReleaseSdkObjects();
        void StartAdrs1345();
        void StartAdrs2();
        void StartAdrs6();
        void StartDataUpdateWizard();
        /// <summary>
        /// Unlike the other Start methods, this one returns a bool, so the caller gets an outcome
        /// from the licence wizard.
        /// </summary>
        bool StartLicenseWizard();
        void StartLights();
        void StartTotalTide();
        void SaveAdpCertificate(string path);
    }
}
