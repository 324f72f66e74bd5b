using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;
using Chartplanner.Helper.Net.Enums;
using Chartplanner.Manager.Logmanager;
using Chartplanner.Manager.Settings;
using Chartplanner.Model;
using Chartplanner.Modules;
using Chartplanner.Modules.PortPro;
using Chartplanner.Storage;
using Chartplanner.Wizards.InstallationWizard;
using Xunit;

namespace Chartplanner.Tests
{
    public class ModulesTests : IDisposable
    {
        public ModulesTests()
        {
            WpfTypesForReflection.Install();
            IO.OverrideStorageRootForTest();
            // The ADP card waits for the ADP monitor's first check, whose worker thread does not
            // see the test's data folder.
            GlobalSettingsManager.SaveSetting(s => s.AdpMaxWaitInSecondsForAdpIsInstalled = 0);
        }

        public void Dispose()
        {
            IO.CleanupStorageRootForTest();
        }

        // Unlicensed, every card shows but only Chartplanner's is enabled; the actions that need
        // the API key, a loaded NtM database or the viewer runtime cannot run. The wizard and the
        // cards get the same instances.
        [Fact]
        public void UnlicensedStartTabEnablesOnlyChartplannerAndServesTheSameModules()
        {
            // The program starts unlicensed: no licence file is read here.
            var modules = ModulesManager.GetModules(new MainModelWithoutNtm().Model);

            Assert.Equal(
                new[] { "ChartplannerModule", "AdpModule", "ArcsModule", "EncModule", "EnpModule", "DBookshelfModule", "DLogModule", "DNtmModule", "PortProModule", "VoyagePlanningModule" },
                modules.Select(m => m.GetType().Name));
            Assert.All(modules, m => Assert.True(m.IsVisible));
            Assert.Equal(new[] { "ChartplannerModule" }, modules.Where(m => m.IsEnabled).Select(m => m.GetType().Name));

            var actions = modules.SelectMany(m => m.Actions).ToDictionary(a => a.GetType().FullName.Replace("Chartplanner.Modules.", ""));
            // Not started by Squirrel: no software update action.
            Assert.Equal(new[] { "UpdateDatabaseAction", "InstallEncxRuntimeAction", "RequestEncViewerLicenseAction" }, modules[0].Actions.Select(a => a.GetType().Name));
            foreach (var name in new[] { "Chartplanner.UpdateDatabaseAction", "Chartplanner.InstallEncxRuntimeAction", "Chartplanner.RequestEncViewerLicenseAction",
                "Adp.ShowHoldingsAction", "Arcs.ShowHoldingsAction", "Arcs.DownloadAction", "Arcs.OpenDownloadPageAction", "Enc.ShowHoldingsAction", "Enp.ShowHoldingsAction", "DNtm.UpdateDatabaseAction" })
            {
                Assert.False(actions[name].CanExecute, name);
            }
            Assert.False(actions["DNtm.UpdateDatabaseAction"].IsVisible);
            Assert.False(actions["Chartplanner.RequestEncViewerLicenseAction"].IsVisible);

            var again = ModulesManager.GetModules(null);
            Assert.Same(modules, again);
            Assert.Same(modules[3].Actions.First(), again[3].Actions.First());
        }

        // Port Pro counts as installed once its main file is in the data folder: the card then
        // shows the version the catalog stored for it (always four parts), hides the install
        // button and is healthy.
        [Fact]
        public void PortProCardFollowsItsMainFile()
        {
            var portPro = ModulesManager.GetModules(new MainModelWithoutNtm().Model).OfType<PortProModule>().Single();
            GlobalSettingsManager.SaveSetting(s => s.PortProVersion = new Version(3, 1, 0, 0));
            Assert.Null(portPro.Version);
            Assert.Equal("Not installed" + Environment.NewLine + "Available: 3.1.0.0", portPro.StatusText);
            Assert.True(portPro.Actions.Single().CanExecute);

            Directory.CreateDirectory(Path.Combine(IO.StorageRootPath, Defines.FOLDER_PortPro));
            File.WriteAllText(PortProModule.MainFilePath, "");

            Assert.Equal(new Version(3, 1, 0, 0), portPro.Version);
            Assert.Equal("Installed: 3.1.0.0", portPro.StatusText);
            Assert.False(portPro.Actions.Single().IsVisible);
            Assert.Equal(HealthStatus.Healthy, portPro.HealthStatus);
        }

        // Unlicensed, the wizard has the catalog step alone, on a module the start tab serves (its
        // refresh after the step finds the module); with no NtM database loaded it would be
        // skipped. (StartAsync itself waits for every user task of the process, so it is not run.)
        [Fact]
        public void UnlicensedWizardHasOnlyTheCatalogStep()
        {
            var model = new MainModelWithoutNtm().Model;
            var wizard = new ExecuteStepsViewModel(new LoggingFactory().Controller.CpLogger, model);

            var step = Assert.Single(wizard.Steps);
            Assert.Equal("CP Database", step.Title);
            Assert.Contains(ModulesManager.GetModules(model), m => m.GetType() == step.ModuleType);
            Assert.False(step.ShouldExecute());
        }

        // A module's health is the worst of its actions' in the enum's order; none without actions.
        [Fact]
        public void ModuleHealthIsTheWorstOfItsActions()
        {
            var module = new TestModule();
            Assert.Equal(HealthStatus.None, module.HealthStatus);

            module.Actions.Add(new TestAction(HealthStatus.Healthy));
            module.Actions.Add(new TestAction(HealthStatus.Bad));
            module.Actions.Add(new TestAction(HealthStatus.Moderate));
            Assert.Equal(HealthStatus.Bad, module.HealthStatus);
        }

        [Theory]
        [InlineData(null, "1.0", "2.0", "")]
        [InlineData(false, null, null, "Not installed")]
        [InlineData(false, null, "2.0", "Not installed\nAvailable: 2.0")]
        [InlineData(true, "1.0", "2.0", "Installed: 1.0\nAvailable: 2.0")]
        [InlineData(true, "2.0", "2.0", "Installed: 2.0")]
        [InlineData(true, "2.1", "2.0", "Installed: 2.1")]
        public void VersionTextNamesTheInstalledAndANewerVersion(bool? installed, string installedVersion, string latestVersion, string expected)
        {
            var text = new TestModule().VersionText(installed, installedVersion == null ? null : new Version(installedVersion), latestVersion == null ? null : new Version(latestVersion));

            Assert.Equal(expected.Replace("\n", Environment.NewLine), text);
        }

        // Running an action runs its work, then tells the card to refresh.
        [Fact]
        public async Task ExecutingAnActionRunsItAndRefreshes()
        {
            var action = new TestAction(HealthStatus.None);
            var events = new List<string>();
            action.Refresh += (s, e) => events.Add(action.Executed ? "refresh after execute" : "refresh before execute");

            await action.ExecuteActionAsync();

            Assert.Equal(new[] { "refresh after execute" }, events);
        }

        private class TestModule : Chartplanner.Modules.Module
        {
            public TestModule() : base("Test", "")
            {
            }

            public override HealthStatus HealthStatus => GetHealthStatusFromActions();

            public string VersionText(bool? installed, Version installedVersion, Version latestVersion) => GetVersionStatusText(installed, installedVersion, latestVersion);
        }

        private class TestAction : ModuleAction
        {
            private readonly HealthStatus _health;

            public TestAction(HealthStatus health) : base("Icon")
            {
                _health = health;
            }

            public bool Executed { get; private set; }

            public override HealthStatus HealthStatus => _health;

            protected override void Execute() => Executed = true;
        }

        // A main model with no NtM database loaded and nothing in it: every member answers its
        // type's default.
        internal class MainModelWithoutNtm : RealProxy
        {
            public MainModelWithoutNtm() : base(typeof(IMainModel))
            {
            }

            public IMainModel Model => (IMainModel)GetTransparentProxy();

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var type = ((MethodInfo)call.MethodBase).ReturnType;
                var value = type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
                return new ReturnMessage(value, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
