/*
 * Returns a VLAStatus, and the VLAResult through an out parameter.
 */
namespace NationalInstruments.UDC.Core.Licensing
{
    public interface ILicensingHelper
    {
        VLAStatus GetVLASetting(out VLAResult vlaResult);
    }
}
