/*
 * Checks the rules beneath the document: how Converter reads decimal, binary and hex with either
 * decimal mark, how enum and parameter texts fall back between languages and lengths and pack
 * back, and how GetBase names, finds and caches text base files.
 */
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml.Linq;
using Lib;
using COTextBase;
using Xunit;

namespace UNPXeditor.Tests {
	public class RuleTests {
		/// <summary>
		/// Decimal is tried first, so 101 stays one hundred and one; b or 0b marks binary, h marks
		/// hex, and ff, which is neither decimal nor binary, is read as hex.
		/// </summary>
		[Theory]
		[InlineData("101", 101)]
		[InlineData("1e5", 100000)]
		[InlineData("1b", 1)]
		[InlineData("0b101", 5)]
		[InlineData("1Fh", 31)]
		[InlineData("ff", 255)]
		public void ConverterTriesDecimalThenBinaryThenHex(string text, double expected) {
			double result;
			Assert.True(Converter.TryStringToDouble(text, out result));
			Assert.Equal(expected, result);
		}

		/// <summary>
		/// Under either culture, comma and point each serve as the decimal mark, so neither one is
		/// treated as a thousands separator.
		/// </summary>
		[Theory]
		[InlineData("en-US", "1,5")]
		[InlineData("de-DE", "1.5")]
		public void ConverterTakesEitherMarkAsDecimalNotAsGroup(string culture, string text) {
			CultureInfo current = Thread.CurrentThread.CurrentCulture;
			try {
				Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
				double result;
				Assert.True(Converter.TryStringToDouble(text, out result));
				Assert.Equal(1.5, result);
			} finally {
				Thread.CurrentThread.CurrentCulture = current;
			}
		}

		[Fact]
		public void ConverterRejectsWhatNoFormReads() {
			double result;
			ulong bits;
			Assert.False(Converter.TryStringToDouble("xyz", out result));
			// Null is rejected and not thrown on, and a failed binary parse sets the out value to
			// 0.
			Assert.False(Converter.TryStringToDouble(null, out result));
			Assert.False(Converter.TryBinToUInt64("12", out bits));
			Assert.Equal(0UL, bits);
		}

		[Fact]
		public void EnumTextFallsBackAndPackedParsesBack() {
			COEnumText text = new COEnumText(XElement.Parse("<text text_par=\"A@B\"/>"));
			// A missing short text falls back to the long one of its language; PACKED writes all
			// four fields, empties included, and parsing that form restores each field.
			Assert.Equal("B", text.ToString(TextType.SHORT_ENG));
			Assert.Equal("A", text.ToString(TextType.SHORT_RUS));
			Assert.Equal("A@B@@", text.ToString(TextType.PACKED));
			COEnumText back = new COEnumText(XElement.Parse("<text text_par=\"Ст@St@С@S\"/>"));
			COEnumText again = new COEnumText(new XElement("text", new XAttribute("text_par", back.ToString(TextType.PACKED))));
			Assert.Equal(new[] { "Ст", "St", "С", "S" }, new[] { again.LongRus, again.LongEng, again.ShortRus, again.ShortEng });
			Assert.False(new COEnumText(new XElement("text")).IsValid);
		}

		[Fact]
		public void TextFallsBackByLanguageAndNeedsItsAttributes() {
			COText text = new COText(XElement.Parse("<param textid=\"1\" name=\"Имя\" ShortText=\"N\" sets=\"0\"/>"));
			bool rus = COTextBase.COTextBase.PreferRusLangByDefault;
			try {
				// With no English text, LONG_ENG gives the Russian short text when Russian is not
				// preferred and the Russian name when it is; the static flag is restored for later
				// tests.
				COTextBase.COTextBase.PreferRusLangByDefault = false;
				Assert.Equal("N", text.ToString(TextType.LONG_ENG));
				COTextBase.COTextBase.PreferRusLangByDefault = true;
				Assert.Equal("Имя", text.ToString(TextType.LONG_ENG));
			} finally {
				COTextBase.COTextBase.PreferRusLangByDefault = rus;
			}
			// Without sets the text is invalid, yet its ID is still read.
			COText bad = new COText(XElement.Parse("<param textid=\"2\" name=\"x\" ShortText=\"x\"/>"));
			Assert.False(bad.IsValid);
			Assert.Equal(2, bad.ID);
		}

		[Fact]
		public void GetBaseNamesFilesByTokenAndCachesOnlyValidBases() {
			string folder = Files.NewFolder();
			// A missing base is not cached, so the same token loads the file once it exists; after
			// that, deleting the file still returns the cached instance.
			Assert.Null(COTextBase.COTextBase.GetBase(Files.VendorToken));
			string path = Files.TextBase(folder);
			COTextBase.COTextBase vendor = COTextBase.COTextBase.GetBase(Files.VendorToken);
			Assert.NotNull(vendor);
			Assert.Equal("Run", vendor.GetEnumTextByValue(10, 1, TextType.ENG));
			// Raw 5 is outside the two items, so the enum indexer returns the number itself.
			Assert.Equal("5", vendor.GetEnumTextByValue(10, 5, TextType.ENG));
			File.Delete(path);
			Assert.Same(vendor, COTextBase.COTextBase.GetBase(Files.VendorToken));

			// Token 0 maps to the plain name coTextBase.xml.
			Assert.Null(COTextBase.COTextBase.GetBase(0));
			Files.TextBase(folder, "coTextBase.xml");
			Assert.NotNull(COTextBase.COTextBase.GetBase(0));
		}
	}
}
