/*
 * Downloads a URL to a local file on the calling thread, reporting percentage progress and
 * offering cancellation through an optional progress indicator. StartDownload copies the request
 * into fields, subscribes CancelClick to OnCancel, then runs TransferBytes and TransferComplete in
 * that order. TransferComplete is reached only if TransferBytes returns without throwing. The web
 * request is held in a field so CancelClick, raised from the indicator, can abort it mid-transfer.
 */
using System;
using System.IO;
using System.Net;
using System.Windows;
using Chartplanner.Helper.Net;
using Chartplanner.Manager.UserInteraction;

namespace Chartplanner.Manager
{
    class DownloadHandler : IDownloadHandler
    {
        private String _url;
        private long   _fileLength;
        private long   _bytesDownloaded;
        private String _fileDestination;
        private bool   _closeWindowOnFinish;
        private IProgressIndicator _procressIndicator;
        private WebRequest _webRequest;

        public void StartDownload(DownloadHandlerRequest request, IProgressIndicator progressIndicator = null)
        {
            _procressIndicator = progressIndicator;
            
            Check.Argument.IsNotValidObject(request, "request");

            _fileLength         = request.length;
            _url                = request.url;
            _fileDestination    = request.fileDestination;
            _closeWindowOnFinish = request.closeWindowOnFinish;

            // Integer division truncates, so 5,242,880 bytes shows as 5 MB and anything under 1 MB
            // as 0 MB.
            _procressIndicator?.SetMessage($"Downloading {request.length/1024/1024} MB");
            if (_procressIndicator != null)
                _procressIndicator.OnCancel += CancelClick;

            TransferBytes();
            TransferComplete();
        }
        
        void TransferBytes()
        {
            _webRequest = WebRequest.Create(_url);
            var resp = _webRequest.GetResponse();

            // Create replaces an existing file, so no tail of a longer old download stays.
            using (FileStream writer = File.Create(_fileDestination))
            using (Stream reader = resp.GetResponseStream())
            {
                int numRead;
                byte[] buffer = new byte[4096];
                _procressIndicator?.SetProgressed(0);
                do
                {
                    // The final Read returns 0, which writes nothing, reports the last percentage
                    // again and ends the loop. Progress is bytes written over the requested
                    // length, so 2,097,152 of 4,194,304 gives 50.
                    numRead = reader.Read(buffer, 0, buffer.Length);
                    writer.Write(buffer, 0, numRead);
                    _bytesDownloaded = writer.Position;
                    TransferProgress((int) (writer.Position*100/_fileLength));
                }
                while (numRead > 0);
            }
        }

        void TransferProgress(int progressPercentage)
        {
            _procressIndicator?.SetProgressed(progressPercentage);
        }

        void TransferComplete()
        {
            if (_procressIndicator != null)
                _procressIndicator.OnCancel -= CancelClick;

            // When closing on finish, the window is closed and the Complete message is skipped.
            if (_closeWindowOnFinish)
            {
                _procressIndicator?.Close();
                return;    
            }
            _procressIndicator?.SetMessage("Complete");
        }

        void CancelClick(object sender, EventArgs e)
        {
            UserInteractionFactory factory = new UserInteractionFactory();
            // Only a Yes answer aborts the request and closes the indicator; any other answer
            // leaves the transfer running.
            if (factory.AskUser.Question("Cancel download", "Are you sure you want to cancel this download?", false, false) == DialogResultEnum.Yes)
            {
                _webRequest?.Abort();
                _procressIndicator?.Close();
                if (_procressIndicator != null)
                    _procressIndicator.OnCancel -= CancelClick;
            }
        }
    }
}
