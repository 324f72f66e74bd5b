/*
 * Declares installing permit zip files and ENC datasets, with an event for each kind of install,
 * and creating the SENC folder.
 */
using System;
using Chartplanner.Manager.DatasetDownloaderManager;

namespace Chartplanner.EncViewer
{
    interface ISencManager
    {
        event EventHandler<EventArgs> EncsInstalled;

        event EventHandler<EventArgs> PermitsInstalled;

        void InstallPermit(string permitZipPath);

        void InstallEncs(string dataset, DatasetManagerFactory datasetManagerFactory);

        void EnsureSencFolderExists();
    }
}
