/*
 * Builds the test inputs: a fresh temp folder that also resets the static text base cache and
 * folder, a .unpx of parameter lines written in windows-1251, and a UTF-8 text base named after
 * the vendor token. ProgressLog keeps every reported progress value in order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UNPXeditor.Tests {
	// Writes the small .unpx files and text bases the tests open.
	static class Files {
		/// <summary>
		/// This is the value of 2600.01, and the default text base file name,
		/// coTextBase_00001A2B.xml, is built from it.
		/// </summary>
		public const int VendorToken = 0x1A2B;
		/// <summary>
		/// It writes the .unpx and also reads saved files back as text.
		/// </summary>
		public static readonly Encoding Cp1251 = Encoding.GetEncoding(1251);

		public static string NewFolder() {
			string folder = Path.Combine(Path.GetTempPath(), "unpx-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			// Clearing ListOfBases drops bases cached by earlier tests, and DefaultFolder makes
			// GetBase look in the new folder.
			COTextBase.COTextBase.ListOfBases = null;
			COTextBase.COTextBase.DefaultFolder = folder;
			return folder;
		}

		/// <summary>
		/// Every attribute is written, even when empty; scale is a string, so a fractional value
		/// such as 12.5 can be passed.
		/// </summary>
		public static string Param(int index, int format, int value, string fullText = "", string engText = "", int textNum = 0, int group = 0, int scaleFormat = 0, string units = "", string scale = "100") {
			return $"<param abs_index=\"0\" co_index=\"{index}\" co_subindex=\"1\" text_num=\"{textNum}\" format=\"{format}\" group_num=\"{group}\" scale_value=\"{scale}\" scale_format=\"{scaleFormat}\" tdim=\"{units}\" FullText=\"{fullText}\" ShortText=\"\" EngText=\"{engText}\" value=\"{value}\" info_value=\"\" checked=\"0\"/>";
		}

		// 2534.01 names groups enum 7, 2600.01 holds the vendor token; then an enum bit field
		// (2 bits), an IQ15 value scaled by 100, a 4-bit binary, a 10-bit hex, an absolute float
		// 1.5 and a read-only value.
		public static string Unpx(string folder, IEnumerable<string> extra = null) {
			// By the format bits, 0x2020, 0x2140 and 0x23A0 carry representation codes 0, 1 and 3
			// in bits 11:8, and 0x4200 sets bits 15:14 to 1, read-only, with type code 2 in bits
			// 10:8.
			List<string> lines = new List<string>() {
				Param(0x2534, 0x0200, 7, "Группы", "Groups"),
				Param(0x2600, 0x0400, VendorToken),
				Param(0x2000, 0x2020, 1, "Режим", "Mode", textNum: 10, group: 1),
				Param(0x2001, 0x1000 | 15, 16384, scaleFormat: 0x40, units: "%"),
				Param(0x2002, 0x2140, 5),
				Param(0x2003, 0x23A0, 511),
				Param(0x2004, 0x3200, BitConverter.ToInt32(BitConverter.GetBytes(1.5f), 0)),
				Param(0x2005, 0x4200, 3),
			};
			if ( extra != null )
				lines.AddRange(extra);
			string path = Path.Combine(folder, "drive.unpx");
			File.WriteAllText(path, "<?xml version=\"1.0\" encoding=\"windows-1251\"?><root>" + string.Join("", lines) + "</root>", Cp1251);
			return path;
		}

		public static string TextBase(string folder, string fileName = "coTextBase_00001A2B.xml") {
			string path = Path.Combine(folder, fileName);
			// text_par packs long Russian, long English, short Russian and short English,
			// separated by @; trailing fields may be left out.
			File.WriteAllText(path, "<root><params><param textid=\"10\" name=\"Режим\" ShortText=\"Реж\" EngText=\"Mode\" sets=\"3\"/></params>"
				+ "<enums><enum sets=\"3\"><text text_par=\"Стоп@Stop@Ст@St\"/><text text_par=\"Пуск@Run\"/></enum>"
				+ "<enum sets=\"7\"><text text_par=\"Общие@Common\"/><text text_par=\"Двигатель@Motor\"/></enum></enums></root>", Encoding.UTF8);
			return path;
		}
	}

	class ProgressLog : IProgress<int> {
		public List<int> Reports = new List<int>();
		public void Report(int value) { Reports.Add(value); }
	}
}
