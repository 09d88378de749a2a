/*
 * Wraps a WMI ManagementBaseObject behind IManagementBaseObjectAdapter so callers read properties
 * through the interface; the property name is passed through unchanged and the raw value, possibly
 * null, is returned.
 */
using System.Management;

namespace NationalInstruments.UDC.Core.ComputerInfo.Wmi.Internal
{
    internal sealed class ManagementBaseObjectAdapter : IManagementBaseObjectAdapter
    {
        private readonly ManagementBaseObject wrappedManagementBaseObject;

        public ManagementBaseObjectAdapter(ManagementBaseObject managementBaseObject)
        {
            wrappedManagementBaseObject = managementBaseObject;
        }

        public object GetPropertyValue(string propertyName)
        {
            return wrappedManagementBaseObject.GetPropertyValue(propertyName);
        }
    }
}
