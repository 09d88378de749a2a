/*
 * Wraps the native settings calls for one application type, turning their integer result codes
 * into values or exceptions. String reads go through ReadString, which grows the buffer until the
 * value fits and maps the not-found code to null. Every other checked call passes its code to
 * Check, which throws on any negative code. The common-setting and per-type setting writes pass no
 * application type, unlike the matching reads.
 */
using System;
using System.Text;

namespace NationalInstruments.UDC.Core.Configuration.Internal
{
    /// <summary>
    /// IConfigAccessor for one application type over the native settings library.
    /// </summary>
    internal sealed class ConfigAccessor : IConfigAccessor
    {
        /// <summary>
        /// Starting capacity for string reads, doubled on each too-short answer: 256, then 512,
        /// then 1024, and so on.
        /// </summary>
        private const int InitialBufferLength = 256;
        private readonly UdcApplicationType applicationType;

        internal ConfigAccessor(UdcApplicationType applicationType)
        {
            this.applicationType = applicationType;
        }

        public string ReadCommonSetting(string key)
        {
            return ReadString(nameof(NativeMethods.ReadCommonSetting), (buffer, length) => NativeMethods.ReadCommonSetting(applicationType, key, buffer, length));
        }

        public string ReadSetting(string configType, string key)
        {
            return ReadString(nameof(NativeMethods.ReadSetting), (buffer, length) => NativeMethods.ReadSetting(configType, applicationType, key, buffer, length));
        }

        public void WriteCommonSetting(string key, string value)
        {
            Check(nameof(NativeMethods.WriteCommonSetting), NativeMethods.WriteCommonSetting(key, value));
        }

        public void WriteSetting(string configType, string key, string value)
        {
            Check(nameof(NativeMethods.WriteSetting), NativeMethods.WriteSetting(configType, key, value));
        }

        public string GetMachineId()
        {
            // GetMachineId takes no application type, so the native method already matches the
            // buffer-and-length delegate and is passed directly.
            return ReadString(nameof(NativeMethods.GetMachineId), NativeMethods.GetMachineId);
        }

        public string GetAppDirectory()
        {
            return ReadString(nameof(NativeMethods.GetAppDirectory), (buffer, length) => NativeMethods.GetAppDirectory(applicationType, buffer, length));
        }

        public bool IsCeipEnabled()
        {
            // Any nonzero native result counts as enabled.
            return NativeMethods.UDCCoreIsEnabled() != 0;
        }

        public void EnableCeip(bool enable)
        {
            NativeMethods.UDCCoreEnable(enable ? 1 : 0);
        }

        public string GetLoggingDirectory()
        {
            return ReadString(nameof(NativeMethods.GetLoggingDirectory), (buffer, length) => NativeMethods.GetLoggingDirectory(applicationType, buffer, length));
        }

        public void PurgeWebPipelineSettings()
        {
            Check(nameof(NativeMethods.PurgeWebPipelineSettings), NativeMethods.PurgeWebPipelineSettings(applicationType));
        }

        public void WriteWebPipelineConfigSetting(string configType, string key, string value)
        {
            Check(nameof(NativeMethods.WriteWebPipelineConfigSetting), NativeMethods.WriteWebPipelineConfigSetting(configType, applicationType, key, value));
        }

        public void WriteWebPipelineConfigCommonSetting(string key, string value)
        {
            Check(nameof(NativeMethods.WriteWebPipelineConfigCommonSetting), NativeMethods.WriteWebPipelineConfigCommonSetting(applicationType, key, value));
        }

        public int GetTestMode()
        {
            // Check returns the code it was given, so a non-negative result is the test mode
            // itself.
            return Check(nameof(NativeMethods.GetTestMode), NativeMethods.GetTestMode(applicationType));
        }

        /// <summary>
        /// Calls again with a buffer twice as large while the native side reports it too short; a
        /// missing setting reads as null.
        /// </summary>
        private static string ReadString(string callName, Func<StringBuilder, uint, int> call)
        {
            // The loop has no fixed bound and ends only on a result other than BufferTooShort.
            // Each retry allocates a fresh builder.
            for (var length = InitialBufferLength; ; length *= 2)
            {
                var buffer = new StringBuilder(length);
                // The builder's capacity is passed as the number of characters the native call may
                // write.
                var result = call(buffer, (uint)buffer.Capacity);
                // Not-found is tested before Check, so it gives null instead of an exception.
                if (result == (int)NativeMethods.ExitCode.ConfigSettingNotFound)
                {
                    return null;
                }

                if (result != (int)NativeMethods.ExitCode.BufferTooShort)
                {
                    // Any other negative code throws here, while zero or a positive code counts as
                    // success and the buffer's text is returned.
                    Check(callName, result);
                    return buffer.ToString();
                }
            }
        }

        private static int Check(string callName, int result)
        {
            // Only negative codes are failures. Positive values pass through, which GetTestMode
            // relies on.
            if (result < 0)
            {
                // The message shows the ExitCode name and the raw number. A code with no enum
                // member prints as its number in both places.
                throw new InvalidOperationException($"{callName} failed with {(NativeMethods.ExitCode)result} ({result}).");
            }

            return result;
        }
    }
}
