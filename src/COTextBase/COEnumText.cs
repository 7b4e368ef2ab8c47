/*
 * Holds one enum value's text in four variants (LongRus, LongEng, ShortRus and ShortEng), and each
 * raises a change notification when set to a different value. The XML constructor fills them from
 * a single '@'-separated attribute and records any failure in Error instead of throwing, so
 * IsValid tells callers whether parsing succeeded. ToString picks the requested variant and falls
 * back through the others when it is empty. Its PACKED form rebuilds the '@'-joined string the
 * constructor reads.
 */
using System;
using System.Xml.Linq;

namespace COTextBase {
	public class COEnumText : Lib.ObservableObject {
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
		private string shortRus = "";
		public string ShortRus {
			get { return shortRus; }
			set { if ( shortRus != value ) { shortRus = value; NotifyPropertyChanged(nameof(ShortRus)); } }
		}
		private string shortEng = "";
		public string ShortEng {
			get { return shortEng; }
			set { if ( shortEng != value ) { shortEng = value; NotifyPropertyChanged(nameof(ShortEng)); } }
		}
		public bool IsValid { get { return string.IsNullOrEmpty(Error); } }

		public COEnumText() {
		}

		public COEnumText(XElement xmlNode) {
			try {
				// A missing text_par attribute throws here and leaves all four texts empty. Split
				// always yields at least one part, so "a@b" gives LongRus "a" and LongEng "b" and
				// leaves both short texts empty. Parts after the fourth are ignored.
				string[] values = Lib.XML.GetAttributeValue(xmlNode, "text_par").Split('@');
				if ( values.Length >= 1 )
					LongRus = values[0];
				if ( values.Length >= 2 )
					LongEng = values[1];
				if ( values.Length >= 3 )
					ShortRus = values[2];
				if ( values.Length >= 4 )
					ShortEng = values[3];
			} catch ( Exception ex ) {
				Error = ex.Message;
			}
		}

		public string ToString(TextType? prefferedTextType = null) {
			if ( prefferedTextType == null )
				prefferedTextType = COTextBase.PreferRusLangByDefault ? TextType.LONG_RUS : TextType.LONG_ENG;
			switch ( prefferedTextType ) {
				case TextType.LONG_RUS:
					if ( !string.IsNullOrEmpty(LongRus) )
						return LongRus;
					else if ( !string.IsNullOrEmpty(LongEng) )
						return LongEng;
					else if ( !string.IsNullOrEmpty(ShortRus) )
						return ShortRus;
					else
						return ShortEng;
				case TextType.LONG_ENG:
					if ( !string.IsNullOrEmpty(LongEng) )
						return LongEng;
					else if ( !string.IsNullOrEmpty(ShortEng) )
						return ShortEng;
					else if ( !string.IsNullOrEmpty(LongRus) )
						return LongRus;
					else
						return ShortRus;
				case TextType.SHORT_RUS:
					if ( !string.IsNullOrEmpty(ShortRus) )
						return ShortRus;
					else if ( !string.IsNullOrEmpty(ShortEng) )
						return ShortEng;
					else if ( !string.IsNullOrEmpty(LongRus) )
						return LongRus;
					else
						return LongEng;
				case TextType.SHORT_ENG:
					if ( !string.IsNullOrEmpty(ShortEng) )
						return ShortEng;
					else if ( !string.IsNullOrEmpty(LongEng) )
						return LongEng;
					else if ( !string.IsNullOrEmpty(ShortRus) )
						return ShortRus;
					else
						return LongRus;
				case TextType.PACKED:
					return LongRus + "@" + LongEng + "@" + ShortRus + "@" + ShortEng;
			}
			throw new ArgumentException("Invalid preffered text type");
		}
	}
}
