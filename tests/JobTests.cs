/*
 * End-to-end tests that check the printed menus, windows, alerts and opened addresses, plus the
 * files left under the test's home. Each Run feeds one input, closes it and waits for the program
 * to exit. The update tests first start a local HTTP server on port 8765, and Dispose stops it and
 * deletes the home.
 */
using System.Diagnostics;
using System.IO.Compression;
using System.Net.Sockets;
using Xunit;

// Runs lanriTec.exe under mono as a user would: a new HOME for each test, the commands on its input.
public class JobTests : IDisposable
{
	/// <summary>
	/// Four folders up from the test binary's folder, the root that holds src and stubs.
	/// </summary>
	static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));
	readonly string home = Directory.CreateTempSubdirectory().FullName;
	Process server;

	/// <summary>
	/// Under mono, SpecialFolder.Personal is HOME, so this is Folder.AppDataFolder for an entry
	/// assembly named lanriTec.
	/// </summary>
	string AppData => Path.Combine(home, "Library/Application Support/lanriTec");
	string Desktop => Path.Combine(home, "Desktop");

	/// <summary>
	/// The log name Common.LogException uses for today plus days, so -6 names the file of six days
	/// ago.
	/// </summary>
	static string LogName(int days) => $"Exception{DateTime.Now.AddDays(days):yyyyMMdd}.txt";

	(string Output, int Code) Run(string input)
	{
		ProcessStartInfo start = new ProcessStartInfo("mono", Path.Combine(Root, "src/bin/Debug/net48/lanriTec.exe")) { RedirectStandardInput = true, RedirectStandardOutput = true };
		start.Environment["HOME"] = home;
		using Process program = Process.Start(start);
		program.StandardInput.Write(input);
		// Closing input makes Console.ReadLine return null, which ends the command loop and
		// presses an open alert's last button; reading all output before WaitForExit keeps a full
		// pipe from stalling both processes.
		program.StandardInput.Close();
		string output = program.StandardOutput.ReadToEnd();
		program.WaitForExit();
		return (output, program.ExitCode);
	}

	// The update server's stand-in, on the port the program's settings name.
	void Serve(string folder)
	{
		server = Process.Start("python3", $"-m http.server --bind 127.0.0.1 --directory \"{folder}\" 8765");
		// Polls up to 100 times, 100 ms apart, until the port accepts a connection, and returns
		// silently if it never does.
		for (int i = 0; i < 100; i++)
		{
			try
			{
				new TcpClient("127.0.0.1", 8765).Dispose();
				return;
			}
			catch (SocketException)
			{
				Thread.Sleep(100);
			}
		}
	}

	public void Dispose()
	{
		server?.Kill();
		server?.WaitForExit();
		Directory.Delete(home, true);
	}

	[Fact]
	public void StartShowsTheLocalizedMenusAndTheCentredKeyMainWindow()
	{
		(string output, int code) = Run("");
		Assert.Equal(0, code);
		// 290,150 is 860x600 centred on the 1440x900 screen that NSWindow.Center assumes: (1440 -
		// 860) / 2 and (900 - 600) / 2.
		Assert.Equal("menu 0 lanriTec: About  | Check for updates | - | Export error logs | Preferences | - | Hide  | Hide others | Show all | - | Quit \n"
			+ "menu 1 Edit: Copy | Paste\nwindow MainWindow 860x600 at 290,150 key\n", output);
	}

	[Fact]
	public void ExportErrorLogsZipsTheLastSevenDaysToTheDesktop()
	{
		string folder = Path.Combine(AppData, "Exception");
		Directory.CreateDirectory(Path.Combine(folder, "sub"));
		Directory.CreateDirectory(Desktop);
		// Today and six days ago lie within seven days; seven days ago, a non-log name and a log
		// in a subfolder do not, so the archive must hold just two entries.
		foreach (string name in new[] { LogName(0), LogName(-6), LogName(-7), "other.txt", Path.Combine("sub", LogName(0)) })
		{
			File.WriteAllText(Path.Combine(folder, name), name);
		}
		// menu 0 3 clicks the fourth item of the first menu, Export error logs, and 1 presses OK
		// in the alert that follows.
		string output = Run("menu 0 3\n1\n").Output;
		Assert.Contains("Information: Pack the error logs of the last seven days into a zip on the Desktop?\n  1 OK\n  2 Cancel\nopen " + Desktop + "\n", output);
		string zip = Assert.Single(Directory.GetFiles(Desktop));
		Assert.Matches(@"/log\d{14}\.zip$", zip);
		using ZipArchive archive = ZipFile.OpenRead(zip);
		Assert.Equal(new[] { LogName(-6), LogName(0) }, archive.Entries.Select(e => e.FullName).Order());
	}

	[Fact]
	public void ExportErrorLogsMakesNothingWithoutLogsOrOnCancel()
	{
		Directory.CreateDirectory(Desktop);
		// With no Exception folder no alert appears and the app data folder is not even created.
		Assert.DoesNotContain("alert", Run("menu 0 3\n").Output);
		Assert.False(Directory.Exists(AppData));
		Directory.CreateDirectory(Path.Combine(AppData, "Exception"));
		// With the folder present the alert appears, and 2 presses Cancel, which must leave the
		// Desktop empty.
		Assert.Contains("  2 Cancel\n", Run("menu 0 3\n2\n").Output);
		Assert.Empty(Directory.GetFiles(Desktop));
	}

	[Fact]
	public void CheckForUpdatesOffersTheNewerVersionAndOpensItsAddress()
	{
		Serve(Path.Combine(Root, "stubs/update"));
		// menu 0 1 is Check for updates; 1 presses OK, so the address from the reply's second line
		// is opened.
		Assert.Contains("Version 1.0.1 is out. Download it now?\n  1 OK\n  2 Cancel\nopen http://127.0.0.1:8765/lanriTec-1.0.1.zip\n", Run("menu 0 1\n1\n").Output);
	}

	[Fact]
	public void CheckForUpdatesSaysUpToDateOrFailedAndLogsTheFailure()
	{
		// 1.0.0 must not exceed the program's own version, so the check reports no update.
		File.WriteAllText(Path.Combine(home, "update.txt"), "1.0.0\nhttp://127.0.0.1:8765/old.zip\n");
		Serve(home);
		Assert.Contains("You have the newest version.\n  1 OK\n", Run("menu 0 1\n1\n").Output);
		server.Kill();
		server.WaitForExit();
		server = null;
		// With the server gone each download throws a WebException, shown as a Critical alert
		// because Error maps to Critical; the check runs twice in one run, so today's log must
		// hold two entries.
		Assert.Contains("alert Critical Information: The check for updates failed.\n", Run("menu 0 1\n1\nmenu 0 1\n1\n").Output);
		string log = File.ReadAllText(Path.Combine(AppData, "Exception", LogName(0)));
		Assert.Equal(2, log.Split("UpdateHelper.CheckSoftUpdate: System.Net.WebException").Length - 1);
	}

	[Fact]
	public void AppLinksBringTheMainWindowForwardAndOtherAddressesOpen()
	{
		(string output, int code) = Run("url lanritec://open\nurl\nurl https://example.org/page\n");
		Assert.Equal(0, code);
		Assert.Contains("HandleGetURLEvent=lanritec://open\nwindow MainWindow 860x600 at 290,150 key\n", output);
		Assert.EndsWith("HandleGetURLEvent=https://example.org/page\nopen https://example.org/page\n", output);
	}

	[Fact]
	public void QuitClearsTheTempFolderRecordsTheRunTimeAndEnds()
	{
		string temp = Path.Combine(AppData, "Temp");
		Directory.CreateDirectory(Path.Combine(temp, "folder"));
		File.WriteAllText(Path.Combine(temp, "file.txt"), "x");
		(string output, int code) = Run("menu 0 10\nurl https://example.org/later\n");
		Assert.Equal(0, code);
		Assert.EndsWith("terminate: Now\n", output);
		// Temp must still exist yet be empty, as deleting and recreating the folder leaves it.
		Assert.Empty(Directory.GetFileSystemEntries(temp));
		Assert.True(File.Exists(Path.Combine(AppData, "RunTime.txt")));
	}

	[Fact]
	public void ClosingTheMainWindowQuits()
	{
		(string output, int code) = Run("close\nurl https://example.org/later\n");
		Assert.Equal(0, code);
		Assert.EndsWith("closed MainWindow\nterminate: Now\n", output);
		Assert.True(File.Exists(Path.Combine(AppData, "RunTime.txt")));
	}
}
