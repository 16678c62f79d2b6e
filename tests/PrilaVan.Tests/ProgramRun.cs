/*
 * Starts the program under script with its output lines collected, stripped of terminal escapes,
 * into a locked list, which Next reads in order by polling. Send writes keys to its input, and
 * Press pairs a key with the line it prints. The static fields find the repository root and serve
 * stubs/weather over HTTP on loopback, recording every path asked for. Root must stay declared
 * before weatherUrl, because static initializers run in textual order and Serve needs Root.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace PrilaVan.Tests {
	// Runs the built program as a user does: under script, so that it has a terminal, with
	// WEATHER_URL pointing at the pages of stubs/weather served on 127.0.0.1.
	public sealed class ProgramRun : IDisposable {
		/// <summary>
		/// The sequences a terminal sends for the arrow keys.
		/// </summary>
		public const string Down = "\x1b[B", Up = "\x1b[A", Right = "\x1b[C", Left = "\x1b[D";
		public static readonly string Root = FindRoot();
		// The paths the program asked the stand-in site for.
		public static readonly List<string> Requested = new List<string>();
		static readonly string weatherUrl = Serve(Path.Combine(Root, "stubs", "weather"));

		readonly Process process;
		/// <summary>
		/// Filled by the output thread and read by Next, so every use locks it; read indexes the
		/// next unread line.
		/// </summary>
		readonly List<string> lines = new List<string>();
		int read;

		public ProgramRun(string args, string dir = null) {
			string dll = typeof(PrilaVan.Util.Web).Assembly.Location;
			// The -q flag keeps script quiet, -e passes on the child's exit code and -c runs the
			// command. The dll path is quoted, but args goes in raw for the shell to parse.
			var info = new ProcessStartInfo("script", new[] { "-qec", $"dotnet '{dll}' {args}", "/dev/null" }) {
				WorkingDirectory = dir ?? Path.Combine(Root, "src"),
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				StandardOutputEncoding = Encoding.UTF8
			};
			info.Environment["TERM"] = "xterm";
			info.Environment["WEATHER_URL"] = weatherUrl;
			process = Process.Start(info);
			process.OutputDataReceived += (s, e) => {
				// The terminal's own escape sequences, such as the keypad mode, are left out.
				string line = e.Data == null ? "" : Regex.Replace(e.Data, @"\x1b(\[[?0-9;]*[A-Za-z]|[=>])", "").Trim();
				if (line != "") {
					lock (lines) lines.Add(line);
				}
			};
			process.BeginOutputReadLine();
		}

		// The next line the program prints.
		public string Next() {
			// Up to 200 polls of 50 ms, about 10 seconds, before it fails with every line seen so
			// far.
			for (int i = 0; i < 200; i++) {
				lock (lines) {
					if (read < lines.Count) return lines[read++];
				}
				Thread.Sleep(50);
			}
			throw new TimeoutException("no line after " + string.Join(" | ", lines));
		}

		public void Send(string keys) {
			process.StandardInput.Write(keys);
			// Without Flush the key could sit in the writer's buffer and never reach the program.
			process.StandardInput.Flush();
		}

		public string Press(string key) {
			Send(key);
			return Next();
		}

		public bool Exited(int milliseconds) {
			return process.WaitForExit(milliseconds);
		}

		public int Exit() {
			Assert.True(process.WaitForExit(10000), "the program did not end");
			return process.ExitCode;
		}

		public void Dispose() {
			// Kill(true) ends script and the dotnet process it started.
			if (!process.HasExited) process.Kill(true);
		}

		static string FindRoot() {
			string dir = AppContext.BaseDirectory;
			while (!Directory.Exists(Path.Combine(dir, "stubs", "weather"))) dir = Path.GetDirectoryName(dir);
			return dir;
		}

		static string Serve(string folder) {
			// Port 0 lets the system pick a free port, which is released so HttpListener can bind
			// it.
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			string url = $"http://127.0.0.1:{port}/";
			var listener = new HttpListener();
			listener.Prefixes.Add(url);
			listener.Start();
			new Thread(() => {
				while (true) {
					var context = listener.GetContext();
					string path = context.Request.Url.AbsolutePath;
					// The path is recorded before the file check, so asks that get a 404 are still
					// seen, e.g. /21/5210.html.
					lock (Requested) Requested.Add(path);
					string file = Path.Combine(folder, path.TrimStart('/'));
					if (File.Exists(file)) {
						byte[] page = File.ReadAllBytes(file);
						context.Response.OutputStream.Write(page, 0, page.Length);
					} else {
						context.Response.StatusCode = 404;
					}
					context.Response.Close();
				}
			}) { IsBackground = true }.Start();
			return url;
		}
	}
}
