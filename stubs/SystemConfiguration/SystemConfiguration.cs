// Stand-in for NationalInstruments.SystemConfiguration, the hardware and software inventory
// service that SysCfgInfo calls and that no package registry serves. It holds just the members
// SysCfgInfo uses and answers from the plain text file named by the environment variable
// SYSCFG_DATA (format in the README); with no such file there are no experts, hardware or software.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace NationalInstruments.SystemConfiguration
{
    public sealed class SystemConfiguration : IDisposable
    {
        private readonly List<string[]> items;

        /// <summary>
        /// The target argument is ignored, and the data always comes from the SYSCFG_DATA file,
        /// whereas the library's constructor opens a session to the named target system.
        /// </summary>
        public SystemConfiguration(string target)
        {
            var path = Environment.GetEnvironmentVariable("SYSCFG_DATA");
            items = (File.Exists(path) ? File.ReadAllLines(path) : new string[0])
                .Where(line => line.Trim().Length > 0 && !line.StartsWith("#"))
                .Select(line => line.Split('\t'))
                .ToList();
        }

        public IEnumerable<Expert> GetExperts()
        {
            return Hardware().Select(fields => fields[1]).Distinct().Select(name => new Expert(name)).ToList();
        }

        /// <summary>
        /// Returns the hardware items of the experts named in the comma-separated list.
        /// </summary>
        public IEnumerable<HardwareResource> FindHardware(Filter filter, string expertNames)
        {
            var experts = expertNames.Split(',');
            return Hardware()
                .Where(fields => experts.Contains(fields[1]))
                .Select(fields => fields[2] == "product" ? new ProductResource(Properties(fields, 3)) : new HardwareResource(Properties(fields, 3)))
                .ToList();
        }

        public SoftwareComponentCollection GetInstalledSoftwareComponents()
        {
            return new SoftwareComponentCollection(items.Where(fields => fields[0] == "software")
                                                        .Select(fields => new SoftwareComponent(Properties(fields, 1)))
                                                        .ToList());
        }

        public void Dispose()
        {
        }

        private IEnumerable<string[]> Hardware()
        {
            return items.Where(fields => fields[0] == "hardware");
        }

        private static IDictionary<string, string> Properties(string[] fields, int first)
        {
            return fields.Skip(first)
                         .Select(field => field.Split(new[] { '=' }, 2))
                         .ToDictionary(pair => pair[0], pair => pair.Length > 1 ? pair[1] : string.Empty);
        }

        /// <summary>
        /// An item that does not supply a property throws, as the real service does.
        /// </summary>
        internal static string Property(IDictionary<string, string> properties, string name)
        {
            if (properties.TryGetValue(name, out var value))
            {
                return value;
            }

            throw new SystemConfigurationException($"The property {name} is not supported by this item.");
        }
    }

    public sealed class Filter
    {
    }

    public sealed class Expert
    {
        internal Expert(string programmaticName)
        {
            ProgrammaticName = programmaticName;
        }

        public string ProgrammaticName { get; }
    }

    public class HardwareResource
    {
        private readonly IDictionary<string, string> properties;

        internal HardwareResource(IDictionary<string, string> properties)
        {
            this.properties = properties;
        }

        public string ProductName => Property(nameof(ProductName));
        public string ProductId => Property(nameof(ProductId));
        public string SerialNumber => Property(nameof(SerialNumber));
        public string VendorName => Property(nameof(VendorName));
        public string VendorId => Property(nameof(VendorId));
        public string ConnectsToBusType => Property(nameof(ConnectsToBusType));

        internal string Property(string name)
        {
            return SystemConfiguration.Property(properties, name);
        }
    }

    public sealed class ProductResource : HardwareResource
    {
        internal ProductResource(IDictionary<string, string> properties) : base(properties)
        {
        }

        /// <summary>
        /// Every product supplies this flag; a product line without it reads as not simulated.
        /// </summary>
        public bool IsSimulated
        {
            get
            {
                try
                {
                    return bool.Parse(Property(nameof(IsSimulated)));
                }
                catch (SystemConfigurationException)
                {
                    return false;
                }
            }
        }
    }

    public sealed class SoftwareComponent
    {
        private readonly IDictionary<string, string> properties;

        internal SoftwareComponent(IDictionary<string, string> properties)
        {
            this.properties = properties;
        }

        public string Title => SystemConfiguration.Property(properties, nameof(Title));
        public string Id => SystemConfiguration.Property(properties, nameof(Id));
        public string Version => SystemConfiguration.Property(properties, nameof(Version));
    }

    public sealed class SoftwareComponentCollection : IEnumerable<SoftwareComponent>, IDisposable
    {
        private readonly IList<SoftwareComponent> components;

        internal SoftwareComponentCollection(IList<SoftwareComponent> components)
        {
            this.components = components;
        }

        public IEnumerator<SoftwareComponent> GetEnumerator() => components.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Dispose()
        {
        }
    }

    public sealed class SystemConfigurationException : Exception
    {
        public SystemConfigurationException(string message) : base(message)
        {
        }
    }
}
