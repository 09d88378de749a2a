namespace NationalInstruments.UDC.Core.ComputerInfo.DirectX.Internal
{
    /// <summary>
    /// DirectX details as the computer info log writes them.
    /// </summary>
    internal sealed class DirectXDetails
    {
        public string Version { get; set; }
    }
}
