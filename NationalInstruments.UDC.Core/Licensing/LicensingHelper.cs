using System;
using NationalInstruments.UDC.Core.Configuration.Internal;

namespace NationalInstruments.UDC.Core.Licensing
{
    /// <summary>
    /// Asks the licensing service, through the native library, whether a volume licence
    /// agreement decides the settings.
    /// </summary>
    public sealed class LicensingHelper : ILicensingHelper
    {
        /// <summary>
        /// A service that cannot be reached counts as NotUnderVLA with an Unknown result.
        /// </summary>
        public VLAStatus GetVLASetting(out VLAResult vlaResult)
        {
            vlaResult = VLAResult.Unknown;
            try
            {
                if (NativeMethods.GetVLASetting(out var result) < 0)
                {
                    return VLAStatus.NotUnderVLA;
                }

                vlaResult = (VLAResult)result;
            }
            catch (Exception)
            {
                return VLAStatus.NotUnderVLA;
            }

            switch (vlaResult)
            {
                case VLAResult.AllowUDC:
                case VLAResult.DenyUDC:
                    return VLAStatus.VLADecidesSettings;
                case VLAResult.UserDecides:
                    return VLAStatus.UserDecidesSettings;
                default:
                    return VLAStatus.NotUnderVLA;
            }
        }
    }
}
