/*
 * Queries the local System Configuration service for detected hardware and installed software and
 * returns the results as plain value lists. Each method opens its own session to "localhost" and
 * copies everything into a List before the session is disposed, so the results stay usable
 * afterwards. Hardware discovery searches every expert except "network" and skips entries that
 * have neither a product name nor a product id. Any property whose read throws
 * SystemConfigurationException is replaced by a default string instead of losing the whole entry.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NationalInstruments.SystemConfiguration;
using SystemConfigurationSession = NationalInstruments.SystemConfiguration.SystemConfiguration;

namespace NationalInstruments.UDC.Core.ComputerInfo.SysCfg.Internal
{
    internal sealed class SysCfgInfo : ISysCfgInfo
    {
        public IEnumerable<HardwareInfo> GetHardwareInfo()
        {
            var hardwareInfos = new List<HardwareInfo>();
            using( var systemConfiguration = new SystemConfigurationSession( "localhost" ) )
            {
                // Builds one comma-separated list of expert names for FindHardware. Leaving out
                // "network" means network-discovered resources are not searched.
                var expertNames = string.Join( ",", systemConfiguration.GetExperts()
                                                                       .Select( expert => expert.ProgrammaticName )
                                                                       .Where( name => name != "network" ) );

                // A default Filter is passed. OfType drops any result that is not a
                // HardwareResource instead of failing a cast.
                foreach( var hardwareResource in systemConfiguration.FindHardware( default( Filter ), expertNames ).OfType<HardwareResource>() )
                {
                    var productName = GetPropertyOrDefault( () => hardwareResource.ProductName, "" );
                    var productId = GetPropertyOrDefault( () => hardwareResource.ProductId, "0" );
                    // Example: a name read as "" and an id read as "0", or one that failed and
                    // fell back to those defaults, is skipped. A named item whose id is "0" is
                    // still kept.
                    if( string.IsNullOrEmpty( productName ) && productId == "0" )
                    {
                        continue;
                    }

                    // A resource that is not a ProductResource counts as not simulated. Invariant
                    // culture fixes the text as "True" or "False".
                    var isSimulated = ( hardwareResource as ProductResource )?.IsSimulated ?? false;
                    var isSimulatedText = isSimulated.ToString( CultureInfo.InvariantCulture );

                    var hardwareInfo = new HardwareInfo( productName,
                                                         productId,
                                                         GetPropertyOrDefault( () => hardwareResource.SerialNumber, "" ),
                                                         GetPropertyOrDefault( () => hardwareResource.VendorName, "" ),
                                                         GetPropertyOrDefault( () => hardwareResource.VendorId, "0" ),
                                                         GetPropertyOrDefault( () => hardwareResource.ConnectsToBusType, "" ),
                                                         isSimulatedText );
                    hardwareInfos.Add( hardwareInfo );
                }
            }

            return hardwareInfos;
        }

        public IEnumerable<SoftwareInfo> GetSoftwareInfo()
        {
            var softwareInfos = new List<SoftwareInfo>();
            using( var systemConfiguration = new SystemConfigurationSession( "localhost" ) )
            using( var softwareComponents = systemConfiguration.GetInstalledSoftwareComponents() )
            {
                // The explicit type in foreach casts each element to SoftwareComponent; an element
                // of another type would throw InvalidCastException.
                foreach( SoftwareComponent softwareComponent in softwareComponents )
                {
                    softwareInfos.Add( new SoftwareInfo( softwareComponent.Title, softwareComponent.Id, softwareComponent.Version ) );
                }
            }

            return softwareInfos;
        }

        /// <summary>
        /// Only SystemConfigurationException is caught, so other exceptions still propagate. A
        /// selector that returns null makes ToString throw NullReferenceException, which is not
        /// caught either.
        /// </summary>
        private string GetPropertyOrDefault<T>( Func<T> selector, string defaultValue = "" )
        {
            try
            {
                return selector().ToString();
            }
            catch( SystemConfigurationException )
            {
                return defaultValue;
            }
        }
    }
}
