/*
 * Downloads a page as text, cuts out the lines between two marker patterns, and strips tags so
 * that each sentence ends its own line. The caller chains GetHtml, GetContent and HtmlToText in
 * that order, and encHtml decides how the downloaded bytes are decoded.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace PrilaVan.Util {
	public class Web {
		public Encoding encSrc {
			get; set;
		}
		public Encoding encDst {
			get; set;
		}
		public Encoding encHtml {
			get; set;
		}
		public Regex regHtmlTag {
			get; set;
		}
		public Regex regPunctuation {
			get; set;
		}

		private WebClient _client = new WebClient();

		public Web() {
			encSrc = Encoding.UTF8;
			encDst = Encoding.GetEncoding("Shift_JIS");
			encHtml = Encoding.UTF8;
			regHtmlTag = new Regex("<.*?>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			regPunctuation = new Regex("。", RegexOptions.IgnoreCase | RegexOptions.Singleline);
		}

		public string GetHtml(string url) {
			_client.Headers.Add("User-Agent", "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 5.1)");
			byte[] downloadData = _client.DownloadData(url);
			return encHtml.GetString(downloadData);
		}

		/// <summary>
		/// startTag and endTag are regex patterns. Capture begins at the first line matching
		/// startTag, that line included, and stops before the next line matching endTag. If neither
		/// match is found, the result is empty or runs to the end of the text.
		/// </summary>
		public string GetContent(string html, string startTag, string endTag) {
			TextReader reader = new StringReader(html);
			StringBuilder sb = new StringBuilder();

			bool bStart = false;
			string line;
			while ((line = reader.ReadLine()) != null) {
				if (Regex.IsMatch(line, startTag, RegexOptions.IgnoreCase | RegexOptions.Singleline)) {
					bStart = true;
				}
				if (bStart == true) {
					if (Regex.IsMatch(line, endTag, RegexOptions.IgnoreCase | RegexOptions.Singleline)) {
						break;
					}
					sb.Append(line).Append("\n");
				}
			}
			return sb.ToString();
		}

		public string HtmlToText(string html) {
			// Singleline lets a tag span several lines, and the lazy match removes one tag at a
			// time. The blank lines this leaves behind are collapsed later by Weather.
			html = regHtmlTag.Replace(html, "");
			html = regPunctuation.Replace(html, "。\n");

			return html;
		}
	}
}
