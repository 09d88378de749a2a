/*
 * Holds one software entry's title, id and version as a value compared field by field, with
 * ordinal string equality. Both operators and the object overload route through the typed Equals,
 * and the hash combines the three field hashes, so equal values hash alike.
 */
using System;

namespace NationalInstruments.UDC.Core.ComputerInfo.SysCfg.Internal
{
    internal struct SoftwareInfo : IEquatable<SoftwareInfo>
    {
        internal SoftwareInfo( string title, string id, string version )
        {
            Title = title;
            Id = id;
            Version = version;
        }

        internal string Title { get; }
        internal string Id { get; }
        internal string Version { get; }

        public static bool operator ==( SoftwareInfo info1, SoftwareInfo info2 )
        {
            return info1.Equals( info2 );
        }

        public static bool operator !=( SoftwareInfo info1, SoftwareInfo info2 )
        {
            return !( info1 == info2 );
        }

        public override bool Equals( object obj )
        {
            // A null or any other type gives false before the unboxing cast runs.
            return obj is SoftwareInfo && Equals( (SoftwareInfo) obj );
        }

        public bool Equals( SoftwareInfo other )
        {
            return Title == other.Title && Id == other.Id && Version == other.Version;
        }

        public override int GetHashCode()
        {
            // Each field's own GetHashCode is called, so a null field throws here, while Equals
            // treats two nulls as equal.
            return Helpers.HashCodeHelper.CombineHashCodes( Helpers.HashCodeHelper.CombineHashCodes( Title.GetHashCode(), Id.GetHashCode() ), Version.GetHashCode() );
        }
    }
}
