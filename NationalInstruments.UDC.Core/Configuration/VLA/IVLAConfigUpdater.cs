/*
 * Derives a VLAStatus from a config; forceUpdate requests the update regardless.
 */
using NationalInstruments.UDC.Core.Licensing;

namespace NationalInstruments.UDC.Core.Configuration.VLA
{
    public interface IVLAConfigUpdater
    {
        VLAStatus UpdateStatusBasedOnVLA(IConfig config, bool forceUpdate);
    }
}
