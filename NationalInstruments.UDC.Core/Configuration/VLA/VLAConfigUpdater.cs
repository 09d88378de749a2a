/*
 * Returns the volume-licence status from the cached VLAStatus common setting, unless forceUpdate
 * is set or the cached text does not parse. In that case it asks the licensing helper and caches
 * the answer by its enum name. Only when the status is VLADecidesSettings does it switch CEIP, on
 * for AllowUDC and off for any other result.
 */
using System;
using NationalInstruments.UDC.Core.Licensing;

namespace NationalInstruments.UDC.Core.Configuration.VLA
{
    /// <summary>
    /// Stores the volume licence status and, where the agreement decides, turns CEIP on or off.
    /// </summary>
    public sealed class VLAConfigUpdater : IVLAConfigUpdater
    {
        internal const string VLAStatusKey = "VLAStatus";

        private readonly ILicensingHelper licensingHelper;

        public VLAConfigUpdater() : this(new LicensingHelper())
        {
        }

        internal VLAConfigUpdater(ILicensingHelper licensingHelper)
        {
            this.licensingHelper = licensingHelper;
        }

        public VLAStatus UpdateStatusBasedOnVLA(IConfig config, bool forceUpdate)
        {
            // Enum.TryParse also accepts numeric text, so a stored number is taken as a cached
            // status just as a member name is.
            if (!forceUpdate && Enum.TryParse(config.ReadCommonSetting(VLAStatusKey), out VLAStatus storedStatus))
            {
                return storedStatus;
            }

            var status = licensingHelper.GetVLASetting(out var vlaResult);
            config.WriteCommonSetting(VLAStatusKey, status.ToString());
            if (status == VLAStatus.VLADecidesSettings)
            {
                // This runs after the status is written, so a failure here leaves the new status
                // cached.
                config.EnableCeip(vlaResult == VLAResult.AllowUDC);
            }

            return status;
        }
    }
}
