/*
 * Calls Weather and Web directly on sections cut from the saved 東京 page, checking how fields are
 * named, when headings are written, how the week is laid out, and how content is cut and tags
 * stripped. The static constructor sets up the EUC-JP decoding and the single Web instance that
 * all tests share.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using PrilaVan.Class;
using PrilaVan.Util;
using Xunit;

namespace PrilaVan.Tests {
	public class RuleTests {
		static readonly Web web;

		static RuleTests() {
			// EUC-JP is not available in .NET Core until the code pages provider is registered.
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
			web = new Web();
		}

		// The text between one marker pair of the stand-in page for 東京, as the program cuts it.
		static string Section(string marker) {
			byte[] page = File.ReadAllBytes(Path.Combine(ProgramRun.Root, "stubs", "weather", "13", "4410.html"));
			string html = Encoding.GetEncoding("EUC-JP").GetString(page);
			// A marker such as Today becomes the pair <!---Today---> and <!---/Today--->.
			return web.HtmlToText(web.GetContent(html, "<!---" + marker + "--->", "<!---/" + marker + "--->"));
		}

		[Fact]
		public void CreateDataNamesMinusAndUnknownFields() {
			var weather = new Weather();
			weather.CreateData(weather.Today, Section("Today"));
			Assert.Equal("12月13日(日)", weather.Today[1]);
			Assert.Equal("12 ど", weather.Today[5]);
			Assert.Equal("不明", weather.Today[7]);
			// Negative numbers become マイナス and missing values become 不明.
			Assert.Equal("マイナス1 ど", weather.Today[9]);
			Assert.Equal("マイナス3 ど", weather.Today[11]);
			Assert.Equal("不明", weather.Today[14]);
			Assert.Equal("20 パーセント", weather.Today[20]);
			Assert.Equal("北の風やや強く", weather.Today[22]);
			Assert.Equal("1メートル", weather.Today[24]);
		}

		[Fact]
		public void CreateDataWritesTheHeadingOnlyForTodayAndTomorrow() {
			var weather = new Weather();
			string text = Section("Tomorrow");
			weather.CreateData(weather.Tomorrow, text);
			Assert.Equal("明日の天気", weather.Tomorrow[0]);
			// The heading follows the target dictionary, not the text, and any other dictionary
			// keeps its own key 0.
			weather.CreateData(weather.Today, text);
			Assert.Equal("今日の天気", weather.Today[0]);
			var other = new Dictionary<int, string> { [0] = "見出し" };
			weather.CreateData(other, text);
			Assert.Equal("見出し", other[0]);
		}

		[Fact]
		public void CreateWeekStoresFiveItemsForEachOfSixDays() {
			var weather = new Weather();
			weather.CreateWeek(Section("週間の天気"));
			// 32 is the heading and range line plus 6 days of 5 items, so day d (0 to 5) is at
			// keys 2+5d to 6+5d, and the last day is at 27 to 31.
			Assert.Equal(32, weather.Week.Count);
			Assert.Equal("週間天気", weather.Week[0]);
			Assert.Equal("東京 12月15日から12月20日", weather.Week[1]);
			Assert.Equal(new[] { "12月15日(火)", "晴れ", "最高気温、11 ど", "最低気温、3 ど", "降水確率、0 パーセント" },
				new[] { weather.Week[2], weather.Week[3], weather.Week[4], weather.Week[5], weather.Week[6] });
			Assert.Equal(new[] { "12月16日(水)", "晴時々曇", "最高気温、12 ど", "最低気温、4 ど", "降水確率、10 パーセント" },
				new[] { weather.Week[7], weather.Week[8], weather.Week[9], weather.Week[10], weather.Week[11] });
			// A missing low gives a bare 不明 with no label.
			Assert.Equal(new[] { "12月20日(日)", "晴れ", "最高気温、14 ど", "不明", "降水確率、10 パーセント" },
				new[] { weather.Week[27], weather.Week[28], weather.Week[29], weather.Week[30], weather.Week[31] });
		}

		[Fact]
		public void GetContentKeepsTheStartLineAndLeavesOutTheEndLine() {
			string html = "a\n<p><!---X--->b</p>\nc\n<!---/X--->\nd\n";
			// The whole start line is kept, including the <p> before the marker, while the end
			// line is dropped; markers that are not found give an empty string.
			Assert.Equal("<p><!---X--->b</p>\nc\n", web.GetContent(html, "<!---X--->", "<!---/X--->"));
			Assert.Equal("", web.GetContent(html, "<!---Y--->", "<!---/Y--->"));
		}

		[Fact]
		public void HtmlToTextDropsTagsAndEndsEachSentenceWithANewline() {
			// Even a tag split across lines is removed, each 。 gets a newline, and the input's
			// last newline stays, which gives the final \n\n.
			Assert.Equal("晴れ。\n曇り。\n\n", web.HtmlToText("<p class=\"a\">晴れ。曇り。</p\n>\n"));
		}
	}
}
