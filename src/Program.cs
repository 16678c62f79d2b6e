/*
 * Console program that fetches the forecast page for one place and reads it aloud item by item
 * through speech synthesis. The place comes from the first argument or from the first line of
 * 177.ini. It is looked up in the table built by _InitUrl, and _CreateWeather fills three
 * dictionaries: today, tomorrow and the week. After that, the key loop moves two shared indexes.
 * Up and Down step through the items of the current dictionary, Left and Right switch
 * dictionaries, and any other key repeats the current item. Each new read cancels speech that is
 * still running.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Speech.Synthesis;
using PrilaVan.Util;
using PrilaVan.Class;

class Program
{
	static Weather weather = new Weather();
	static Dictionary<string,string> url = new Dictionary<string,string>();

	/// <summary>
	/// weatherIdx selects one of the three dictionaries in weatherDic. readIdx starts at -1 so that
	/// the first Down step lands on item 0.
	/// </summary>
	static int weatherIdx = 0;
	static int readIdx = -1;
	/// <summary>
	/// Keys 0, 1 and 2 hold the Today, Tomorrow and Week dictionaries of the weather field
	/// themselves.
	/// </summary>
	static Dictionary<int, Dictionary<int,string>> weatherDic = new Dictionary<int,Dictionary<int,string>>();

	static SpeechSynthesizer ss = new SpeechSynthesizer();

	static void Main(string[] args) {
		// Without this provider, the Shift_JIS and EUC-JP lookups used later fail on .NET Core.
		Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
		// 10 is the fastest rate the synthesizer accepts.
		ss.Rate = 10;

		string area = args.Length == 0 ? _InitArea() : args[0];
		_InitUrl();

		// area をKeyにして _InitUrl でDictionaryを作り、都府県の気象情報サイトのURLを紐付けをして文字列に入れる
		_CreateWeather(area);
		string loadedMsg = area + "、のお天気情報を読み込みました。";
		Console.WriteLine(loadedMsg);
		ss.Speak(loadedMsg);

		// Reads item 0 of today's forecast before waiting for keys.
		ReadWeather(ConsoleKey.DownArrow);

		while (true) {
			var key = Console.ReadKey(true);
			switch (key.Key) {
				case ConsoleKey.Escape:
				case ConsoleKey.Q:
					// A plain break would only leave the switch, so goto leaves the endless loop.
					goto End;
				case ConsoleKey.UpArrow:
				case ConsoleKey.DownArrow:
					ReadWeather(key.Key);
					break;
				case ConsoleKey.LeftArrow:
				case ConsoleKey.RightArrow:
					ChangeWeather(key.Key);
					break;
				default:
					ReadCurrentWeather();
					break;
			};
		}
		End : ;
		Environment.Exit(0);
 	}
	
	static void ReadCurrentWeather() {
		// Cancelling first keeps queued asynchronous speech from piling up behind the new item.
		if(ss.State == SynthesizerState.Speaking) {
			ss.SpeakAsyncCancelAll();
		}
		string str = weatherDic[weatherIdx][readIdx];
		Console.WriteLine(str);
		ss.SpeakAsync(str);
	}
	static void ReadWeather(ConsoleKey ck) {
		if(ss.State == SynthesizerState.Speaking) {
			ss.SpeakAsyncCancelAll();
		}
		if(ck == ConsoleKey.DownArrow) {
			// Down wraps from the last item back to 0. For example, with 25 items, index 24 goes
			// to 0.
			readIdx = readIdx == weatherDic[weatherIdx].Count-1 ? 0 : readIdx+1;
		} else if (ck == ConsoleKey.UpArrow) {
			// Up stops at 0 and does not wrap.
			readIdx = readIdx == 0 ? 0 : readIdx-1;
		}
		string str = weatherDic[weatherIdx][readIdx];
		Console.WriteLine(str);
		ss.SpeakAsync(str);
	}
	static void ChangeWeather(ConsoleKey ck) {
		// Setting -1 makes the ReadWeather(DownArrow) call below start the new dictionary at item
		// 0.
		readIdx = -1;
		if(ck == ConsoleKey.RightArrow) {
			weatherIdx = weatherIdx == weatherDic.Count-1 ? 0 : weatherIdx+1;
		} else if(ck == ConsoleKey.LeftArrow) {
			// Both directions wrap: Left from 0 goes to 2, and Right from 2 goes to 0.
			weatherIdx = weatherIdx == 0 ? weatherDic.Count-1 : weatherIdx-1;
		}
		ReadWeather(ConsoleKey.DownArrow);
	}

	static void _CreateWeather(string area) {
		Web web = new Web {
			encHtml = Encoding.GetEncoding("EUC-JP")
		};
		string url_weather;
		// TryGetValue leaves url_weather null when the area is not a key, which takes the exit
		// path below.
		url.TryGetValue(area, out url_weather);
		if(url_weather == null) {
			string m1 = "指定された地域がこのプログラムで認識できませんでした。コマンドラインの引数か、177.iniの中身を確認してください。";
			Console.WriteLine(m1);
			ss.Speak(m1);
			// Waits for Enter so the message can be heard before the program exits with -1.
			Console.ReadLine();
			string m2 = "プログラムを終了します。";
			Console.WriteLine( m2 );
			ss.Speak(m2);
			Console.ReadLine();
			Environment.Exit(-1);
		}
		string html = web.GetHtml(url_weather);
		// The same page is sliced three times with different marker pairs, each cut turned into
		// lines and parsed into its own dictionary.
		string cont = web.GetContent(html, "<!---Today--->", "<!---/Today--->");
		string txt = web.HtmlToText(cont);
		weather.CreateData(weather.Today, txt);

		cont = web.GetContent(html, "<!---Tomorrow--->", "<!---/Tomorrow--->");
		txt = web.HtmlToText(cont);
		weather.CreateData(weather.Tomorrow, txt);

		cont = web.GetContent(html, "<!---週間の天気--->", "<!---/週間の天気--->");
		txt = web.HtmlToText(cont);
		weather.CreateWeek(txt);
		// 今日の天気・明日の天気・週間の天気を格納して左右キーで読み上げ対象を切り替える
		weatherDic[0] = weather.Today;
		weatherDic[1] = weather.Tomorrow;
		weatherDic[2] = weather.Week;
	}

	static string _InitArea() {
		if(! File.Exists( "177.ini" )) {
			string m1 = "177.ini が見つかりませんでした。177.ini ファイルがあるか、確認してください。";
			Console.WriteLine(m1);
			ss.Speak(m1);
			Console.ReadLine();
			string m2 = "プログラムを終了します。";
			Console.WriteLine( m2 );
			ss.Speak(m2);
			Console.ReadLine();
			Environment.Exit(-1);
		}
		string area = "";
		using( StreamReader sr = new StreamReader("177.ini", Encoding.GetEncoding("SHIFT-JIS")) ) {
			// Only the first line is used, trimmed. An empty file gives "", which then fails the
			// lookup in _CreateWeather.
			area = (sr.ReadLine() ?? "").Trim();
		}
		return area;
	}
	/// <summary>
	/// Must run before _CreateWeather. The WEATHER_URL environment variable replaces the base
	/// address, and each page suffix is appended to it directly.
	/// </summary>
	static void _InitUrl() {
		// Each key is a town name as typed by the user. Several towns point to the same page.
		string url_weather = Environment.GetEnvironmentVariable("WEATHER_URL") ?? "http://weather.yahoo.co.jp/weather/jp/";
		/* 北海道 */
		url["稚内"] = url_weather +  "1a/1100.html";
		url["旭川"] = url_weather +  "1a/1200.html";
		url["留萌"] = url_weather +  "1a/1300.html";
		url["札幌"] = url_weather +  "1b/1400.html";
		url["岩見沢"] = url_weather + "1b/1500.html";
		url["倶知安"] = url_weather + "1b/1600.html";
		url["網走"] = url_weather +  "1c/1710.html";
		url["北見"] = url_weather +  "1c/1720.html";
		url["紋別"] = url_weather +  "1c/1730.html";
		url["根室"] = url_weather +  "1c/1800.html";
		url["釧路"] = url_weather +  "1c/1900.html";
		url["帯広"] = url_weather +  "1c/2000.html";
		url["室蘭"] = url_weather +  "1d/2100.html";
		url["浦河"] = url_weather +  "1d/2200.html";
		url["函館"] = url_weather +  "1d/2300.html";
		url["江差"] = url_weather +  "1d/2400.html";
		/* 東北 */
		url["青森"] = url_weather +  "2/3110.html";
		url["陸奥"] = url_weather +  "2/3120.html";
		url["八戸"] = url_weather +  "2/3130.html";
		url["盛岡"] = url_weather +  "3/3310.html";
		url["宮古"] = url_weather +  "3/3320.html";
		url["大船渡"] = url_weather + "3/3330.html";
		url["仙台"] = url_weather +  "4/3410.html";
		url["白石"] = url_weather +  "4/3420.html";
		url["秋田"] = url_weather +  "5/3210.html";
		url["横手"] = url_weather +  "5/3220.html";
		url["山形"] = url_weather +  "6/3510.html";
		url["米沢"] = url_weather +  "6/3520.html";
		url["酒田"] = url_weather +  "6/3530.html";
		url["新庄"] = url_weather +  "6/3540.html";
		url["福島"] = url_weather +  "7/3610.html";
		url["小名浜"] = url_weather + "7/3620.html";
		url["若松"] = url_weather +  "7/3630.html";
		/* 関東 */
		url["水戸"] = url_weather +  "8/4010.html";
		url["土浦"] = url_weather +  "8/4020.html";
		url["宇都宮"] = url_weather + "9/4110.html";
		url["大田原"] = url_weather + "9/4120.html";
		url["前橋"] = url_weather + "10/4210.html";
		url["みなかみ"] = url_weather + "10/4220.html";
		url["さいたま"] = url_weather + "11/4310.html";
		url["熊谷"] = url_weather +  "11/4320.html";
		url["秩父"] = url_weather +  "11/4330.html";
		url["千葉"] = url_weather +  "12/4510.html";
		url["銚子"] = url_weather +  "12/4520.html";
		url["館山"] = url_weather +  "12/4530.html";
		/* 東京 */
		url["東京"] = url_weather +  "13/4410.html";
		url["大島"] = url_weather +  "13/4410.html";
		url["八丈島"] = url_weather + "13/4410.html";
		url["父島"] = url_weather +  "13/4410.html";
		/* 関東２ */
		url["横浜"] = url_weather + "14/4610.html";
		url["小田原"] = url_weather + "14/4620.html";
		/* 北陸 */
		url["新潟"] = url_weather +  "15/5410.html";
		url["長岡"] = url_weather +  "15/5420.html";
		url["高田"] = url_weather +  "15/5430.html";
		url["相川"] = url_weather +  "15/5440.html";
		url["富山"] = url_weather +  "16/5510.html";
		url["伏木"] = url_weather +  "16/5520.html";
		url["金沢"] = url_weather +  "17/5610.html";
		url["輪島"] = url_weather +  "17/5620.html";
		url["福井"] = url_weather +  "18/5710.html";
		url["敦賀"] = url_weather +  "18/5720.html";
		/* 甲信越 */
		url["甲府"] = url_weather +  "19/4910.html";
		url["河口湖"] = url_weather + "19/4920.html";
		url["長野"] = url_weather +  "20/4810.html";
		url["松本"] = url_weather +  "20/4820.html";
		url["飯田"] = url_weather +  "20/4830.html";
		/* 東海 */
		url["岐阜"] = url_weather +  "21/5210.html";
		url["高山"] = url_weather +  "21/5220.html";
		url["静岡"] = url_weather +  "22/5010.html";
		url["網代"] = url_weather +  "22/5020.html";
		url["三島"] = url_weather +  "22/5030.html";
		url["浜松"] = url_weather +  "22/5040.html";
		url["名古屋"] = url_weather + "23/5110.html";
		url["豊橋"] = url_weather +  "23/5110.html";
		url["津"] = url_weather +  "24/5310.html";
		url["尾鷲"] = url_weather +  "24/5320.html";
		/* 近畿 */
		url["大津"] = url_weather +  "25/6010.html";
		url["彦根"] = url_weather +  "25/6020.html";
		url["舞鶴"] = url_weather +  "26/400.html";
		url["京都"] = url_weather +  "26/6100.html";
		url["大阪"] = url_weather +  "27/6200.html";
		url["神戸"] = url_weather +  "28/6310.html";
		url["豊岡"] = url_weather +  "28/6310.html";
		url["奈良"] = url_weather +  "29/6410.html";
		url["風屋"] = url_weather +  "29/6420.html";
		url["和歌山"] = url_weather + "30/6510.html";
		url["潮岬"] = url_weather +  "30/6520.html";
		/* 中国 */
		url["鳥取"] = url_weather +  "31/6910.html";
		url["米子"] = url_weather +  "31/6920.html";
		url["松江"] = url_weather +  "32/6810.html";
		url["浜田"] = url_weather +  "32/6820.html";
		url["西郷"] = url_weather +  "32/6830.html";
		url["岡山"] = url_weather +  "33/6610.html";
		url["津山"] = url_weather +  "33/6620.html";
		url["広島"] = url_weather +  "34/6710.html";
		url["庄原"] = url_weather +  "34/6720.html";
		url["下関"] = url_weather +  "35/8110.html";
		url["山口"] = url_weather +  "35/8120.html";
		url["柳井"] = url_weather +  "35/8130.html";
		url["萩"] = url_weather +  "35/8140.html";
		/* 四国 */
		url["徳島"] = url_weather +  "36/7110.html";
		url["日和佐"] = url_weather + "36/7120.html";
		url["高松"] = url_weather +  "37/7200.html";
		url["松山"] = url_weather +  "38/7310.html";
		url["新居浜"] = url_weather + "38/7320.html";
		url["宇和島"] = url_weather + "38/7330.html";
		url["高知"] = url_weather +  "39/7410.html";
		url["室戸"] = url_weather +  "39/7420.html";
		url["清水"] = url_weather +  "39/7430.html";
		/* 九州 */
		url["福岡"] = url_weather +  "40/8210.html";
		url["八幡"] = url_weather +  "40/8220.html";
		url["飯塚"] = url_weather +  "40/8230.html";
		url["久留米"] = url_weather + "40/8240.html";
		url["佐賀"] = url_weather +  "41/8510.html";
		url["伊万里"] = url_weather + "41/8520.html";
		url["長崎"] = url_weather +  "42/8410.html";
		url["佐世保"] = url_weather + "42/8420.html";
		url["巌原"] = url_weather +  "42/8430.html";
		url["福江"] = url_weather +  "42/8440.html";
		url["熊本"] = url_weather +  "43/8610.html";
		url["阿蘇乙姫"] = url_weather + "43/8620.html";
		url["牛深"] = url_weather +  "43/8630.html";
		url["人吉"] = url_weather +  "43/8640.html";
		url["大分"] = url_weather +  "44/8310.html";
		url["中津"] = url_weather +  "44/8320.html";
		url["日田"] = url_weather +  "44/8330.html";
		url["佐伯"] = url_weather +  "44/8340.html";
		url["宮崎"] = url_weather +  "45/8710.html";
		url["延岡"] = url_weather +  "45/8720.html";
		url["都城"] = url_weather +  "45/8730.html";
		url["高千穂"] = url_weather + "45/8740.html";
		url["名瀬"] = url_weather +  "46/1000.html";
		url["鹿児島"] = url_weather + "46/8810.html";
		url["鹿屋"] = url_weather +  "46/8820.html";
		url["種子島"] = url_weather + "46/8830.html";
		/* 沖縄 */
		url["那覇"] = url_weather +  "47/9110.html";
		url["名護"] = url_weather +  "47/9120.html";
		url["久米島"] = url_weather + "47/9130.html";
		url["南大東島"] = url_weather + "47/9200.html";
		url["宮古島"] = url_weather + "47/9300.html";
		url["石垣島"] = url_weather + "47/9410.html";
		url["与那国島"] = url_weather + "47/9420.html";
	}
}
