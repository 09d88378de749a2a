/*
 * Reads one field from a table, either as a single string or as many values with an optional
 * filter and scope.
 */
using System.Collections.Generic;

namespace NationalInstruments.UDC.Core.ComputerInfo.Wmi.Internal
{ 
	public interface IWmiInfo
	{
	    string GetWmiInfo(string table, string field);
	    IEnumerable<string> GetWmiInfoMultiple(string table, string field, string filter = null, string scope = null);
	}
}
