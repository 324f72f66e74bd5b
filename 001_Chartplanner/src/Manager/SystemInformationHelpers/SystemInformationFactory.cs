/*
 * Collects a description of this machine and reports it to the update service.
 * SystemInformationFactory exposes a static Controllers instance. Its properties hand out the MAC
 * address reader, the system information reader and the saver through the inherited ServeInstance,
 * each with a lambda that builds the concrete class. SaveSystemInformation.Save goes back through
 * that static Controllers to call GetSystemInformation. That call reads the machine name, the OS
 * version, a MAC address and a filtered list of installed programs from the registry. Save then
 * wraps the result in a request whose credentials are the MAC address and the given identity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using Chartplanner.ChartplannerUpdateService;
using Chartplanner.Helper.Utils;
using Microsoft.Win32;
using Application = Chartplanner.ChartplannerUpdateService.Application;

namespace Chartplanner.Manager.SystemInformationHelpers
{
    public class SystemInformationFactory
    {
        public SystemInformationFactory()
        {
        }

        /// <summary>
        /// Shared static entry point. SaveSystemInformation reads its providers from here, so
        /// assigning another Controllers instance changes what Save uses.
        /// </summary>
        internal static Controllers Controllers { get; set; } = new Controllers();
    }

    internal class Controllers : BaseFactory
    {
        public IGetMacAdress GetMacAddress
        {
            get
            {
                return ServeInstance<IGetMacAdress>( () =>
                {
                    return new GetMacAddress();
                } );
            }
        }

        public IGetSystemInformation GetSystemInformation
        {
            get
            {
                return ServeInstance<IGetSystemInformation>( () =>
                {
                    return new GetSystemInformation();
                } );
            }
        }

        public ISaveSystemInformation SaveSystemInformation
        {
            get
            {
                return ServeInstance<ISaveSystemInformation>( () =>
                {
                    return new SaveSystemInformation();
                } );
            }
        }
    }

    public class GetMacAddress : IGetMacAdress
    {
        public string Get()
        {
            // Skips loopback and tunnel adapters and any whose address string is empty, then sorts
            // the hex strings and takes the first, so the pick does not depend on adapter
            // enumeration order. For example "A0B1C2D3E4F5" and "00155D01ABCD" yield
            // "00155D01ABCD". With no qualifying adapter the result is null.
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where( p => p.NetworkInterfaceType != NetworkInterfaceType.Loopback && p.NetworkInterfaceType != NetworkInterfaceType.Tunnel && !string.IsNullOrEmpty( p.GetPhysicalAddress().ToString() ) )
                .Select( p => p.GetPhysicalAddress().ToString() )
                .OrderBy( p => p )
                .FirstOrDefault();
        }
    }

    public class GetSystemInformation : IGetSystemInformation
    {
        public SystemInformation Get()
        {
            // Same selection as GetMacAddress.Get, written out again here, so the reported MAC
            // matches the one that class returns.
            var macAddress = NetworkInterface.GetAllNetworkInterfaces()
                .Where( p => p.NetworkInterfaceType != NetworkInterfaceType.Loopback && p.NetworkInterfaceType != NetworkInterfaceType.Tunnel && !string.IsNullOrEmpty( p.GetPhysicalAddress().ToString() ) )
                .Select( p => p.GetPhysicalAddress().ToString() )
                .OrderBy( p => p )
                .FirstOrDefault();


            AssemblyName assemblyName = ApplicationInformation.AssemblyName;

            var systemInformation = new SystemInformation
            {
                ComputerName = Environment.MachineName,
                WindowsVersion = Environment.OSVersion.VersionString,
                MacAddress = macAddress
            };

            // The running assembly is always the first entry, whatever the registry holds.
            var applications = new List<Application>
            {
                new Application
                {
                    DisplayName = assemblyName.Name,
                    DisplayVersion = $"{assemblyName.Version.Major}.{assemblyName.Version.Minor}.{assemblyName.Version.Build}"
                }
            };


            // Read the applications
            var registryKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall";

            // Each subkey of the machine-wide uninstall key describes one installed program. The
            // using blocks dispose the parent handle and every subkey handle.
            using ( RegistryKey key = Registry.LocalMachine.OpenSubKey( registryKey ) )
            {
                foreach ( string subKeyName in key.GetSubKeyNames() )
                {
                    using ( RegistryKey subkey = key.OpenSubKey( subKeyName ) )
                    {
                        var publisher = subkey.GetValue( "Publisher" );
                        var dislayName = subkey.GetValue( "DisplayName" );

                        // Entries lacking a publisher or a display name are skipped before
                        // ToString is called on either value.
                        if ( publisher != null && dislayName != null )
                        {
                            var publisherText = subkey.GetValue( "Publisher" ).ToString()
                                .ToLower();

                            var applicationName = subkey.GetValue( "DisplayName" ).ToString();
                            // Requires a DisplayVersion. It also drops entries whose lowercased
                            // name contains the product's own name, since the running assembly was
                            // already added above.
                            if ( subkey.GetValue( "DisplayVersion" ) != null && !applicationName.ToLower().Contains( "chartplanner" ) )
                            {
                                // The publisher was lowercased above, so it is matched
                                // case-insensitively against a fixed list of substrings, and any
                                // single match is enough.
                                if ( publisherText.Contains( "dalmefen" ) ||
                                    publisherText.Contains( "uk" ) ||
                                    publisherText.Contains( "admiralty" ) ||
                                    publisherText.Contains( "witherb" ) ||
                                    publisherText.Contains( "imo" )
                                )
                                {
                                    var version = subkey.GetValue( "DisplayVersion" ).ToString();

                                    // An entry with the same name and version as one already
                                    // listed, including the running assembly, is added only once.
                                    if ( !applications.Any( p => p.DisplayName == applicationName && p.DisplayVersion == version ) )
                                    {
                                        applications.Add( new Application
                                        {
                                            DisplayName = applicationName,
                                            DisplayVersion = version
                                        } );
                                    }
                                }
                            }
                        }
                    }
                }
            }


            systemInformation.Applications = applications.ToArray();

            return systemInformation;
        }
    }

    public class SaveSystemInformation : ISaveSystemInformation
    {
        public void Save( int identity )
        {
            // Gathers fresh information on every call instead of reusing an earlier result.
            SystemInformation systemInformation = SystemInformationFactory.Controllers.GetSystemInformation.Get();

            // The MAC address is the passcode and the identity, as text, is the user code. If no
            // MAC address was found, the passcode is null.
            LogApplicationsStatusRequest logApplicationsStatusRequest = new LogApplicationsStatusRequest
            {
                CredentialSet = new CredentialSet
                {
                    Passcode = systemInformation.MacAddress,
                    Usercode = identity.ToString(),
                    AuthenticationType = AuthenticationType.MacAddress
                },
                ImoOrEncOnlineId = identity,
                SystemInformation = systemInformation
            };

            // The client is disposed whether the call returns or throws.
            using ( ChartplannerUpdateServiceClient client = new ChartplannerUpdateServiceClient() )
            {
                client.LogApplicationsStatus( logApplicationsStatusRequest );
            }
        }
    }
}
