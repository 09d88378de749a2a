/*
 * Holds one detected hardware item as seven strings, with value equality over all of them.
 * SysCfgInfo builds it from System Configuration properties. Missing properties arrive as defaults
 * such as "" or "0", so equal defaults compare equal. The simulated flag is kept as text too, so
 * every field is compared and hashed the same way.
 */
using System;

namespace NationalInstruments.UDC.Core.ComputerInfo.SysCfg.Internal
{
    internal struct HardwareInfo : IEquatable<HardwareInfo>
    {
        /// <summary>
        /// Stores the arguments as given. No field is checked, so any of them can be null.
        /// </summary>
        internal HardwareInfo( string productName, string productId, string serialNumber, string vendorName, string vendorId, string busType, string isSimulated )
        {
            ProductName = productName;
            ProductId = productId;
            SerialNumber = serialNumber;
            VendorName = vendorName;
            VendorId = vendorId;
            BusType = busType;
            IsSimulated = isSimulated;
        }

        internal string ProductName { get; }
        internal string ProductId { get; }
        internal string SerialNumber { get; }
        internal string VendorName { get; }
        internal string VendorId { get; }
        internal string BusType { get; }
        /// <summary>
        /// Text rather than bool. SysCfgInfo fills it with "True" or "False" in invariant culture.
        /// </summary>
        internal string IsSimulated { get; }

        public static bool operator ==( HardwareInfo info1, HardwareInfo info2 )
        {
            return info1.Equals( info2 );
        }

        public static bool operator !=( HardwareInfo info1, HardwareInfo info2 )
        {
            // Defined through ==, so both operators always agree.
            return !( info1 == info2 );
        }

        public override bool Equals( object obj )
        {
            return obj is HardwareInfo && Equals( (HardwareInfo) obj );
        }

        public bool Equals( HardwareInfo other )
        {
            // Ordinal comparison of all seven fields. Two items that differ only in serial number
            // count as different.
            return ProductName == other.ProductName &&
                   ProductId == other.ProductId &&
                   SerialNumber == other.SerialNumber &&
                   VendorName == other.VendorName &&
                   VendorId == other.VendorId &&
                   BusType == other.BusType &&
                   IsSimulated == other.IsSimulated;
        }

        public override int GetHashCode()
        {
            // Every field must be non-null, or GetHashCode on it throws NullReferenceException.
            // Fields are combined in a fixed order, so Equals and GetHashCode stay consistent for
            // equal values.
            return Helpers.HashCodeHelper.CombineHashCodes( Helpers.HashCodeHelper.CombineHashCodes( Helpers.HashCodeHelper.CombineHashCodes( Helpers.HashCodeHelper.CombineHashCodes( Helpers.HashCodeHelper.CombineHashCodes( Helpers.HashCodeHelper.CombineHashCodes( ProductName.GetHashCode(), ProductId.GetHashCode() ), SerialNumber.GetHashCode() ), VendorName.GetHashCode() ), VendorId.GetHashCode() ), BusType.GetHashCode() ), IsSimulated.GetHashCode() );
        }
    }
}
