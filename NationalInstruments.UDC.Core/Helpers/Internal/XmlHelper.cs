using System.Collections.Generic;
using System.Xml.Linq;

namespace NationalInstruments.UDC.Core.Helpers.Internal
{
    internal static class XmlHelper
    {
        internal const string NotFoundValue = "UDC: Unknown Value";

        /// <summary>
        /// Parse tags from an XML document.
        /// Each of the known tags may not exist in every .lvversion, so if a tag is not found a specific message will be logged.
        /// </summary>
        /// <param name="xml"><see cref="XElement"/> representation of a .lvversion XML file.</param>
        /// <param name="knownTags">Tags to be searched for within the XML.</param>
        /// <returns></returns>
        internal static Dictionary<string, string> ParseForKnownTags(XElement xml, string[] knownTags)
        {
            // A repeated tag in knownTags overwrites the same key rather than throwing.
            var values = new Dictionary<string, string>();
            foreach (var tag in knownTags)
            {
                var tagElement = xml.Element(tag);
                // Only direct children are searched, and only the first match per tag is used;
                // missing tags get the sentinel so every known tag is present as a key.
                values[tag] = tagElement?.Value ?? NotFoundValue;
            }

            return values;
        }
    }
}
