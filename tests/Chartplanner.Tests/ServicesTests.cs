using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using Chartplanner.FleetManagerServiceReference;
using Chartplanner.GetHoldingsServiceReference;
using Chartplanner.Helper.Utils;
using Chartplanner.License;
using Chartplanner.Manager;
using Chartplanner.Manager.DatabaseManager;
using Chartplanner.Manager.SystemInformationHelpers;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.Model;
using Chartplanner.NauticalDataService;
using Chartplanner.OrderServiceReference;
using Chartplanner.PermitServiceReference;
using Chartplanner.Services.EncUpdateService;
using Chartplanner.Services.FleetManagerService;
using Chartplanner.Services.HoldingsService;
using Chartplanner.Services.OrderService;
using Chartplanner.Services.PermitsService;
using Chartplanner.Storage;
using Chartplanner.Utils.IO;
using Dalmefen.Shared.Net.DateTimeHelpers;
using Xunit;
using HoldingsPublicationType = Chartplanner.GetHoldingsServiceReference.PublicationType;

namespace Chartplanner.Tests
{
    /// <summary>
    /// Small services of the tests' own, hosted on 127.0.0.1; the program's factories are handed
    /// clients that point there.
    /// </summary>
    internal sealed class LocalServices : IDisposable
    {
        /// <summary>
        /// Every opened host, aborted in Dispose.
        /// </summary>
        private readonly List<ServiceHost> _hosts = new List<ServiceHost>();
        /// <summary>
        /// One undo step per Register call, run in Dispose.
        /// </summary>
        private readonly List<Action> _unregister = new List<Action>();

        /// <summary>
        /// The raised limit lets responses carrying file contents through, past WCF's 64 KB
        /// default; host and client must use matching bindings, so both take theirs from here.
        /// </summary>
        public static BasicHttpBinding Binding() => new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue };

        /// <summary>
        /// Hosts the implementation on a free local port and returns the address of its endpoint.
        /// </summary>
        public EndpointAddress Host<TContract>(TContract implementation, string address = null)
        {
            // Without an address, port 0 makes the system choose a free port; the listener is
            // stopped as soon as the number is known so the service can bind it. The path ends in
            // the contract's name.
            if (address == null)
            {
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                address = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/{typeof(TContract).Name}";
                listener.Stop();
            }

            var host = new ServiceHost(implementation);
            host.AddServiceEndpoint(typeof(TContract), Binding(), address);
            host.Open();
            _hosts.Add(host);
            return new EndpointAddress(address);
        }

        /// <summary>
        /// Hands the program's factories this instance until the end of the test.
        /// </summary>
        public void Register<T>(T instance)
        {
            // The undo step registers default(T) for the same type once the test ends.
            BaseFactory.RegisterInstance(instance, true);
            _unregister.Add(() => BaseFactory.RegisterInstance<T>(default(T), true));
        }

        public void Dispose()
        {
            // Abort closes each host at once without waiting for pending calls; hosts go before
            // the registrations are undone.
            foreach (var host in _hosts) { host.Abort(); }
            foreach (var unregister in _unregister) { unregister(); }
        }
    }

    [Collection("Database")]
    public class ServicesTests : IDisposable
    {
        private readonly LocalServices _services = new LocalServices();

        // The program logs into its data folder.
        public ServicesTests() => IO.OverrideStorageRootForTest();

        public void Dispose()
        {
            _services.Dispose();
            IO.CleanupStorageRootForTest();
        }

        /// <summary>
        /// Records the one request it serves and answers with the prepared response; the other
        /// operations are never called here and throw.
        /// </summary>
        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
        private class PermitService : IPermitService
        {
            public DownloadPermitsRequest Received;
            public DownloadPermitsResponse Answer;

            public DownloadPermitsResponse DownloadPermits(DownloadPermitsRequest request) { Received = request; return Answer; }
            public System.Threading.Tasks.Task<DownloadPermitsResponse> DownloadPermitsAsync(DownloadPermitsRequest request) => throw new NotSupportedException();
            public AdpStartUpKeyResponse GetAdpStartupKey(ADPStartupKeyRequest request) => throw new NotSupportedException();
            public System.Threading.Tasks.Task<AdpStartUpKeyResponse> GetAdpStartupKeyAsync(ADPStartupKeyRequest request) => throw new NotSupportedException();
            public bool Ping() => true;
            public System.Threading.Tasks.Task<bool> PingAsync() => throw new NotSupportedException();
        }

        private PermitService HostPermitService(DownloadPermitsResponse answer)
        {
            var service = new PermitService { Answer = answer };
            _services.Register<IPermitService>(new PermitServiceClient(LocalServices.Binding(), _services.Host<IPermitService>(service)));
            return service;
        }

        // The permits the service sends for the licence are stored in the file.
        [Fact]
        public void PermitsAreDownloadedForTheLicenceAndStored()
        {
            var content = new byte[] { 80, 75, 3, 4, 1, 2, 3 };
            var service = HostPermitService(new DownloadPermitsResponse { Result = DownloadPermitResult.OK, Content = content });
            // GetTempFileName creates an empty file, so matching content shows the download
            // overwrote it with the service's bytes.
            var file = Path.GetTempFileName();
            try
            {
                new PermitFactory().PermitsManager.DownloadAndInstallPermits(file, PermitType.Enc);

                Assert.Equal(content, File.ReadAllBytes(file));
                Assert.Equal(LicenseFactory.Manager.CurrentLicense.ShipId, service.Received.ShipId);
                Assert.Equal(LicenseFactory.Manager.CurrentLicense.ApiKey, service.Received.ApiKey);
                Assert.Equal(PermitType.Enc, service.Received.PermitType);
            }
            finally { File.Delete(file); }
        }

        // A refusal becomes an exception with the service's message and writes nothing.
        [Fact]
        public void RefusedPermitDownloadThrowsTheServiceMessage()
        {
            HostPermitService(new DownloadPermitsResponse { Result = DownloadPermitResult.Failure, ResultMessage = "Ship does not have an active ENC subscription" });
            // Unlike the previous test this path is never created beforehand, so its absence
            // afterwards shows nothing was written.
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".zip");

            // Assert.Throws wants exactly Exception, not a subclass, and its message must be the
            // service's ResultMessage.
            var e = Assert.Throws<Exception>(() => new PermitFactory().PermitsManager.DownloadAndInstallPermits(file, PermitType.Enc));

            Assert.Equal("Ship does not have an active ENC subscription", e.Message);
            Assert.False(File.Exists(file));
        }

        /// <summary>
        /// Stands in for the wait cursor so no UI is touched.
        /// </summary>
        internal class NoWaitCursor : IWaitMouseCursor { public void Dispose() { } }

        /// <summary>
        /// Builds the indicator's data context without opening a window and keeps the last one
        /// shown, so tests can read its message and state.
        /// </summary>
        internal class ProgressWithoutWindow : IShowProgressIndicator
        {
            public IProgressIndicator Shown;
            public IProgressIndicator ShowDialog(string title, string message, int minimum = 0, int maximum = 100, bool showClose = true, bool showCancel = false)
                => Shown = new ProcressIndicatorDataContext(title, message, minimum, maximum, showClose, showCancel);
        }

        /// <summary>
        /// Answers every save request with FileName and keeps the request, so the suggested name
        /// and extension can be checked.
        /// </summary>
        internal class SaveFileDialogAnswer : ISaveFileDialogCtrl
        {
            public SaveFileDialogRequest Asked;
            public string FileName;
            public SaveFileDialogResponse SaveFileDialog(SaveFileDialogRequest request) { Asked = request; return new SaveFileDialogResponse(true, FileName, 0); }
        }

        // The e-NP permits go to the file the user picks, suggested by ship, year and week.
        [Fact]
        public void EnpPermitsAreSavedWhereTheUserChooses()
        {
            var content = new byte[] { 1, 2, 3 };
            HostPermitService(new DownloadPermitsResponse { Result = DownloadPermitResult.OK, Content = content });
            var dialog = new SaveFileDialogAnswer { FileName = Path.GetTempFileName() };
            _services.Register<ISaveFileDialogCtrl>(dialog);
            _services.Register<IWaitMouseCursor>(new NoWaitCursor());
            _services.Register<IShowProgressIndicator>(new ProgressWithoutWindow());
            // Read before the call; the suggested name ends in the year and the week padded to two
            // digits, so week 7 gives 07.
            var week = YearWeek.UtcNow;
            try
            {
                Assert.True(new PermitFactory().GetPermitManager.Get(PermitType.eNP));

                Assert.Equal(".enp", dialog.Asked.DefaultExt);
                Assert.Equal($"{LicenseFactory.Manager.CurrentLicense.ShipName}-e-NP_Permits{week.Year}{week.Week:00}", dialog.Asked.FileName);
                Assert.Equal(content, File.ReadAllBytes(dialog.FileName));
            }
            finally { File.Delete(dialog.FileName); }
        }

        /// <summary>
        /// Internal so the database tests can reuse it; it records the holdings request and the
        /// document request separately.
        /// </summary>
        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
        internal class HoldingsService : IGetHoldingsService
        {
            public GetHoldingDataRequest Received;
            public GetHoldingDataResponse Answer;

            public GetHoldingDataResponse GetHoldings(GetHoldingDataRequest request) { Received = request; return Answer; }
            public System.Threading.Tasks.Task<GetHoldingDataResponse> GetHoldingsAsync(GetHoldingDataRequest request) => throw new NotSupportedException();
            public GetSubscribedServicesResponse GetSubscribedServices(GetSubscribedServicesRequest request) => throw new NotSupportedException();
            public System.Threading.Tasks.Task<GetSubscribedServicesResponse> GetSubscribedServicesAsync(GetSubscribedServicesRequest request) => throw new NotSupportedException();
            public GetMedicDocumentResponse GetMedicDocument(GetMedicDocumentRequest request) => throw new NotSupportedException();
            public System.Threading.Tasks.Task<GetMedicDocumentResponse> GetMedicDocumentAsync(GetMedicDocumentRequest request) => throw new NotSupportedException();
            public GetMedicDocumentRequest ReceivedDocumentRequest;
            public GetMedicDocumentResponse DocumentAnswer;
            public GetMedicDocumentResponse GetMedicDocumentV2(GetMedicDocumentRequest request) { ReceivedDocumentRequest = request; return DocumentAnswer; }
            public System.Threading.Tasks.Task<GetMedicDocumentResponse> GetMedicDocumentV2Async(GetMedicDocumentRequest request) => throw new NotSupportedException();
            public bool Ping() => true;
            public System.Threading.Tasks.Task<bool> PingAsync() => throw new NotSupportedException();
        }

        // The medic document the service sends is saved for the ship in the chosen folder.
        [Fact]
        public void MedicDocumentIsSavedForTheShip()
        {
            var content = new byte[] { 37, 80, 68, 70 };
            // Only the V2 document call is answered; a call to the first version would throw.
            var service = new HoldingsService { DocumentAnswer = new GetMedicDocumentResponse { Result = GetHoldingsServiceReference.Result.Succeeded, Content = content } };
            _services.Register<IGetHoldingsService>(new GetHoldingsServiceClient(LocalServices.Binding(), _services.Host<IGetHoldingsService>(service)));
            _services.Register<IWaitMouseCursor>(new NoWaitCursor());
            _services.Register<IShowProgressIndicator>(new ProgressWithoutWindow());
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                Assert.True(new HoldingsFactory().GetMedicDocumentManager.Get(folder, MedicDocumentType.DestructionForm));

                Assert.Equal(MedicDocumentType.DestructionForm, service.ReceivedDocumentRequest.DocumentType);
                // The file is named by ship id, not ship name, followed by the document's title.
                Assert.Equal(content, File.ReadAllBytes(Path.Combine(folder, $"{LicenseFactory.Manager.CurrentLicense.ShipId}-Medic Destruction Form.pdf")));
            }
            finally { Directory.Delete(folder, true); }
        }

        // Without the permit service the user is told so, and no destination is asked for.
        [Fact]
        public void PermitDownloadStopsWhenTheServiceCannotBeReached()
        {
            // A free port is found and the listener stopped, so nothing listens there and the
            // client's call is refused.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var closed = new EndpointAddress($"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/IPermitService");
            listener.Stop();
            _services.Register<IPermitService>(new PermitServiceClient(LocalServices.Binding(), closed));
            var dialog = new SaveFileDialogAnswer();
            _services.Register<ISaveFileDialogCtrl>(dialog);
            _services.Register<IWaitMouseCursor>(new NoWaitCursor());
            var progress = new ProgressWithoutWindow();
            _services.Register<IShowProgressIndicator>(progress);

            // Get returns false when the service cannot be reached, and stops before asking for a
            // destination.
            Assert.False(new PermitFactory().GetPermitManager.Get(PermitType.Enc));

            Assert.Null(dialog.Asked);
            Assert.Equal("Cannot connect to the internet. Please check your connection.", progress.Shown.Message);
        }

        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
        private class FleetService : IFleetmanagerServiceV2
        {
            public GetShipsRequestV2 Received;
            public GetShipResponseV2 Answer;

            public GetShipResponseV2 GetShips(GetShipsRequestV2 request) { Received = request; return Answer; }
            public System.Threading.Tasks.Task<GetShipResponseV2> GetShipsAsync(GetShipsRequestV2 request) => throw new NotSupportedException();
            public GetImpersonationDetailsResponseV2 GetImpersonationDetails(GetImpersonationDetailsRequestV2 request) => throw new NotSupportedException();
            public System.Threading.Tasks.Task<GetImpersonationDetailsResponseV2> GetImpersonationDetailsAsync(GetImpersonationDetailsRequestV2 request) => throw new NotSupportedException();
            public bool Ping() => true;
            public System.Threading.Tasks.Task<bool> PingAsync() => throw new NotSupportedException();
        }

        // The fleet's ships come back by name, with the own licence's credentials sent.
        [Fact]
        public void FleetShipsAreListedByName()
        {
            // The answer lists Zeta before Alpha, and Alpha has no IMO, to exercise the sorting
            // and the null IMO.
            var service = new FleetService
            {
                Answer = new GetShipResponseV2
                {
                    Result = ReturnCode.Ok,
                    FleetShips = new[]
                    {
                        new FleetShip { Name = "Zeta", ShipId = 2, IMO = 9000002, HasChartplannerLicense = true, LicenseType = FleetManagerServiceReference.LicenseType.Avcs },
                        new FleetShip { Name = "Alpha", ShipId = 1, IMO = null, LicenseType = FleetManagerServiceReference.LicenseType.Enc },
                    }
                }
            };
            _services.Register<IFleetmanagerServiceV2>(new FleetmanagerServiceV2Client(LocalServices.Binding(), _services.Host<IFleetmanagerServiceV2>(service)));

            var ships = new FleetManagerServiceFactory().FleetManagerServicesClient.GetShips();

            // Sorted by name whatever order the service used.
            Assert.Equal(new[] { "Alpha", "Zeta" }, ships.Select(s => s.ShipName));
            // Name, then ID and licence type in brackets: Alpha, 1 and Enc give Alpha (ID 1, Enc).
            Assert.Equal("Alpha (ID 1, Enc)", ships[0].ConcattedInfo);
            Assert.Equal(9000002, ships[1].Imo);
            Assert.True(ships[1].HasCpLicense);
            // The request carries the own licence's ship id, not the current licence's.
            Assert.Equal(LicenseFactory.Manager.OwnLicense.ShipId, service.Received.ShipId);
        }
    }

    /// <summary>
    /// Service jobs that read the catalog type and settings of the shipped database.
    /// </summary>
    [Collection("Database")]
    [Trait("Category", "Database")]
    public class ServicesDatabaseTests : DatabaseTestBase, IDisposable
    {
        private readonly LocalServices _services = new LocalServices();
        private readonly ErrorSpy _errors = new ErrorSpy();

        /// <summary>
        /// The base constructor has already copied the seed into this test's folder, so Migrate
        /// runs on that copy; errors the program reports go to the spy instead of a window.
        /// </summary>
        public ServicesDatabaseTests()
        {
            DatabaseMigrator.Migrate();
            _services.Register<IErrorManager>(_errors);
        }

        /// <summary>
        /// Hides the base Dispose; because the class lists IDisposable again, the interface maps to
        /// this method, so xUnit calls it and it runs the base cleanup after the services are gone.
        /// </summary>
        public new void Dispose()
        {
            _services.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Keeps only the message text of each reported error, in order.
        /// </summary>
        private class ErrorSpy : IErrorManager
        {
            public readonly List<string> Shown = new List<string>();
            public void Show(string message, string details, string stackTrace) => Shown.Add(message);
            public void Show(string message, Exception ex) => Shown.Add(message);
            public void Show(Exception ex) => Shown.Add(ex.Message);
        }

        // Chart holdings of the AVCS catalog come back as ENC holdings with their expiry.
        [Fact]
        public void ChartHoldingsAreReadForTheCatalogType()
        {
            var expiry = new DateTime(2027, 3, 1);
            var service = new ServicesTests.HoldingsService
            {
                Answer = new GetHoldingDataResponse
                {
                    Result = GetHoldingsServiceReference.Result.Succeeded,
                    Holdings = new[]
                    {
                        new Holding { E = expiry, P = "GB100001", T = "Avcs" },
                        new Holding { E = expiry.AddDays(1), P = "DE200002", T = "Avcs" },
                    }
                }
            };
            _services.Register<IGetHoldingsService>(new GetHoldingsServiceClient(LocalServices.Binding(), _services.Host<IGetHoldingsService>(service)));

            // The requested publication type reaches the service unchanged; each holding's T, P
            // and E become the publication type, name and expiry, in the service's order.
            var holdings = new HoldingsFactory().GetHoldingsOnline.Get(HoldingsPublicationType.S63);

            Assert.Equal(HoldingsPublicationType.S63, service.Received.PublicationType);
            // Both holdings come back typed as ENC although the service named them by catalog.
            Assert.Equal(new[] { "ENC:GB100001", "ENC:DE200002" }, holdings.Select(h => h.PublicationType + ":" + h.Publication));
            Assert.Equal(new[] { expiry, expiry.AddDays(1) }, holdings.Select(h => h.ExpireDate));
        }

        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
        private class OrderService : IOrderService
        {
            public ProcessOrderFromDofRequest Received;
            public ProcessOrderFromDofResponse Answer;

            public ProcessOrderFromDofResponse Order(ProcessOrderFromDofRequest request) { Received = request; return Answer; }
            public System.Threading.Tasks.Task<ProcessOrderFromDofResponse> OrderAsync(ProcessOrderFromDofRequest request) => throw new NotSupportedException();
            public bool Ping() => true;
            public System.Threading.Tasks.Task<bool> PingAsync() => throw new NotSupportedException();
        }

        /// <summary>
        /// Fixed machine details, so the order can be built without reading this computer.
        /// </summary>
        private class SystemInformationOfThisMachine : IGetSystemInformation
        {
            public ChartplannerUpdateService.SystemInformation Get() => new ChartplannerUpdateService.SystemInformation
            {
                ComputerName = "test", WindowsVersion = "test", MacAddress = "001122334455",
                Applications = new ChartplannerUpdateService.Application[0]
            };
        }

        /// <summary>
        /// A selected ENC publication with no layers, used as the one item of a cart or of an
        /// update selection.
        /// </summary>
        private static Publication Chart(string name)
        {
            return new Publication(1, name, new Model.PublicationType("ENC", new List<PublicationLayer>()), name, "1", "1") { IsSelected = true };
        }

        // The order goes online as the DOF of the cart, sent to the endpoint of the configuration;
        // the service's refusal is shown to the user.
        [Fact]
        public void OnlineOrderSendsTheDofOfTheCart()
        {
            var service = new OrderService { Answer = new ProcessOrderFromDofResponse { Result = OrderServiceReference.Result.Failed, ResultMessage = "Order refused" } };
            // Fixed address: the controller takes its endpoint from the configuration, not from a
            // registered client, so the host has to sit where that endpoint points.
            _services.Host<IOrderService>(service, "http://127.0.0.1:48081/OrderService");
            _services.Register<IGetSystemInformation>(new SystemInformationOfThisMachine());

            new OrderFactory().GetOrderController(CommunicationOption.Online).Send(new SendOrderRequest
            {
                OrderType = OrderType.Order, OrderReference = "Voyage 12", EncValidity = "12", ArcsValidity = "0", AdpValidity = "0",
                FleetManagerEmail = "fleet@example.org", Publications = new List<Publication> { Chart("GB100001") }
            });

            // The cart travels as DOF XML text, with the publication id and the order reference as
            // elements.
            Assert.Contains("<id>GB100001</id>", service.Received.DofContents);
            Assert.Contains("<reference>Voyage 12</reference>", service.Received.DofContents);
            Assert.Equal("fleet@example.org", service.Received.FleetManagerEmail);
            Assert.Equal(LicenseFactory.Manager.CurrentLicense.ShipId, service.Received.ShipId);
            // A Failed result is not thrown; its message is shown exactly once through the error
            // manager.
            Assert.Equal("Order refused", Assert.Single(_errors.Shown));
        }

        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
        private class NauticalData : INauticalDataService
        {
            public NauticalDataRequestV2 Received;
            public NauticalDataResponse Answer;

            public NauticalDataResponse GetNauticalUpdateDataV2(NauticalDataRequestV2 request) { Received = request; return Answer; }
            public bool Ping() => true;
            public NauticalDataResponse GetNauticalUpdateData(NauticalDataRequest request) => throw new NotSupportedException();
            public IAsyncResult BeginGetNauticalUpdateData(NauticalDataRequest request, AsyncCallback callback, object asyncState) => throw new NotSupportedException();
            public NauticalDataResponse EndGetNauticalUpdateData(IAsyncResult result) => throw new NotSupportedException();
            public NauticalDataResponse GetNauticalUpdateDataV1(NauticalDataRequestV1 request) => throw new NotSupportedException();
            public IAsyncResult BeginGetNauticalUpdateDataV1(NauticalDataRequestV1 request, AsyncCallback callback, object asyncState) => throw new NotSupportedException();
            public NauticalDataResponse EndGetNauticalUpdateDataV1(IAsyncResult result) => throw new NotSupportedException();
            public IAsyncResult BeginGetNauticalUpdateDataV2(NauticalDataRequestV2 request, AsyncCallback callback, object asyncState) => throw new NotSupportedException();
            public NauticalDataResponse EndGetNauticalUpdateDataV2(IAsyncResult result) => throw new NotSupportedException();
            public Stream GetRequestedUpdate(string file) => throw new NotSupportedException();
            public IAsyncResult BeginGetRequestedUpdate(string file, AsyncCallback callback, object asyncState) => throw new NotSupportedException();
            public Stream EndGetRequestedUpdate(IAsyncResult result) => throw new NotSupportedException();
            public IAsyncResult BeginPing(AsyncCallback callback, object asyncState) => throw new NotSupportedException();
            public bool EndPing(IAsyncResult result) => throw new NotSupportedException();
        }

        // An online ENC update asks the endpoint of the configuration from the chosen week for the
        // selected charts; an up-to-date answer is reported.
        [Fact]
        public void OnlineEncUpdateReportsUpToDateCharts()
        {
            var service = new NauticalData { Answer = new NauticalDataResponse { ResponseResult = Chartplanner.NauticalDataService.ResponseResult.UpToDate } };
            // Fixed address for the same reason as the order service: the endpoint comes from the
            // configuration.
            _services.Host<INauticalDataService>(service, "http://127.0.0.1:48082/NauticalDataService");
            _services.Register<ISaveFileDialogCtrl>(new ServicesTests.SaveFileDialogAnswer { FileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".zip") });
            _services.Register<IWaitMouseCursor>(new ServicesTests.NoWaitCursor());
            var progress = new ServicesTests.ProgressWithoutWindow();
            _services.Register<IShowProgressIndicator>(progress);

            // One selected chart, asked for from week 7 of 2026.
            new EncUpdateFactory().Functions.GetUpdateController(CommunicationOption.Online)
                .Get(new GetUpdateRequest { FromWeek = 7, FromYear = 2026, Publications = new List<Publication> { Chart("GB100001") } });

            var expected = "There are no updates available for the selected charts";
            // The update may finish after Get returns, so the test polls for up to 30 seconds
            // until the indicator shows the final message and can be closed; on timeout the last
            // message shown becomes the failure text.
            Assert.True(SpinWait.SpinUntil(() => progress.Shown?.Message == expected && progress.Shown.CanClose, TimeSpan.FromSeconds(30)), progress.Shown?.Message);
            Assert.Equal(new[] { "GB100001" }, service.Received.Publications);
            // Year and week are compared as one number: 2026 * 100 + 7 = 202607, while swapped
            // fields would give 7 * 100 + 2026 = 2726.
            Assert.Equal(2026 * 100 + 7, service.Received.FromYear * 100 + service.Received.FromWeek);
        }
    }
}
