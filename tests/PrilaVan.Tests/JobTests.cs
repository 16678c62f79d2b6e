/*
 * Runs the built program end to end through ProgramRun, checking what it prints after each key. It
 * covers choosing a town by argument or by 177.ini, what it asks the local site for, the messages
 * it gives before ending with an error, and how the arrow keys, other keys, Esc and q act.
 */
using System.IO;
using Xunit;
using static PrilaVan.Tests.ProgramRun;

namespace PrilaVan.Tests {
	public class JobTests {
		const string Loaded = "東京、のお天気情報を読み込みました。";

		/// <summary>
		/// Takes the two lines printed on start, the load message and today's heading, and leaves
		/// the program on item 0.
		/// </summary>
		static ProgramRun StartTokyo() {
			var run = new ProgramRun("東京");
			Assert.Equal(Loaded, run.Next());
			Assert.Equal("今日の天気", run.Next());
			return run;
		}

		// Each message waits for Enter before the next step, then the program ends with -1.
		static void AssertToldAndEnds(ProgramRun run, string message) {
			Assert.Equal(message, run.Next());
			// After the message the program still waits; Enter prints the end line and a second
			// Enter ends it, and an exit of -1 arrives as 255 because only its low eight bits
			// remain.
			Assert.False(run.Exited(500));
			Assert.Equal("プログラムを終了します。", run.Press("\r"));
			Assert.False(run.Exited(500));
			run.Send("\r");
			Assert.Equal(255, run.Exit());
		}

		[Fact]
		public void TownArgumentLoadsItsPageAndReadsTodaysHeading() {
			using var run = StartTokyo();
			Assert.Equal("12月13日(日)", run.Press(Down));
		}

		// The stand-in site has no page for these towns, so the run ends once it has asked.
		[Theory]
		[InlineData("岐阜", "/21/5210.html")]
		[InlineData("静岡", "/22/5010.html")]
		[InlineData("松江", "/32/6810.html")]
		[InlineData("松山", "/38/7310.html")]
		[InlineData("横浜", "/14/4610.html")]
		public void TownAsksTheSiteForItsOwnPage(string town, string page) {
			using var run = new ProgramRun(town);
			run.Exit();
			// The lock is needed because the server thread adds to Requested while tests read it.
			lock (Requested) Assert.Contains(page, Requested);
		}

		[Fact]
		public void NoArgumentReadsTheTownFrom177Ini() {
			// An empty argument list runs in the default working directory, whose 177.ini this
			// test expects to name 札幌.
			using var run = new ProgramRun("");
			Assert.Equal("札幌、のお天気情報を読み込みました。", run.Next());
			Assert.Equal("今日の天気", run.Next());
			run.Press(Down);
			Assert.Equal("雪", run.Press(Down));
		}

		[Fact]
		public void NoArgumentAndNo177IniIsToldAndEnds() {
			// A fresh empty directory as working directory means no 177.ini.
			string empty = Directory.CreateTempSubdirectory().FullName;
			using var run = new ProgramRun("", empty);
			AssertToldAndEnds(run, "177.ini が見つかりませんでした。177.ini ファイルがあるか、確認してください。");
		}

		const string Unknown = "指定された地域がこのプログラムで認識できませんでした。コマンドラインの引数か、177.iniの中身を確認してください。";

		[Fact]
		public void UnknownTownIsToldAndEnds() {
			// The shell turns '' into one empty argument, which differs from giving none.
			using var run = new ProgramRun("''");
			AssertToldAndEnds(run, Unknown);
		}

		[Fact]
		public void Empty177IniIsToldAsAnUnknownTown() {
			string dir = Directory.CreateTempSubdirectory().FullName;
			File.WriteAllBytes(Path.Combine(dir, "177.ini"), new byte[0]);
			using var run = new ProgramRun("", dir);
			AssertToldAndEnds(run, Unknown);
		}

		[Fact]
		public void DownAndUpMoveThroughTheItems() {
			using var run = StartTokyo();
			Assert.Equal("12月13日(日)", run.Press(Down));
			// Up on item 0 stays on item 0.
			Assert.Equal("今日の天気", run.Press(Up));
			Assert.Equal("今日の天気", run.Press(Up));
			// This reaches item 23, so the next Down reads item 24 and the one after wraps to item
			// 0, giving 25 items in all.
			for (int i = 1; i < 24; i++) run.Press(Down);
			Assert.Equal("1メートル", run.Press(Down));
			Assert.Equal("今日の天気", run.Press(Down));
		}

		[Fact]
		public void RightAndLeftSwitchTheForecastAtItsHeading() {
			using var run = StartTokyo();
			run.Press(Down);
			// Right cycles today, tomorrow, week, then back to today, each time reading the new
			// heading; Left goes the other way.
			Assert.Equal("明日の天気", run.Press(Right));
			Assert.Equal("12月14日(月)", run.Press(Down));
			Assert.Equal("週間天気", run.Press(Right));
			Assert.Equal("今日の天気", run.Press(Right));
			Assert.Equal("週間天気", run.Press(Left));
			Assert.Equal("明日の天気", run.Press(Left));
		}

		[Fact]
		public void AnyOtherKeyRepeatsTheItem() {
			using var run = StartTokyo();
			run.Press(Down);
			Assert.Equal("12月13日(日)", run.Press(" "));
			Assert.Equal("12月13日(日)", run.Press("x"));
		}

		[Theory]
		[InlineData("\x1b")]
		[InlineData("q")]
		public void EscOrQEnds(string key) {
			using var run = StartTokyo();
			// Send is used because no line is expected, and each key ends with exit code 0.
			run.Send(key);
			Assert.Equal(0, run.Exit());
		}
	}
}
