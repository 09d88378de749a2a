namespace NationalInstruments.UDC.Core.Licensing
{
    /// <summary>
    /// Zero is the default, so an unset status reads as NotUnderVLA.
    /// </summary>
    public enum VLAStatus
    {
        /// <summary>
        /// When computer is not under VLA or subscription terms don't require
        ///  a VLA
        /// AND
        /// when licensing services could not be reached.
        /// </summary>
        NotUnderVLA = 0,
        /// <summary>
        /// When Under VLA and VLA determines settings. This could be either 
        /// enabling or disabling.
        /// </summary>
        VLADecidesSettings,
        /// <summary>
        /// When an administrator may choose to make a global setting.  In this
        /// case, user should not have the ability to edit a setting.
        /// </summary>
        UserDecidesSettings
    }
}
