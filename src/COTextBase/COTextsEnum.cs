using System;
using System.Collections.ObjectModel;
using System.Xml.Linq;

namespace COTextBase {
	public class COTextsEnum {
		public string Error { get; } = "";
		public UInt16 ID { get; }
		public ObservableCollection<COEnumText> Texts { get; } = new ObservableCollection<COEnumText>();
		public bool IsValid { get { return string.IsNullOrEmpty(Error); } }

		/// <summary>
		/// ID comes from sets, the attribute by which a COText names its enum. Each text child is
		/// one item, and its position is its raw value.
		/// </summary>
		public COTextsEnum(XElement xmlNode) {
			try {
				ID = UInt16.Parse(Lib.XML.GetAttributeValue(xmlNode, "sets"));
				foreach ( XElement textNode in xmlNode.Elements("text") )
					Texts.Add(new COEnumText(textNode));
			} catch ( Exception ex ) {
				Error = ex.Message;
			}
		}

		/// <summary>
		/// Outside the list the text is the plain number.
		/// </summary>
		public COEnumText this[int index] {
			get {
				if ( index >= 0 && index < Texts.Count )
					return Texts[ index ];
				return new COEnumText() { LongRus = index.ToString() };
			}
		}
	}
}
