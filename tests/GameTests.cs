// Each case starts the example as user ME, a new process, types its commands (split at ';') and reads what the
// last one printed: its log lines and the screen. A text that starts with '!' must not be there.
using System;
using System.Diagnostics;
using Xunit;

public class GameTests
{
	/// <summary>
	/// Checks are substring matches; the "\n" inside an expected text makes it require adjacent
	/// lines in order, with the two-space indentation giving their nesting.
	/// </summary>
	[Theory]
	// One case per job, then the rules that they rest on.
	[InlineData("", "MainMenu; network off")]
	[InlineData("create", "I connected\nI connected\nI connected\nME   76561198000000001\n== MainMenu; network host; clipboard \n" +
		"lobby 109775240000000001: owner ME, members ME of 5, public True, joinable True, name Random Cool Lobby",
		"InLobbyMenu\n  LobbyID \"109775240000000001\"\n  Copy (button)\n  Leave (button)\n  Start (button)", "Players\n    LobbyModel at (-4.00")]
	[InlineData("friend-host ALICE;join 109775240000000001;start", "MainMenu; network client of 76561198000000002",
		"members ALICE ME", "\"You joined the lobby\"", "LobbyID \"109775240000000001\"\n  Copy (button)\n  Leave (button)\n  Start (disabled button)")]
	[InlineData("friend-host ALICE;friend-invite ALICE;accept", "members ALICE ME",
		"\"ALICE invited you to their lobby  \"\n    Message \" You are trying to connect to a lobby.\"\n    Message \"You joined the lobby\"")]
	[InlineData("create;copy", "clipboard 109775240000000001")]
	[InlineData("create;enter;leave", "MainMenu; network off", "!lobby ", "!Message ", "MainMenu\n  Create (button)")]
	[InlineData("create;enter;type hi;enter;enter;enter;friend-join BOB;friend-say BOB yo", "Scrollbar value 0\n  Messages\n" +
		"    Message \"Lobby has been created\"\n    Message \"You joined the lobby\"\n    Message \"ME: hi\"\n    Message \"BOB joined the lobby\"\n    Message \"BOB: yo\"\nSteam")]
	[InlineData("create;friend-join BOB", "Players\n    LobbyModel at (-4.00, 0.00, 5.00) facing 0\n    LobbyModel at (-2.00, 0.00, 5.00) facing 0")]
	[InlineData("create;friend-join BOB;friend-leave BOB", "\"BOB Left the lobby\"", "Players\n    LobbyModel at (-4.00", "!LobbyModel at (-2.00")]
	[InlineData("create;friend-join BOB;start", "Me in network\n== GamePlay", "LoadingPanel\n    Slider 1 value 1\n    Slider 2 value 0\nMain Camera",
		"Player at (100.00, 99.99, 100.00) facing 0\n  FreeLook priority 100")]
	[InlineData("create;start;wait 4;move 1 0 1;move 0 1 1", "SceneLoaderManager\nMain Camera", "Player at (106.37, 0.00, 106.37) facing 0")]
	[InlineData("create;start;wait 4;shoot;wait 4.8", "Bullet at (100.00, 0.00, 196.00)")]
	[InlineData("create;start;wait 4;shoot;wait 5.1", "Player at", "!Bullet")]
	[InlineData("create;start;menu", "MainMenu; network host", "InLobbyMenu", "!Player at")]
	[InlineData("create;start;back", "== MainMenu", "!Player at")]
	[InlineData("create;friend-join BOB;quit", "owner BOB, members BOB of 5")]
	[InlineData("friend-host ALICE;join abc;join 42", "network off", "!members ALICE ME", "LobbyIdInput [42]")]
	[InlineData("create;enter", "MessageInput [] (selected)")]
	public void Job(string commands, params string[] expected)
	{
		// Example.dll is run from the test's output directory with ME as its first argument, the
		// local Steam user's name.
		using var example = Process.Start(new ProcessStartInfo("dotnet", AppContext.BaseDirectory + "Example.dll ME")
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true
		});
		// The commands are sent at once, with ';' turned into newlines and a final newline ending
		// the last command.
		example.StandardInput.Write(commands.Replace(';', '\n') + "\n");
		// Closing input makes ReadLine return null, which ends the example's loop even without
		// quit, so ReadToEnd can finish.
		example.StandardInput.Close();
		// TrimEnd drops the empty line that Print writes after every screen.
		var output = example.StandardOutput.ReadToEnd().TrimEnd();
		// Each printed screen ends with an empty line, so the text after the last "\n\n" is the
		// final command's log lines and screen; with no "\n\n", LastIndexOf gives -1 and the
		// substring starts at index 1.
		var last = output.Substring(output.LastIndexOf("\n\n") + 2);
		foreach (var text in expected)
		{
			// A leading '!' turns the check into an absence check on the rest of the text.
			if (text[0] == '!') Assert.DoesNotContain(text.Substring(1), last);
			else Assert.Contains(text, last);
		}
	}
}
