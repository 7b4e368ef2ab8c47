/*
 * Reads an attribute's value; a missing attribute throws unless a non-null defaultValue is given,
 * which is then returned.
 */
using System;
using System.Xml.Linq;

namespace Lib {
	public class XML {
		public static string GetAttributeValue(XElement xmlNode, string attrName, string defaultValue = null) {
			XAttribute xa = xmlNode.Attribute(attrName);
			if ( xa == null ) {
				if ( defaultValue == null )
					throw new Exception($"Attribute '{attrName}' not found");
				return defaultValue;
			}
			return xa.Value;
		}
	}
}
