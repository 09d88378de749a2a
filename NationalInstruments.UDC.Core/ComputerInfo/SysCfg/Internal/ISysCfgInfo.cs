/*
 * Lists the computer's hardware and software as two separate enumerables of records.
 */
using System.Collections.Generic;

namespace NationalInstruments.UDC.Core.ComputerInfo.SysCfg.Internal
{ 
	internal interface ISysCfgInfo
	{
	    IEnumerable<HardwareInfo> GetHardwareInfo();
	    IEnumerable<SoftwareInfo> GetSoftwareInfo();
	}
}
