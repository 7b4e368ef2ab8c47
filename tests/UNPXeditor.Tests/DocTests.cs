/*
 * Drives UNPXDoc end to end: each test makes a fresh temp folder through Files, writes a .unpx and
 * usually a text base, opens it and checks names, groups, formatted values, edits, language
 * switching and saving. OpenEnglish turns Russian off after opening, so English texts are expected
 * under any culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

// The text base folder and cache are static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UNPXeditor.Tests {
	public class DocTests {
		static UNPXParam At(UNPXDoc doc, int index) {
			return doc.Params.Single(p => p.Index == index);
		}

		static UNPXDoc OpenEnglish(string path) {
			UNPXDoc doc = UNPXDoc.CreateFromFile(path);
			doc.PreferRusLanguage = false;
			return doc;
		}

		[Fact]
		public void OpenShowsNamesGroupsAndValuesFromTheVendorTextBase() {
			string folder = Files.NewFolder();
			Files.TextBase(folder);
			ProgressLog progress = new ProgressLog();
			// A parameter that fails before its units are read is only itself invalid.
			UNPXDoc doc = UNPXDoc.CreateFromFile(Files.Unpx(folder, new[] { "<param co_index=\"1\" co_subindex=\"1\"/>" }), progress);
			doc.PreferRusLanguage = false;

			Assert.True(doc.IsValid, doc.Error);
			Assert.Equal("", doc.Warning);
			Assert.Equal(100, progress.Reports.Last());
			// Textid 10 links Mode to enum 3, whose raw 1 is the second item, Run; group 1 picks
			// Motor from enum 7, the enum that 2534.01 names.
			UNPXParam mode = At(doc, 0x2000);
			Assert.Equal("2000.01", mode.Address);
			Assert.Equal("Mode", mode.Name);
			Assert.Equal("Motor", mode.GroupName);
			Assert.Equal("Run", mode.Value);
			Assert.Equal(new[] { "Stop", "Run" }, mode.EnumValues);
			// 16384 in IQ15 is 16384 / 32768 = 0.5; times scale 100 that gives 50.00, followed by
			// the units.
			Assert.Equal("50.00 %", At(doc, 0x2001).InfoValue);
			// Raw 5 in a 4-bit binary field shows as 0101, and 511 in a 10-bit hex field shows as
			// 1FFh, three digits with an h suffix.
			Assert.Equal("0101", At(doc, 0x2002).Value);
			Assert.Equal("1FFh", At(doc, 0x2003).Value);
			Assert.Equal("1.5", At(doc, 0x2004).Value);
			Assert.False(At(doc, 1).IsValid);
		}

		[Fact]
		public void OpenWithoutTextBaseWarnsAndWithoutRootFails() {
			string folder = Files.NewFolder();
			UNPXDoc doc = OpenEnglish(Files.Unpx(folder));
			Assert.True(doc.IsValid);
			// With no base the warning names the expected file, the token 1A2B padded to eight hex
			// digits; the enum then shows plain numbers, and its 2-bit field lists all four raw
			// values.
			Assert.Contains("coTextBase_00001A2B.xml", doc.Warning);
			Assert.Equal("1", At(doc, 0x2000).Value);
			Assert.Equal(new[] { "0", "1", "2", "3" }, At(doc, 0x2000).EnumValues);

			string broken = Path.Combine(folder, "broken.unpx");
			// A file whose root element is not root is invalid with a message, and Save then
			// returns false and writes no file.
			File.WriteAllText(broken, "<params/>");
			UNPXDoc bad = UNPXDoc.CreateFromFile(broken);
			Assert.False(bad.IsValid);
			Assert.NotEqual("", bad.Error);
			Assert.False(bad.Save(Path.Combine(folder, "out.unpx")));
			Assert.False(File.Exists(Path.Combine(folder, "out.unpx")));
		}

		[Fact]
		public void EditingParsesEachFormatAndKeepsReadOnlyAndBadInput() {
			string folder = Files.NewFolder();
			Files.TextBase(folder);
			UNPXDoc doc = OpenEnglish(Files.Unpx(folder));
			UNPXParam mode = At(doc, 0x2000), iq = At(doc, 0x2001), bin = At(doc, 0x2002), hex = At(doc, 0x2003), flt = At(doc, 0x2004), ro = At(doc, 0x2005);

			// Enum input matches item text in either language whatever its case, so lowercase
			// Russian "stop" gives raw 0; a number selects by raw value, and unknown text keeps
			// the old value.
			mode.Value = "стоп";
			Assert.Equal(0, mode.RawValue);
			Assert.Equal("Stop", mode.Value);
			mode.Value = "1";
			Assert.Equal("Run", mode.Value);
			mode.Value = "no such item";
			Assert.Equal(1, mode.RawValue);

			// Binary input is padded to the field width; 11111 is 31, more than 4 bits hold, and
			// ends as 15.
			bin.Value = "11";
			Assert.Equal("0011", bin.Value);
			bin.Value = "11111";
			Assert.Equal(15, bin.RawValue);
			hex.Value = "2A";
			Assert.Equal("02Ah", hex.Value);
			// 25 divided by scale 100 is 0.25, and 0.25 × 32768 = 8192; text that no form parses
			// leaves the raw value unchanged.
			iq.Value = "25";
			Assert.Equal(8192, iq.RawValue);
			Assert.Equal("25.00 %", iq.InfoValue);
			iq.Value = "xyz";
			Assert.Equal(8192, iq.RawValue);
			flt.Value = "2.5";
			Assert.Equal(BitConverter.ToInt32(BitConverter.GetBytes(2.5f), 0), flt.RawValue);
			Assert.Equal("2.5", flt.Value);

			// A read-only parameter keeps raw 3 but still raises a single Value notification for
			// the refused edit.
			List<string> changed = new List<string>();
			ro.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
			ro.Value = "9";
			Assert.Equal(3, ro.RawValue);
			Assert.Equal(new[] { "Value" }, changed);
		}

		[Fact]
		public void SwitchingToRussianRenamesAndNotifies() {
			string folder = Files.NewFolder();
			Files.TextBase(folder);
			UNPXDoc doc = OpenEnglish(Files.Unpx(folder));
			UNPXParam mode = At(doc, 0x2000);
			List<string> changed = new List<string>();
			mode.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

			doc.PreferRusLanguage = true;

			Assert.Equal("Режим", mode.Name);
			Assert.Equal("Двигатель", mode.GroupName);
			Assert.Equal("Пуск", mode.Value);
			Assert.Contains("Name", changed);
		}

		[Fact]
		public void RussianCultureTurnsEnglishWhenUnitsAreEnglishWords() {
			string folder = Files.NewFolder();
			Files.TextBase(folder);
			// Units that are English words make a Russian culture still choose English; the second
			// file has none, so Russian stays.
			string path = Files.Unpx(folder, new[] { "root", "enumeration", "binary" }.Select((u, i) => Files.Param(0x3000 + i, 0x0200, 0, units: u)));
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			try {
				Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
				Assert.False(UNPXDoc.CreateFromFile(path).PreferRusLanguage);
				// In Q15, 16384 is 0.5, and 0.5 × scale 12.5 = 6.25, although ru-RU writes a comma
				// as its decimal mark.
				UNPXDoc doc = UNPXDoc.CreateFromFile(Files.Unpx(folder, new[] { Files.Param(0x3100, 0x1000 | 15, 16384, scaleFormat: 0x40, scale: "12.5") }));
				Assert.True(doc.PreferRusLanguage);
				// A fractional scale is read as Save writes it, with a point.
				Assert.Equal("6.25", At(doc, 0x3100).Value);
			} finally {
				Thread.CurrentThread.CurrentCulture = culture;
			}
		}

		[Fact]
		public void SavedValuesAndCyrillicTextsComeBack() {
			string folder = Files.NewFolder();
			Files.TextBase(folder);
			string path = Files.Unpx(folder);
			UNPXDoc doc = OpenEnglish(path);
			At(doc, 0x2000).Value = "Stop";
			At(doc, 0x2001).Value = "25";
			Assert.True(doc.Save(path), doc.Error);

			string text = Files.Cp1251.GetString(File.ReadAllBytes(path));
			Assert.Contains("encoding=\"windows-1251\"", text);
			Assert.Contains("Режим", text);

			// Reopening and saving to a new path is a second round trip; enum, name, scaled value
			// and vendor token must all survive it.
			UNPXDoc again = OpenEnglish(path);
			string newPath = Path.Combine(folder, "copy.unpx");
			Assert.True(again.Save(newPath), again.Error);
			UNPXDoc copy = OpenEnglish(newPath);
			copy.PreferRusLanguage = true;
			Assert.Equal("Стоп", At(copy, 0x2000).Value);
			Assert.Equal("Режим", At(copy, 0x2000).Name);
			Assert.Equal("25.00 %", At(copy, 0x2001).InfoValue);
			Assert.Equal(Files.VendorToken, At(copy, 0x2600).RawValue);
		}
	}
}
