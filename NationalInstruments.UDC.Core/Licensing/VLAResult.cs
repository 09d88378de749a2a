using System.Runtime.CompilerServices;

namespace NationalInstruments.UDC.Core.Licensing
{
    /// <summary>
    /// The numbers may cross a process boundary, so keep them fixed.
    /// </summary>
    public enum VLAResult
    {
        Unknown = -1,  // someone else should set it to Unknown
        AllowUDC = 0,  // UDC is allowed by VLA
        DenyUDC = 1,   // UDC is denied by VLA
        UserDecides = 2 // user decides if UDC is allowed
    } 
}
