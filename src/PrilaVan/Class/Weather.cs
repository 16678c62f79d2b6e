/*
 * Turns the plain text of one forecast section into numbered lines to be read aloud, with each
 * label line placed just before its value line. CreateData fills the Today or Tomorrow dictionary,
 * and CreateWeek fills Week, each by reading fixed line positions after runs of newlines are
 * collapsed. In both, any entry that contains "---" becomes 不明.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace PrilaVan.Class {
	public class Weather {
		public Dictionary<int, string> Today = new Dictionary<int, string>();
		public Dictionary<int, string> Tomorrow = new Dictionary<int, string>();
		public Dictionary<int, string> Week = new Dictionary<int, string>();

		public void CreateData(Dictionary<int,string> dic, string text) {
			text = Regex.Replace(text, "\n+", "\n");
			
			string[] txt = text.Split('\n');
			// Temperature lines keep only the text after their last ']'. For example, "x]12" has
			// length 4 and index 1, so Substring(2, 2) gives "12". A line with no ']' gets index
			// -1 and is kept whole.
			int len_t_max = txt[5].Length;
			int idx_t_max = txt[5].LastIndexOf("]");
			int len_t_min = txt[7].Length;
			int idx_t_min = txt[7].LastIndexOf("]");
			// Equals is reference equality here, so only the Today and Tomorrow fields themselves
			// get a title at key 0.
			if (dic.Equals(Today)) {
				dic[0] = "今日の天気";
			} else if (dic.Equals(Tomorrow)) {
				dic[0] = "明日の天気";
			}
			dic[1] = txt[2];
			dic[2] = txt[3];
			dic[3] = txt[4];
			dic[4] = "最高気温";
			dic[5] = txt[5].Substring(idx_t_max+1, len_t_max - idx_t_max-1) + " ど";
			dic[6] = "前日比";
			// Drops the first and last character, so "[+2]" becomes "+2". The line needs at least
			// two characters.
			dic[7] = txt[6].Substring(1, txt[6].Length-2).Trim() + " ど";
			dic[8] = "最低気温";
			dic[9] = txt[7].Substring(idx_t_min+1, len_t_min - idx_t_min-1) + " ど";
			dic[10] = "前日比";
			dic[11] = txt[8].Substring(1, txt[8].Length-2).Trim() + " ど";
			dic[12] = "降水確率";
			dic[13] = "0時から6時";
			dic[14] = txt[10] + " パーセント";
			dic[15] = "6時から12時";
			dic[16] = txt[11] + " パーセント";
			dic[17] = "12時から18時";
			dic[18] = txt[12] + " パーセント";
			dic[19] = "18時から24時";
			dic[20] = txt[13] + " パーセント";
			dic[21] = "かぜ";
			dic[22] = txt[20];
			dic[23] = "波";
			dic[24] = txt[22];

			// 上記で格納できなかった場合は不明を格納しておく
			for (int i = 0; i < dic.Count; i++) {
				// The keys run from 0 to Count-1 with no gaps, which this index loop relies on.
				// The check has to run before the minus replacement below, or "---" would no
				// longer be found.
				if (Regex.IsMatch(dic[i], "---")) {
					dic[i] = "不明";
				}
			}

			// TTS of Windowsは日本語文の先頭にマイナスがあると読み上げないので、全てのマイナス記号を「マイナス」に置き換える
			dic[5] = dic[5].Replace("-", "マイナス");
			dic[7] = dic[7].Replace("-", "マイナス");
			dic[9] = dic[9].Replace("-", "マイナス");
			dic[11] = dic[11].Replace("-", "マイナス");
		}

		public void CreateWeek(string text) {
			// 華麗な正規表現で置換は苦手なので力で捩じ伏せる
			text = Regex.Replace(text, "\n+", "\n");
			
			string[] txt = text.Split('\n');
			Week[0] = "週間天気";
			Week[1] = txt[2];
			// After txt[2], the entries come in six groups of five, one group per column k:
			// txt[4+k], txt[11+k], highs and lows from txt[19+2k] and txt[20+2k], and rain from
			// txt[32+k]. For example, k=2 reads indexes 6, 13, 23, 24 and 34, so the text needs at
			// least 38 lines.
			Week[2] = txt[4];
			Week[3] = txt[11];
			Week[4] = "最高気温、" + txt[19] + " ど";
			Week[5] = "最低気温、" + txt[20] + " ど";
			Week[6] = "降水確率、" + txt[32] + " パーセント";
			Week[7] = txt[5];
			Week[8] = txt[12];
			Week[9] = "最高気温、" + txt[21] + " ど";
			Week[10] = "最低気温、" + txt[22] + " ど";
			Week[11] = "降水確率、" + txt[33] + " パーセント";
			Week[12] = txt[6];
			Week[13] = txt[13];
			Week[14] = "最高気温、" + txt[23] + " ど";
			Week[15] = "最低気温、" + txt[24] + " ど";
			Week[16] = "降水確率、" + txt[34] + " パーセント";
			Week[17] = txt[7];
			Week[18] = txt[14];
			Week[19] = "最高気温、" + txt[25] + " ど";
			Week[20] = "最低気温、" + txt[26] + " ど";
			Week[21] = "降水確率、" + txt[35] + " パーセント";
			Week[22] = txt[8];
			Week[23] = txt[15];
			Week[24] = "最高気温、" + txt[27] + " ど";
			Week[25] = "最低気温、" + txt[28] + " ど";
			Week[26] = "降水確率、" + txt[36] + " パーセント";
			Week[27] = txt[9];
			Week[28] = txt[16];
			Week[29] = "最高気温、" + txt[29] + " ど";
			Week[30] = "最低気温、" + txt[30] + " ど";
			Week[31] = "降水確率、" + txt[37] + " パーセント";
			// 上記で格納できなかった場合は不明を格納しておく
			for (int i = 0; i < Week.Count; i++) {
				if (Regex.IsMatch(Week[i], "---")) {
					Week[i] = "不明";
				}
			}
		}
	}
}
