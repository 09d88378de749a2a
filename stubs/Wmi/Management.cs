// Stand-in for WMI's System.Management: Mono's own throws NotImplementedException on every query.
// It holds just what the Core's WMI adapters use and answers from the plain text file named by the
// environment variable WMI_DATA (format in the README). With no such file, Get throws, as WMI
// does where it is not available.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace System.Management
{
    public class ObjectQuery
    {
    }

    public class SelectQuery : ObjectQuery
    {
        public SelectQuery(string className, string condition)
        {
            ClassName = className;
            Condition = condition;
        }

        internal string ClassName { get; }

        /// <summary>
        /// Only the form Property=Value is understood.
        /// </summary>
        internal string Condition { get; }
    }

    public class ManagementScope
    {
        /// <summary>
        /// Class names are unique in the data file, so the namespace path picks nothing.
        /// </summary>
        public ManagementScope(string path)
        {
        }
    }

    public class ManagementBaseObject
    {
        private readonly IDictionary<string, string> properties;

        internal ManagementBaseObject(IDictionary<string, string> properties)
        {
            this.properties = properties;
        }

        /// <summary>
        /// A property that the row lacks reads as null.
        /// </summary>
        public object GetPropertyValue(string propertyName)
        {
            return properties.TryGetValue(propertyName, out var value) ? value : null;
        }
    }

    public sealed class ManagementObjectCollection : ReadOnlyCollection<ManagementBaseObject>, IDisposable
    {
        internal ManagementObjectCollection(IList<ManagementBaseObject> rows) : base(rows)
        {
        }

        /// <summary>
        /// The rows are plain memory, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        private readonly SelectQuery query;

        public ManagementObjectSearcher(ObjectQuery query)
        {
            this.query = (SelectQuery)query;
        }

        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query) : this(query)
        {
        }

        public ManagementObjectCollection Get()
        {
            var path = Environment.GetEnvironmentVariable("WMI_DATA");
            if (!File.Exists(path))
            {
                throw new InvalidOperationException("WMI is not available: WMI_DATA names no data file.");
            }

            var rows = File.ReadAllLines(path)
                           .Where(line => line.Trim().Length > 0 && !line.StartsWith("#"))
                           .Select(line => line.Split('\t'))
                           .Where(fields => string.Equals(fields[0], query.ClassName, StringComparison.OrdinalIgnoreCase))
                           .Select(fields => new ManagementBaseObject(fields.Skip(1)
                                                                            .Select(field => field.Split(new[] { '=' }, 2))
                                                                            .ToDictionary(pair => pair[0], pair => pair.Length > 1 ? pair[1] : null, StringComparer.OrdinalIgnoreCase)));
            if (!string.IsNullOrEmpty(query.Condition))
            {
                var condition = query.Condition.Split(new[] { '=' }, 2);
                if (condition.Length != 2)
                {
                    throw new NotSupportedException($"Only conditions of the form Property=Value are supported: {query.Condition}");
                }

                var value = condition[1].Trim().Trim('\'', '"');
                rows = rows.Where(row => string.Equals(row.GetPropertyValue(condition[0].Trim()) as string, value, StringComparison.OrdinalIgnoreCase));
            }

            return new ManagementObjectCollection(rows.ToList());
        }

        public void Dispose()
        {
        }
    }
}
