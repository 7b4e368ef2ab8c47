/*
 * Loads a list of device parameters from an XML file whose "root" element holds "param" elements,
 * lets the user edit their values as text, and writes the list back out. CreateFromFile builds one
 * UNPXParam per element. It scans the list for the params at 0x2534.01 and 0x2600.01 to get a
 * groups enum ID and a vendor token, looks up a text base by that token, and attaches the text
 * base to every param so enum values, names and group names can be shown as text. The document's
 * PreferRusLanguage setter pushes the chosen text type into each param's UpdateTexts, which
 * rebuilds the displayed string from RawValue. UNPXParam.Value parses edited text back into
 * RawValue, and Save writes every param's attributes in list order. CellEditingTemplateSelector
 * picks a grid cell editor from a param's access type and bit representation.
 */
using Lib;
using COTextBase;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace UNPXeditor
{
    /// <summary>
    /// Holds the parsed params and the outcome of loading. The constructor is private, so instances
    /// come from CreateFromFile, which always returns a document, even after a failure.
    /// </summary>
    public class UNPXDoc : ObservableObject
    {
        /// <summary>
        /// Message from the last failed load or save; a successful Save sets it back to empty.
        /// </summary>
        string error = "";
        string warning = "";
        /// <summary>
        /// RawValue of param 0x2600.01, found during loading and used to pick the text base; it is
        /// 0 when no such param is reached.
        /// </summary>
        uint vendorToken;
        /// <summary>
        /// Low 16 bits of the RawValue of param 0x2534.01, used as the ID of the enum that names
        /// parameter groups.
        /// </summary>
        ushort groupsEnumID;
        bool preferRusLanguage;

        /// <summary>
        /// Null when loading threw before the list was built. In that case IsValid is false, and
        /// the guards in PreferRusLanguage and Save keep both from touching the list.
        /// </summary>
        public ObservableCollection<UNPXParam> Params { get; }
        public string Error
        {
            get
            {
                return error;
            }
        }
        public string Warning
        {
            get
            {
                return warning;
            }
        }
        /// <summary>
        /// Fixed at construction: true only when loading left no error message.
        /// </summary>
        public bool IsValid { get; }
        public bool PreferRusLanguage
        {
            get
            {
                return preferRusLanguage;
            }
            set
            {
                // An invalid document may have a null Params, so this return keeps the loop below
                // from running on it.
                if (!IsValid)
                {
                    return;
                }
                // Only a real change re-renders the params, because UpdateTexts recomputes every
                // param's display string and raises its notifications.
                if (value != preferRusLanguage)
                {
                    preferRusLanguage = value;
                    COTextBase.TextType preferedTT = preferRusLanguage ? COTextBase.TextType.RUS : COTextBase.TextType.ENG;
                    foreach (UNPXParam unpxParam in Params)
                    {
                        unpxParam.UpdateTexts(preferedTT);
                    }
                    NotifyPropertyChanged("PreferRusLanguage");
                }
            }
        }

        /// <summary>
        /// Reports progress from 0 to 30 while scanning for the special params, 30 to 100 while
        /// attaching the text base, then 100. Any exception in the try block becomes Error, which
        /// makes the document invalid. An exception inside one param's constructor is caught there
        /// instead, so that param stays in the list with IsValid false, and only Save later refuses
        /// it.
        /// </summary>
        public static UNPXDoc CreateFromFile(string filePath, IProgress<int> progress = null)
        {
            ObservableCollection<UNPXParam> paramsList = null;
            uint vendorToken = 0;
            ushort groupsEnumID = 0;
            string error = "";
            string warning = "";
            // Starting language preference from the current culture; the unit check below may turn
            // it off.
            bool preferRusLanguage = CultureInfo.CurrentCulture.ThreeLetterISOLanguageName == "rus";

            try
            {
                if (progress != null)
                {
                    progress.Report(0);
                }
                // If the file has no "root" element, Element returns null and the next statement
                // throws, which ends up as the document's Error.
                XElement unpxNode = XDocument.Load(filePath).Element("root");
                paramsList = new ObservableCollection<UNPXParam>(from xmlNode in unpxNode.Elements("param")
                                                                 select new UNPXParam(xmlNode));
                int prCount = 0;
                foreach (UNPXParam unpxParam in paramsList)
                {
                    prCount++;
                    if (progress != null)
                    {
                        // Integer division. With 200 params, the 50th reports 50 * 30 / 200 = 7.
                        progress.Report((prCount * 30) / paramsList.Count);
                    }
                    // The loop breaks at 0x2600.01, so a 0x2534.01 that appears after it in the
                    // file is never seen and groupsEnumID stays 0.
                    if (unpxParam.Index == 0x2534 && unpxParam.SubIndex == 1)
                    {
                        groupsEnumID = (ushort)unpxParam.RawValue;
                    }
                    if (unpxParam.Index == 0x2600 && unpxParam.SubIndex == 1)
                    {
                        vendorToken = (uint)unpxParam.RawValue;
                        // Because of this break the loop may stop short of 30, so 30 is reported
                        // explicitly after it.
                        break;
                    }
                }
                if (progress != null)
                {
                    progress.Report(30);
                }
                // The counter restarts at Count, so prCount - Count runs from 1 to Count in the
                // loop below. With 200 params, the 100th reports 30 + 100 * 70 / 200 = 65.
                prCount = paramsList.Count;
                // A null result means no text base for this token. The warning below then names
                // the file expected for that token.
                COTextBase.COTextBase textBase = COTextBase.COTextBase.GetBase(vendorToken);
                if (textBase != null)
                {
                    // Flags, one per unit string, for whether any param uses "root",
                    // "enumeration", "decimal" or "binary" as its units. The strings are compared
                    // case-insensitively under the current culture.
                    int[] tstUnits = new int[4];
                    foreach (UNPXParam unpxParam in paramsList)
                    {
                        prCount++;
                        if (progress != null)
                        {
                            progress.Report(30 + ((prCount - paramsList.Count) * 70) / paramsList.Count);
                        }
                        // Setting a different TextBase runs UpdateTexts on the param, so its
                        // display string is rebuilt with the text base's enum texts.
                        unpxParam.TextBase = textBase;
                        // Every param gets the same groups enum, looked up again on each pass;
                        // setting it raises GroupName.
                        unpxParam.GroupsEnum = textBase.GetEnumByID(groupsEnumID);
                        if (String.Equals(unpxParam.Units, @"root", StringComparison.CurrentCultureIgnoreCase))
                        {
                            tstUnits[0] = 1;
                        }
                        if (String.Equals(unpxParam.Units, @"enumeration", StringComparison.CurrentCultureIgnoreCase))
                        {
                            tstUnits[1] = 1;
                        }
                        if (String.Equals(unpxParam.Units, @"decimal", StringComparison.CurrentCultureIgnoreCase))
                        {
                            tstUnits[2] = 1;
                        }
                        if (String.Equals(unpxParam.Units, @"binary", StringComparison.CurrentCultureIgnoreCase))
                        {
                            tstUnits[3] = 1;
                        }
                    }
                    // If at least three of the four unit strings occur anywhere in the list, the
                    // Russian preference is dropped. For example, "root", "decimal" and "binary"
                    // present gives a sum of 3, so English is used.
                    if (preferRusLanguage && tstUnits.Sum() >= 3)
                    {
                        preferRusLanguage = false;
                    }
                }
                else
                {
                    if (vendorToken == 0)
                    {
                        // A token of 0 gets the warning naming the plain file; any other token
                        // gets the file name with the token as eight hex digits.
                        warning = "Texts database 'coTextBase.xml' not found in folder '" + COTextBase.COTextBase.DefaultFolder + "'. ";
                    }
                    else
                    {
                        warning = string.Format("Texts database 'coTextBase_{0:X8}.xml' not found in folder '{1}'. ", vendorToken, COTextBase.COTextBase.DefaultFolder);
                    }
                    warning += "You won't be able to see the textual representation of the bitfields.";
                }
                if (progress != null)
                {
                    progress.Report(100);
                }
            }
            catch (Exception ex)
            {
                // Fields already filled in, such as vendorToken or a partly processed list, are
                // still passed to the constructor below.
                error = ex.Message;
            }

            return new UNPXDoc(paramsList, vendorToken, groupsEnumID, error, warning, preferRusLanguage);
        }

        /// <summary>
        /// Runs the synchronous load on a thread-pool thread. Progress calls are made from that
        /// thread, and the caller's IProgress implementation decides where they are handled.
        /// </summary>
        public static async Task<UNPXDoc> CreateFromFileAsync(string filePath, IProgress<int> progress = null)
        {
            return await Task.Run(() =>
            {
                return CreateFromFile(filePath, progress);
            });
        }

        /// <summary>
        /// Takes every load result as it is; only PreferRusLanguage goes through its setter.
        /// </summary>
        private UNPXDoc(ObservableCollection<UNPXParam> paramsList, uint vendorToken, ushort groupsEnumID, string error, string warning, bool preferRusLanguage)
        {
            this.vendorToken = vendorToken;
            this.groupsEnumID = groupsEnumID;
            this.error = error;
            this.warning = warning;
            IsValid = String.IsNullOrEmpty(error);
            Params = paramsList;
            // The field is set to the opposite value so the setter on the next line sees a change.
            // For a valid document it then renders every param in the chosen language and raises
            // the notification.
            this.preferRusLanguage = !preferRusLanguage;
            PreferRusLanguage = preferRusLanguage;
        }

        /// <summary>
        /// Refuses an invalid document. Otherwise it builds the whole XML tree in memory and writes
        /// the file only after every param has serialized, so a failing param leaves the file
        /// untouched and copies that param's Error into the document.
        /// </summary>
        public bool Save(string filePath)
        {
            if (!IsValid)
            {
                error = @"Document isn't valid";
                return false;
            }
            try
            {
                // The declaration names windows-1251 as the file encoding.
                XDocument unpxDoc = new XDocument(new XDeclaration("1.0", @"windows-1251", ""));
                XElement unpxNode = new XElement("root");

                for (int prInd = 0; prInd < Params.Count; prInd++)
                {
                    XElement paramNode = new XElement("param");
                    // The list position is passed as the param's abs_index, so the saved order
                    // matches Params.
                    if (!Params[prInd].Save(paramNode, prInd))
                    {
                        error = Params[prInd].Error;
                        return false;
                    }
                    unpxNode.Add(paramNode);
                }

                unpxDoc.Add(unpxNode);
                unpxDoc.Save(filePath);
                error = "";
                return true;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return false;
            }
        }
    }

    /// <summary>
    /// One parameter. The constructor decodes the packed Format and ScaleFormat words into
    /// FormatSpec and the scale factor valueK. RawValue holds the stored integer, and its setter
    /// renders valueStr from it; the Value setter parses text back into RawValue. A failure in the
    /// constructor is caught and recorded in Error with IsValid false.
    /// </summary>
    public class UNPXParam : ObservableObject
    {
        string valueStr = "";
        /// <summary>
        /// Multiplier from the raw value to the displayed value. It is 1 for plain integers, bit
        /// fields and ABS_FLOAT, scale_value / 2^(k+Q) for the IQ types and scale_value / 2^k for
        /// PU_FLOAT.
        /// </summary>
        double valueK = 1;
        COTextBase.COTextBase textBase;
        COTextBase.COTextsEnum groupsEnum;
        /// <summary>
        /// The stored 32-bit pattern. Unsigned 32-bit and float types reinterpret these bits rather
        /// than converting them.
        /// </summary>
        int rawValue;
        /// <summary>
        /// Language used for enum texts, names and group names. It is replaced by the constructor
        /// argument or by UpdateTexts.
        /// </summary>
        COTextBase.TextType prefferedTextType = CultureInfo.CurrentCulture.ThreeLetterISOLanguageName == "rus" ? COTextBase.TextType.RUS : COTextBase.TextType.ENG;

        public ushort Index { get; }
        public ushort SubIndex { get; }
        public string FullText { get; }
        public string EngText { get; }
        public string ShortText { get; }
        public ushort GroupNum { get; }
        public short Format { get; }
        public short ScaleFormat { get; }
        public double RawScaleValue { get; }
        public string Units { get; }
        public ushort TextID { get; }
        public string Error { get; set; } = "";
        public ushort Checked { get; }
        public FormatSpec FormatSpec { get; }
        /// <summary>
        /// Only a different value triggers UpdateTexts, so assigning null to a param that has no
        /// text base does nothing.
        /// </summary>
        public COTextBase.COTextBase TextBase
        {
            get
            {
                return textBase;
            }
            set
            {
                if (value != textBase)
                {
                    textBase = value;
                    UpdateTexts();
                }
            }
        }
        public COTextBase.COTextsEnum GroupsEnum
        {
            get
            {
                return groupsEnum;
            }
            set
            {
                if (value != groupsEnum)
                {
                    groupsEnum = value;
                    NotifyPropertyChanged("GroupName");
                }
            }
        }
        /// <summary>
        /// Display value and units joined by a space and trimmed. "12.5" with units "A" gives "12.5
        /// A"; with empty units it gives "12.5".
        /// </summary>
        public string InfoValue
        {
            get
            {
                return (valueStr + " " + Units).Trim();
            }
        }
        /// <summary>
        /// The setter rebuilds valueStr from the new raw value according to FormatSpec and raises
        /// the three properties that depend on it.
        /// </summary>
        public int RawValue
        {
            get
            {
                return rawValue;
            }
            set
            {
                rawValue = value;
                if (FormatSpec.ValueType == ValueType.BIT_FIELD)
                {
                    // Largest value the field's bits can hold. BitsCount 3 gives 7, so a value of
                    // 9 is stored as 7.
                    int maxValue = (1 << FormatSpec.BitsCount) - 1;
                    if (rawValue > maxValue)
                    {
                        rawValue = maxValue;
                    }
                    if (FormatSpec.BitsRepresentation == BitsRepresentation.ENUM)
                    {
                        // Without a text base, an enum field falls back to showing its number.
                        if (TextBase != null)
                        {
                            valueStr = TextBase.GetEnumTextByValue(TextID, rawValue, prefferedTextType);
                        }
                        else
                        {
                            valueStr = rawValue.ToString();
                        }
                    }
                    else if (FormatSpec.BitsRepresentation == BitsRepresentation.BINARY)
                    {
                        // Passes the low 16 bits of the value and the field width to
                        // Converter.UInt16ToBin.
                        valueStr = Converter.UInt16ToBin((ushort)rawValue, FormatSpec.BitsCount);
                    }
                    else if (FormatSpec.BitsRepresentation == BitsRepresentation.DECIMAL)
                    {
                        valueStr = rawValue.ToString();
                    }
                    else if (FormatSpec.BitsRepresentation == BitsRepresentation.HEX)
                    {
                        // Hex digits needed for the field width, rounded up. BitsCount 5 gives 4 /
                        // 4 + 1 = 2, so 26 shows as "1Ah"; BitsCount 4 gives 1 digit.
                        int len = (FormatSpec.BitsCount - 1) / 4 + 1;
                        // The doubled braces leave a literal format item, so the inner call builds
                        // a format string such as "{0:X2}h".
                        valueStr = String.Format(String.Format("{{0:X{0}}}h", len), rawValue);
                    }
                    else
                    {
                        valueStr = rawValue.ToString();
                    }
                }
                else
                {
                    // Any ValueType not listed below leaves dbV at 0 and shows zero.
                    double dbV = 0;
                    switch (FormatSpec.ValueType)
                    {
                        case ValueType.UINT8:
                            // Uses the low 16 bits as unsigned, the same as UINT16.
                            dbV = (ushort)rawValue * valueK;
                            break;
                        case ValueType.INT8:
                            // Uses the low 16 bits, sign-extended, so a raw value of 0xFFFF
                            // becomes -1.
                            dbV = (short)rawValue * valueK;
                            break;
                        case ValueType.UINT16:
                        case ValueType.IQ_U16:
                            dbV = (ushort)rawValue * valueK;
                            break;
                        case ValueType.INT16:
                        case ValueType.IQ_I16:
                            dbV = (short)rawValue * valueK;
                            break;
                        case ValueType.UINT32:
                        case ValueType.IQ_U32:
                            // The uint cast reinterprets a negative int, so -1 shows as 4294967295
                            // times valueK.
                            dbV = (uint)rawValue * valueK;
                            break;
                        case ValueType.INT32:
                        case ValueType.IQ_I32:
                            dbV = rawValue * valueK;
                            break;
                        case ValueType.ROOT:
                            dbV = (ushort)rawValue * valueK;
                            break;
                        case ValueType.ABS_FLOAT:
                        case ValueType.PU_FLOAT:
                            // The union reads the same 32 bits as a single-precision float, so the
                            // bits 0x3F800000 give 1.0.
                            FloatInt32Union conv = new FloatInt32Union();
                            conv.int32 = rawValue;
                            dbV = conv.real * valueK;
                            break;
                    }
                    // Fixed-point output with FormatSpec.Precision digits, using
                    // Converter.nfiPointAsDecimalSeparator as the number format. With Precision 2,
                    // a dbV of 3.14159 gives "3.14".
                    valueStr = String.Format(Converter.nfiPointAsDecimalSeparator, String.Format("{{0:F{0}}}", FormatSpec.Precision), dbV);
                }
                NotifyPropertyChanged("RawValue");
                NotifyPropertyChanged("InfoValue");
                NotifyPropertyChanged("Value");
            }
        }
        public string Address
        {
            get
            {
                // Index as four hex digits and SubIndex as two, so 0x2534 sub 1 shows as
                // "2534.01".
                return String.Format("{0:X4}.{1:X2}", Index, SubIndex);
            }
        }
        public string Name
        {
            get
            {
                // With Russian preferred the order is FullText, then EngText, then ShortText;
                // otherwise EngText comes first. If all three are empty the name is "Unknown
                // name".
                if (prefferedTextType == COTextBase.TextType.RUS)
                {
                    if (!String.IsNullOrEmpty(FullText))
                    {
                        return FullText;
                    }
                    if (!String.IsNullOrEmpty(EngText))
                    {
                        return EngText;
                    }
                    if (String.IsNullOrEmpty(ShortText))
                    {
                        return "Unknown name";
                    }
                    return ShortText;
                }
                else
                {
                    if (!String.IsNullOrEmpty(EngText))
                    {
                        return EngText;
                    }
                    if (!String.IsNullOrEmpty(FullText))
                    {
                        return FullText;
                    }
                    if (String.IsNullOrEmpty(ShortText))
                    {
                        return "Unknown name";
                    }
                    return ShortText;
                }
            }
        }
        public string GroupName
        {
            get
            {
                // Without a groups enum, the group number is shown as a decimal number.
                if (GroupsEnum != null)
                {
                    return GroupsEnum[GroupNum].ToString(prefferedTextType);
                }
                return GroupNum.ToString();
            }
        }
        public string Value
        {
            get
            {
                return valueStr;
            }
            // Read-only params ignore writes. Each representation tries its own input format first
            // and then the others; success goes through the RawValue setter, which clamps and
            // raises notifications, and returns. When nothing parses, the Value notification at
            // the end makes bound controls read valueStr again, which still holds the old text.
            set
            {
                if (FormatSpec.AccessType != AccessType.READ_ONLY)
                {
                    if (FormatSpec.ValueType == ValueType.BIT_FIELD)
                    {
                        if (FormatSpec.BitsRepresentation == BitsRepresentation.ENUM)
                        {
                            int ival;
                            // A number typed directly is taken as the raw enum index.
                            if (Int32.TryParse(value, out ival))
                            {
                                RawValue = ival;
                                return;
                            }
                            if (TextBase != null)
                            {
                                COText txt = TextBase.GetTextByID(TextID);
                                if (txt != null)
                                {
                                    COTextsEnum textsEnum = TextBase.GetEnumByID(txt.EnumID);
                                    if (textsEnum != null)
                                    {
                                        // The position of the text in the enum is used as the raw
                                        // value. The input is compared case-insensitively with all
                                        // four text variants, and the first match wins.
                                        for (int i = 0; i < textsEnum.Texts.Count; i++)
                                        {
                                            COEnumText et = textsEnum.Texts[i];
                                            if (value.Equals(et.LongRus, StringComparison.CurrentCultureIgnoreCase) || value.Equals(et.LongEng, StringComparison.CurrentCultureIgnoreCase) ||
                                                value.Equals(et.ShortRus, StringComparison.CurrentCultureIgnoreCase) || value.Equals(et.ShortEng, StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                RawValue = i;
                                                return;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (FormatSpec.BitsRepresentation == BitsRepresentation.BINARY)
                        {
                            ulong uval;
                            // Binary is tried before decimal and hex, so "10" stores 2 here but 10
                            // in a DECIMAL field. The cast to int keeps the low 32 bits, and the
                            // RawValue setter then clamps to the field width.
                            if (Converter.TryBinToUInt64(value, out uval))
                            {
                                RawValue = (int)uval;
                                return;
                            }
                            else
                            {
                                int ival;
                                if (Int32.TryParse(value, out ival))
                                {
                                    RawValue = ival;
                                    return;
                                }
                                else if (Converter.TryHexToUInt64(value, out uval))
                                {
                                    RawValue = (int)uval;
                                    return;
                                }
                            }
                        }
                        else if (FormatSpec.BitsRepresentation == BitsRepresentation.DECIMAL)
                        {
                            int ival;
                            if (Int32.TryParse(value, out ival))
                            {
                                RawValue = ival;
                                return;
                            }
                            else
                            {
                                ulong uval;
                                if (Converter.TryBinToUInt64(value, out uval))
                                {
                                    RawValue = (int)uval;
                                    return;
                                }
                                else if (Converter.TryHexToUInt64(value, out uval))
                                {
                                    RawValue = (int)uval;
                                    return;
                                }
                            }
                        }
                        else if (FormatSpec.BitsRepresentation == BitsRepresentation.HEX)
                        {
                            ulong uval;
                            if (Converter.TryHexToUInt64(value, out uval))
                            {
                                RawValue = (int)uval;
                                return;
                            }
                            else
                            {
                                int ival;
                                if (Int32.TryParse(value, out ival))
                                {
                                    RawValue = ival;
                                    return;
                                }
                                else if (Converter.TryBinToUInt64(value, out uval))
                                {
                                    RawValue = (int)uval;
                                    return;
                                }
                            }
                        }
                    }
                    else if ((FormatSpec.ValueType == ValueType.ABS_FLOAT) || (FormatSpec.ValueType == ValueType.PU_FLOAT))
                    {
                        double dval;
                        // The parsed value is divided by valueK to get raw units and stored as
                        // float bits. For PU_FLOAT with scale_value 100 and k 0, valueK is 100, so
                        // typing 50 stores the float 0.5.
                        if (Converter.TryStringToDouble(value, out dval))
                        {
                            FloatInt32Union convrt = new FloatInt32Union();
                            convrt.int32 = 0;
                            convrt.real = (float)(dval / valueK);
                            RawValue = convrt.int32;
                            return;
                        }
                    }
                    else
                    {
                        double dval;
                        if (Converter.TryStringToDouble(value, out dval))
                        {
                            // Convert rounds halves to even, so with a scale of 1 "2.5" stores 2
                            // and "3.5" stores 4. An unsigned 32-bit value above Int32.MaxValue
                            // keeps its bit pattern.
                            RawValue = (FormatSpec.ValueType == ValueType.UINT32 || FormatSpec.ValueType == ValueType.IQ_U32) ? (int)Convert.ToInt64(dval / valueK) : Convert.ToInt32(dval / valueK);
                            return;
                        }
                    }
                }
                NotifyPropertyChanged("Value");
            }
        }
        public IEnumerable<string> EnumValues
        {
            get
            {
                // The list index lines up with the raw value that the Value setter assigns for a
                // matching text.
                if (FormatSpec.ValueType == ValueType.BIT_FIELD && FormatSpec.BitsRepresentation == BitsRepresentation.ENUM)
                {
                    if (TextBase != null)
                    {
                        COTextBase.COText txt = TextBase.GetTextByID(TextID);
                        if (txt != null)
                        {
                            COTextBase.COTextsEnum textsEnum = TextBase.GetEnumByID(txt.EnumID);
                            // When a usable enum exists, its texts are listed in order in the
                            // preferred language.
                            if (textsEnum != null && textsEnum.IsValid)
                            {
                                return new List<string>(from enumText in textsEnum.Texts
                                                        select enumText.ToString(prefferedTextType));
                            }
                        }
                    }
                    // Otherwise every value the field can hold is listed as a decimal string;
                    // BitsCount 2 gives "0" to "3". Types other than enum bit fields get null.
                    List<string> ret = new List<string>(1 << FormatSpec.BitsCount);
                    for (int i = 0; i < (1 << FormatSpec.BitsCount); i++)
                    {
                        ret.Add(i.ToString());
                    }
                    return ret;
                }
                return null;
            }
        }
        public bool IsReadOnly
        {
            get
            {
                return FormatSpec.AccessType == AccessType.READ_ONLY;
            }
        }

        public bool IsValid { get; }

        public void UpdateTexts(COTextBase.TextType? prefferedTextType = null)
        {
            if (prefferedTextType.HasValue)
            {
                this.prefferedTextType = prefferedTextType.Value;
            }
            // Reassigning the same raw value reruns the RawValue setter, so the display string is
            // rebuilt in the new language or with the new text base.
            RawValue = rawValue;
            NotifyPropertyChanged("Name");
            NotifyPropertyChanged("GroupName");
            NotifyPropertyChanged("EnumValues");
        }

        /// <summary>
        /// Attributes are parsed in a fixed order. A missing or malformed attribute throws, which
        /// the catch turns into Error with IsValid false. The integer attributes use the current
        /// culture, while scale_value uses the invariant culture.
        /// </summary>
        public UNPXParam(XElement xmlNode, COTextBase.COTextBase txtBase = null, COTextBase.TextType? prefferedTextType = null)
        {
            try
            {
                if (prefferedTextType.HasValue)
                {
                    this.prefferedTextType = prefferedTextType.Value;
                }
                Index = UInt16.Parse(XML.GetAttributeValue(xmlNode, "co_index"));
                SubIndex = UInt16.Parse(XML.GetAttributeValue(xmlNode, "co_subindex"));
                FullText = XML.GetAttributeValue(xmlNode, "FullText");
                EngText = XML.GetAttributeValue(xmlNode, "EngText", "");
                ShortText = XML.GetAttributeValue(xmlNode, "ShortText");
                GroupNum = UInt16.Parse(XML.GetAttributeValue(xmlNode, "group_num"));
                Format = Int16.Parse(XML.GetAttributeValue(xmlNode, "format"));
                ScaleFormat = Int16.Parse(XML.GetAttributeValue(xmlNode, "scale_format"));
                RawScaleValue = Double.Parse(XML.GetAttributeValue(xmlNode, "scale_value"), NumberStyles.Float, CultureInfo.InvariantCulture);
                Units = XML.GetAttributeValue(xmlNode, "tdim");
                TextID = UInt16.Parse(XML.GetAttributeValue(xmlNode, "text_num"));
                Checked = UInt16.Parse(XML.GetAttributeValue(xmlNode, "checked"));
                //1:
                //RUS: Разобрать формат данных
                FormatSpec _formatSpec = new FormatSpec()
                {
                    Qvalue = 0,
                    Precision = 0,
                    BitsOffset = 0,
                    BitsCount = 0,
                    BitsRepresentation = BitsRepresentation.DECIMAL
                };
                // Format bits 15:14 give the access type. Bit 13 separates integer types (0) from
                // bit fields and floats (1), and bit 12 picks the second choice within each. The
                // mask keeps sign extension of the short from leaking into the result.
                _formatSpec.AccessType = (AccessType)((Format >> 14) & 0x03);
                if (((Format >> 13) & 0x01) == 0)
                {
                    if (((Format >> 12) & 0x01) == 0)
                    {
                        // A read-only plain integer with bit 11 clear is a ROOT value; otherwise
                        // bits 10:8 give the ValueType value directly, and only 0 to 5 are
                        // accepted.
                        if ((_formatSpec.AccessType == AccessType.READ_ONLY) && ((Format >> 11) & 0x01) == 0)
                        {
                            _formatSpec.ValueType = ValueType.ROOT;
                        }
                        else
                        {
                            short vts = (short)((Format >> 8) & 0x07);
                            if (vts > 5)
                            {
                                throw new Exception("Invalid format of integer number. Unknown bits 10:8: " + Converter.Int16ToBin(vts, 3) + ".");
                            }
                            _formatSpec.ValueType = (ValueType)vts;
                        }
                        valueK = 1;
                    }
                    else
                    {
                        switch ((Format >> 10) & 0x03)
                        {
                            case 0:
                                _formatSpec.ValueType = ValueType.IQ_I16;
                                break;
                            case 1:
                                _formatSpec.ValueType = ValueType.IQ_I32;
                                break;
                            case 2:
                                _formatSpec.ValueType = ValueType.IQ_U16;
                                break;
                            case 3:
                                _formatSpec.ValueType = ValueType.IQ_U32;
                                break;
                        }
                        // Bits 4:0 of Format give Q. ScaleFormat bits 6:5 give the precision and
                        // bits 4:0 give k. For example, ScaleFormat 0x45 gives precision 2 and k
                        // 5; with Q 10 and scale_value 1, valueK is 1 / 2^15, so a raw 16384 shows
                        // as "0.50".
                        _formatSpec.Qvalue = (ushort)(Format & 0x1F);
                        _formatSpec.Precision = (ushort)((ScaleFormat >> 5) & 0x03);
                        ushort k = (ushort)(ScaleFormat & 0x1F);
                        valueK = RawScaleValue / Math.Pow(2, k + _formatSpec.Qvalue);
                    }
                }
                else
                {
                    if (((Format >> 12) & 0x01) == 0)
                    {
                        _formatSpec.ValueType = ValueType.BIT_FIELD;
                        // Bits 11:8 give the representation, and only 0 to 3 are accepted. Bits
                        // 3:0 give the offset and bits 7:4 the width, so Format 0x2135 has
                        // representation 1, offset 5 and width 3.
                        short brs = (short)((Format >> 8) & 0x0F);
                        if (brs > 3)
                        {
                            throw new Exception("Invalid bit field format. Unknown bits 11:8: " + Converter.Int16ToBin(brs, 4) + ".");
                        }
                        _formatSpec.BitsRepresentation = (BitsRepresentation)brs;
                        _formatSpec.BitsOffset = (ushort)(Format & 0x0F);
                        _formatSpec.BitsCount = (ushort)((Format >> 4) & 0x0F);
                        valueK = 1;
                    }
                    else
                    {
                        if (((Format >> 11) & 0x01) == 0)
                        {
                            _formatSpec.ValueType = ValueType.ABS_FLOAT;
                            // ABS_FLOAT takes its precision from Format bits 10:9 and is not
                            // scaled.
                            _formatSpec.Precision = (ushort)((Format >> 9) & 0x03);
                            valueK = 1;
                        }
                        else
                        {
                            _formatSpec.ValueType = ValueType.PU_FLOAT;
                            _formatSpec.Precision = (ushort)((ScaleFormat >> 5) & 0x03);
                            ushort k = (ushort)(ScaleFormat & 0x1F);
                            valueK = RawScaleValue / Math.Pow(2, k);
                        }
                    }
                }
                // FormatSpec must be set before TextBase and RawValue below, because both end up
                // in the RawValue setter, which branches on it. When txtBase is not null, the
                // TextBase assignment renders raw value 0 first, and the next assignment replaces
                // it.
                FormatSpec = _formatSpec;

                //2:
                //RUS: Задать описание значений
                TextBase = txtBase;
                //3:
                //RUS: Задать значение
                RawValue = Int32.Parse(XML.GetAttributeValue(xmlNode, "value"));
                // valueStr is then replaced by the text stored in the file, with the units
                // stripped off.
                string info_val = XML.GetAttributeValue(xmlNode, "info_value");
                if (!String.IsNullOrEmpty(Units))
                {
                    // If the units occur after the start, the text up to the character before them
                    // is kept, so "12.50 A" with units "A" gives "12.50". Otherwise everything
                    // from the last space is cut off, or the whole text is kept if there is no
                    // space.
                    int i = info_val.LastIndexOf(Units);
                    if (i > 0)
                    {
                        valueStr = info_val.Remove(i - 1);
                    }
                    else
                    {
                        i = info_val.LastIndexOf(' ');
                        if (i >= 0)
                        {
                            valueStr = info_val.Remove(i);
                        }
                        else
                        {
                            valueStr = info_val;
                        }
                    }
                }
                else
                {
                    valueStr = info_val;
                }
                IsValid = true;
            }
            catch (Exception ex)
            {
                // A param that fails here stays in the document's list, and its Save refuses to
                // write it.
                Error = ex.Message;
                IsValid = false;
            }
        }

        /// <summary>
        /// Writes the same attributes the constructor reads, plus abs_index. info_value comes from
        /// InfoValue, so the unit stripping in the constructor recovers the display value on
        /// reload.
        /// </summary>
        public bool Save(XElement xmlNode, int absIndex = 0)
        {
            if (!IsValid)
            {
                Error = String.Format("Parameter #{0} not valid", absIndex);
                return false;
            }
            try
            {
                xmlNode.SetAttributeValue("abs_index", absIndex);
                xmlNode.SetAttributeValue("co_index", Index);
                xmlNode.SetAttributeValue("co_subindex", SubIndex);
                xmlNode.SetAttributeValue("text_num", TextID);
                xmlNode.SetAttributeValue("format", Format);
                xmlNode.SetAttributeValue("group_num", GroupNum);
                // SetAttributeValue formats the double with XmlConvert, which the
                // invariant-culture parse in the constructor reads back.
                xmlNode.SetAttributeValue("scale_value", RawScaleValue);
                xmlNode.SetAttributeValue("scale_format", ScaleFormat);
                xmlNode.SetAttributeValue("tdim", Units);
                xmlNode.SetAttributeValue("FullText", FullText);
                xmlNode.SetAttributeValue("ShortText", ShortText);
                xmlNode.SetAttributeValue("EngText", EngText);
                xmlNode.SetAttributeValue("value", RawValue);
                xmlNode.SetAttributeValue("info_value", InfoValue);
                xmlNode.SetAttributeValue("checked", Checked);
                Error = "";
                return true;
            }
            catch (Exception ex)
            {
                Error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// All three fields overlay the same four bytes, so writing int32 and reading real
        /// reinterprets the bits with no numeric conversion.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        private struct FloatInt32Union
        {
            [FieldOffset(0)]
            public UInt32 uint32;
            [FieldOffset(0)]
            public Int32 int32;
            [FieldOffset(0)]
            public Single real;
        }
    }

    public class CellEditingTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Read-only params get the read-only editor, enum bit fields get the enum editor and all
        /// others get the numeric editor. FindResource throws if a key is not found in the
        /// element's resources. Items that are not UNPXParam, or a container that is not a
        /// FrameworkElement, get null.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            if (element != null && item != null && item is UNPXParam)
            {
                UNPXParam unpxParam = item as UNPXParam;
                if (unpxParam.FormatSpec.AccessType == AccessType.READ_ONLY)
                {
                    return element.FindResource("ReadonlyCellEditingTemplate") as DataTemplate;
                }
                else
                {
                    if (unpxParam.FormatSpec.ValueType == ValueType.BIT_FIELD &&
                        unpxParam.FormatSpec.BitsRepresentation == BitsRepresentation.ENUM)
                    {
                        return element.FindResource("EnumCellEditingTemplate") as DataTemplate;
                    }
                    else
                    {
                        return element.FindResource("NumericCellEditingTemplate") as DataTemplate;
                    }
                }
            }
            else
            {
                return null;
            }
        }
    }
}
