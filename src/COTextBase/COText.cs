/*
 * Holds one parameter's text (LongRus, LongEng and Short) with its own ID and the EnumID of the
 * enum that names its values. The XML constructor reads these from attributes and stores the first
 * failure in Error, keeping whatever was set before it. ToString returns the requested variant or
 * falls back to another non-empty one. For LONG_ENG and SHORT, the fallback order follows
 * COTextBase.PreferRusLangByDefault.
 */
using System;
using System.Xml.Linq;

namespace COTextBase {
	public class COText : Lib.ObservableObject {
		public string Error { get; } = "";
		private string longRus = "";
		public string LongRus {
			get { return longRus; }
			set { if ( longRus != value ) { longRus = value; NotifyPropertyChanged(nameof(LongRus)); } }
		}
		private string longEng = "";
		public string LongEng {
			get { return longEng; }
			set { if ( longEng != value ) { longEng = value; NotifyPropertyChanged(nameof(LongEng)); } }
		}
		private string shortText = "";
		public string Short {
			get { return shortText; }
			set { if ( shortText != value ) { shortText = value; NotifyPropertyChanged(nameof(Short)); } }
		}
		public UInt16 ID { get; }
		private UInt16 enumID;
		public UInt16 EnumID {
			get { return enumID; }
			set { if ( enumID != value ) { enumID = value; NotifyPropertyChanged(nameof(EnumID)); } }
		}
		public bool IsValid { get { return string.IsNullOrEmpty(Error); } }

		public COText(UInt16 id) {
			ID = id;
		}

		public COText(XElement xmlNode) {
			try {
				LongRus = Lib.XML.GetAttributeValue(xmlNode, "name");
				// name and ShortText are required, while EngText defaults to empty. A non-numeric
				// or out-of-range textid or sets makes UInt16.Parse throw, which leaves ID or
				// EnumID at zero.
				Short = Lib.XML.GetAttributeValue(xmlNode, "ShortText");
				LongEng = Lib.XML.GetAttributeValue(xmlNode, "EngText", "");
				ID = UInt16.Parse(Lib.XML.GetAttributeValue(xmlNode, "textid"));
				EnumID = UInt16.Parse(Lib.XML.GetAttributeValue(xmlNode, "sets"));
			} catch ( Exception ex ) {
				Error = ex.Message;
			}
		}

		public string ToString(TextType? prefferedTextType = null) {
			if ( prefferedTextType == null )
				prefferedTextType = COTextBase.PreferRusLangByDefault ? TextType.LONG_RUS : TextType.LONG_ENG;
			// Only LONG_RUS, LONG_ENG and SHORT are handled here, and any other TextType reaches
			// the ArgumentException below. Example: with LongEng empty and Russian preferred,
			// LONG_ENG returns LongRus, or Short when LongRus is empty.
			switch ( prefferedTextType ) {
				case TextType.LONG_RUS:
					if ( !string.IsNullOrEmpty(LongRus) )
						return LongRus;
					else if ( !string.IsNullOrEmpty(LongEng) )
						return LongEng;
					else
						return Short;
				case TextType.LONG_ENG:
					if ( !string.IsNullOrEmpty(LongEng) )
						return LongEng;
					else if ( COTextBase.PreferRusLangByDefault ) {
						if ( !string.IsNullOrEmpty(LongRus) )
							return LongRus;
						else
							return Short;
					} else {
						if ( !string.IsNullOrEmpty(Short) )
							return Short;
						else
							return LongRus;
					}
				case TextType.SHORT:
					if ( !string.IsNullOrEmpty(Short) )
						return Short;
					else if ( COTextBase.PreferRusLangByDefault ) {
						if ( !string.IsNullOrEmpty(LongRus) )
							return LongRus;
						else
							return LongEng;
					} else {
						if ( !string.IsNullOrEmpty(LongEng) )
							return LongEng;
						else
							return LongRus;
					}
			}
			throw new ArgumentException("Invalid preffered text type");
		}
	}
}
