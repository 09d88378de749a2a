/*
 * Declares the entry points in the native UDC library that the managed code calls for
 * configuration settings, the machine id, application and logging directories, enablement, test
 * mode and web pipeline settings. Every import uses the cdecl calling convention and ANSI strings
 * with best-fit mapping off, so characters with no ANSI form are not swapped for look-alike
 * characters. Read calls fill a caller-supplied StringBuilder and also take a length argument that
 * tells the native side how much it may write. Most calls return an int result whose named values
 * are listed in ExitCode.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace NationalInstruments.UDC.Core.Configuration.Internal
{
    /// <summary>
    /// Provides the native methods used by UDC Core.
    /// </summary>
    internal sealed class NativeMethods
    {
        /// <summary>
        /// The loader resolves this file name on the first call to any import; if the file cannot
        /// be found, that call throws DllNotFoundException.
        /// </summary>
        private const string _libraryName = "NationalInstruments.UDC.Native.dll";

        /// <summary>
        /// Names the int results of the native calls. Zero means success, and each failure code is
        /// negative.
        /// </summary>
        internal enum ExitCode
        {
            Success = 0,
            UnknownFailure = -1,
            BufferTooShort = -2,
            ConfigAccessFailure = -3,
            ConfigSettingNotFound = -4
        }

        /// <summary>
        /// The StringBuilder is marshalled as an in/out ANSI buffer. valueAllocatedLength must not
        /// exceed the builder's capacity, or the native code could write past the buffer.
        /// </summary>
        [DllImport(_libraryName, CallingConvention = CallingConvention.Cdecl, BestFitMapping = false, CharSet = CharSet.Ansi)]
        internal static extern int ReadCommonSetting( UdcApplicationType udcApplicationType,
                                                      string key,
                                                      StringBuilder value,
                                                      uint valueAllocatedLength );

        /// <summary>
        /// Same buffer rule as ReadCommonSetting, with a configType string passed before the
        /// application type.
        /// </summary>
        [DllImport(_libraryName, CallingConvention = CallingConvention.Cdecl, BestFitMapping = false, CharSet = CharSet.Ansi)]
        internal static extern int ReadSetting( string configType,
                                                UdcApplicationType udcApplicationType,
                                                string key,
                                                StringBuilder value,
                                                uint valueAllocatedLength );

        /// <summary>
        /// Both strings pass in one direction only, as ANSI copies; nothing comes back except the
        /// int result.
        /// </summary>
        [DllImport(_libraryName, CallingConvention = CallingConvention.Cdecl, BestFitMapping = false, CharSet = CharSet.Ansi)]
        internal static extern int WriteCommonSetting(string key, string value);

        [DllImport(_libraryName, CallingConvention = CallingConvention.Cdecl, BestFitMapping = false, CharSet = CharSet.Ansi)]
        internal static extern int WriteSetting(string configType, string key, string value);

        /// <summary>
        /// The buffer rule is the same as for the read calls: machineIdAllocatedLength must fit
        /// within the builder's capacity.
        /// </summary>
        [DllImport(_libraryName, CallingConvention = CallingConvention.Cdecl, BestFitMapping = false, CharSet = CharSet.Ansi)]
        internal static extern int GetMachineId(StringBuilder machineId,
                                                uint machineIdAllocatedLength);

        /// <summary>
        /// appDirectoryAllocatedLength must not exceed appDirectory's capacity, as with the other
        /// buffer-filling calls.
        /// </summary>
        [DllImport(_libraryName, CallingConvention = CallingConvention.Cdecl, BestFitMapping = false, CharSet = CharSet.Ansi)]
        internal static extern int GetAppDirectory(UdcApplicationType udcApplicationType,
                                                   StringBuilder appDirectory,
                                                   uint appDirectoryAllocatedLength);

        /// <summary>
        /// Takes a plain int and returns nothing, so a failure inside the native call cannot be
        /// reported through a result.
        /// </summary>
        [DllImport(_libraryName, CallingConvention = CallingConvention.Cdecl, BestFitMapping = false, CharSet = CharSet.Ansi)]
        internal static extern void UDCCoreEnable(int enable);

        /// <summary>
        /// Returns a raw int; callers decide how to turn it into a flag.
        /// </summary>
        [DllImport(_libraryName, CallingConvention = CallingConvention.Cdecl, BestFitMapping = false, CharSet = CharSet.Ansi)]
        internal static extern int UDCCoreIsEnabled();

        [DllImport(_libraryName, CallingConvention = CallingConvention.Cdecl, BestFitMapping = false, CharSet = CharSet.Ansi)]
        internal static extern int PurgeWebPipelineSettings(UdcApplicationType udcApplicationType);

        /// <summary>
        /// Writes one setting for the given configType and application type. Both strings pass in
        /// as ANSI.
        /// </summary>
        [DllImport(_libraryName, CallingConvention = CallingConvention.Cdecl, BestFitMapping = false, CharSet = CharSet.Ansi)]
        internal static extern int WriteWebPipelineConfigSetting(string configType,
                                                                 UdcApplicationType udcApplicationType,
                                                                 string key,
                                                                 string value);

        /// <summary>
        /// Like WriteWebPipelineConfigSetting, but with no configType argument.
        /// </summary>
        [DllImport(_libraryName, CallingConvention = CallingConvention.Cdecl, BestFitMapping = false, CharSet = CharSet.Ansi)]
        internal static extern int WriteWebPipelineConfigCommonSetting(UdcApplicationType udcApplicationType,
                                                                       string key,
                                                                       string value);

        /// <summary>
        /// loggingDirectoryAllocatedLength must not exceed loggingDirectory's capacity, as with the
        /// other buffer-filling calls.
        /// </summary>
        [DllImport(_libraryName, CallingConvention = CallingConvention.Cdecl, BestFitMapping = false, CharSet = CharSet.Ansi)]
        internal static extern int GetLoggingDirectory(UdcApplicationType udcApplicationType,
                                                       StringBuilder loggingDirectory,
                                                       uint loggingDirectoryAllocatedLength);

        [DllImport(_libraryName, CallingConvention = CallingConvention.Cdecl, BestFitMapping = false, CharSet = CharSet.Ansi)]
        internal static extern int GetTestMode(UdcApplicationType udcApplicationType);

        /// <summary>
        /// Asks the licensing service for the volume licence agreement's result; a negative code
        /// means the service could not answer.
        /// </summary>
        [DllImport(_libraryName, CallingConvention = CallingConvention.Cdecl, BestFitMapping = false, CharSet = CharSet.Ansi)]
        internal static extern int GetVLASetting(out int vlaResult);
    }
}
