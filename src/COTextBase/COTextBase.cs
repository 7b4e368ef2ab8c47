/*
 * Loads a text base XML file of params and enums and caches one instance per vendor token. GetBase
 * returns the cached base or builds one from a folder, and it caches the base only when loading
 * succeeded. A lookup goes from a text ID to its COText, then through its EnumID to a COTextsEnum,
 * to turn a numeric value into display text. When any step fails, it falls back to the number
 * itself.
 */
using System;
using System.IO;
using System.Linq;
using System.Globalization;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Linq;

namespace COTextBase {
	public class COTextBase {
		public static Dictionary<UInt32, COTextBase> ListOfBases = null;
		public static COTextBase GetBase(UInt32 vendorToken = 0, string folderPath = null) {
			if ( ListOfBases == null )
				ListOfBases = new Dictionary<UInt32, COTextBase>();
			// The cache key is the token alone, so a later call with another folderPath still
			// returns the base loaded first.
			if ( ListOfBases.ContainsKey(vendorToken) )
				return ListOfBases[ vendorToken ];
			if ( string.IsNullOrEmpty(folderPath) )
				folderPath = COTextBase.DefaultFolder;
			COTextBase cb = new COTextBase(folderPath, vendorToken);
			if ( ! cb.IsValid )
				return null;
			ListOfBases.Add(vendorToken, cb);
			return cb;
		}

		public UInt32 VendorToken { get; }
		public string Error { get; } = "";
		public ObservableCollection<COText> Texts { get; }
		public ObservableCollection<COTextsEnum> Enums { get; }
		public bool IsValid { get { return string.IsNullOrEmpty(Error); } }
		public static bool PreferRusLangByDefault { get; set; } = false;
		public static string DefaultFolder { get; set; } = AppDomain.CurrentDomain.BaseDirectory;

		static COTextBase() {
			PreferRusLangByDefault = CultureInfo.CurrentCulture.ThreeLetterISOLanguageName == "rus";
		}

		public COTextBase(string path, UInt32 vendorToken = 0, string fileNamePrefix = "coTextBase") {
			VendorToken = vendorToken;
			// A folder gets a file name appended: token 0 gives coTextBase.xml, and token 0x1A2B
			// gives coTextBase_00001A2B.xml. A path that is an existing file is loaded as given.
			if ( Directory.Exists(path) ) {
				if ( vendorToken == 0 )
					path = Path.Combine(path, fileNamePrefix + ".xml");
				else
					path = Path.Combine(path, $"{fileNamePrefix}_{vendorToken:X8}.xml");
			} else if ( ! File.Exists(path) ) {
				Error = $"Path '{path}' not found";
				return;
			}
			try {
				XDocument doc = XDocument.Load(path);
				// A missing root, params or enums element makes Element return null and the
				// chained call throw, and the catch turns that into Error. Any collection not yet
				// built stays null, which is why the lookups check IsValid.
				Texts = new ObservableCollection<COText>( doc.Element("root").Element("params").Elements("param")
					.Select((XElement xmlNode) => { return new COText(xmlNode); })
				);
				Enums = new ObservableCollection<COTextsEnum>( doc.Element("root").Element("enums").Elements("enum")
					.Select((XElement xmlNode) => { return new COTextsEnum(xmlNode); })
				);
			} catch ( Exception ex ) {
				Error = ex.Message;
			}
		}

		public COText GetTextByID(UInt16 id) {
			if ( IsValid ) {
				// SingleOrDefault returns null when no text has this ID and throws when two texts
				// share it.
				return Texts.SingleOrDefault(text => { return text.ID == id; });
			}
			return null;
		}

		public COTextsEnum GetEnumByID(UInt16 id) {
			if ( IsValid ) {
				return Enums.SingleOrDefault(enm => { return enm.ID == id; });
			}
			return null;
		}

		public string GetEnumTextByValue(UInt16 textID, int value, TextType? prefferedTextType = null) {
			if ( IsValid ) {
				COText t = GetTextByID(textID);
				if ( t != null ) {
					COTextsEnum e = GetEnumByID(t.EnumID);
					if ( e != null ) {
						if ( prefferedTextType == null )
							return e[value].ToString();
						return e[value].ToString(prefferedTextType);
					}
				}
			}
			return value.ToString();
		}
	}
}
