using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MyApplication;
using UnityEngine;
using Xunit;

namespace MyApplication.Tests
{
	// The novel scene's jobs played through the player (its own boot, scenes and keys), asserting the
	// lines it prints: what a person would see.
	public class PlayerTests
	{
		static string Home()
		{
			string home = Directory.CreateTempSubdirectory("player").FullName;
			Environment.SetEnvironmentVariable("HOME", home);
			return home;
		}

		// Boots on a fresh engine, goes through the language menu (on a first run) and the title's Start,
		// presses the keys ("" is Enter) and returns what was printed.
		static List<string> Play(Action setup, params string[] keys)
		{
			StandIn.Engine.Reset();
			if (setup != null) setup();
			var output = new StringWriter();
			Player.Session session = MenuScreenBuilder.StartGame(output);
			foreach (string key in keys) Assert.True(session.Key(key), key);
			return output.ToString().Split(Environment.NewLine).ToList();
		}

		static List<string> Demo(params string[] keys)
		{
			return Play(null, keys);
		}

		// A start script of its own, beside the macro files.
		static Action Script(string text)
		{
			return () => MenuScreenBuilder.StartScript(text);
		}

		static int Index(List<string> lines, string line)
		{
			int i = lines.IndexOf(line);
			Assert.True(i >= 0, "missing: " + line + "\n" + string.Join("\n", lines));
			return i;
		}

		[Fact]
		public void Boot_LanguageMenuTitleOptionsExtrasConcertHallAndQuit()
		{
			Home();
			StandIn.Engine.Reset();
			var output = new StringWriter();
			var session = new Player.Session(output);
			session.Boot();
			// The story's ending was seen before: the title shows Extras. (Keys: Decide; Royaume; Options, Music down,
			// two tabs on, back; Extras; Concert Hall, play, lyrics and close, Previous, back; Side Story's page; back; Quit.)
			UserData.Instance.SetNovelFlag("sf.sevenend", 1);
			UserData.Instance.SetNovelFlag("sf.sevenend_title", 1);
			foreach (string key in new[] { "", "down", "", "down", "", "down", "down", "left", "t", "t", "escape", "down", "down", "down", "down", "",
				"right", "", "down", "", "b", "", "up", "right", "", "escape", "right", "right", "", "", "escape", "down", "down", "down", "down", "down", "" })
				Assert.True(session.Key(key), key);
			Assert.True(session.Quit);
			string[] title = { "[scene] TitleMenuSeventhIndependent", "[title] Start | Royaume | Options | Load | Extras | Quit", "> Start" };
			string[] extras = { "[scene] ExtraMenuSeventh", "[extras] Concert Hall | Side Story" };
			Assert.Equal(new[] { "[scene] SplashScene", "[dialog] Creating system data...",
				"[scene] FirstLangSelect", "[language select] Language: English | Decide", "> Decide" }
				.Concat(title).Concat(new[] { "> Royaume", "[url] https://studio.example/royaume_en/royaume.html", "> Options",
				"[scene] OptionMenuScene", "[options] Sound", "  Music: 100%", "  Sound Effects: 100%", "> Sound", "> Music", "  Music: 90%",
				"[options] Text", "  Text Speed: 50%", "  Auto Speed: 50%", "  Window Opacity: 80%", "  Skip: Read Text", "  Stop Skip at Choices: Off", "> Text",
				"[options] System", "  Language: English", "  Button Layout: Confirm: bottom button (locked)", "  Resolution: 1920 x 1080", "  Full Screen: Off",
				"  Auto Save: At Choices off, At Chapters off", "> System" })
				.Concat(title).Concat(new[] { "> Royaume", "> Options", "> Load", "> Extras" })
				.Concat(extras).Concat(new[] { "> Concert Hall",
				"[scene] ConcertHallScene", "[concert hall]", "  00. Twilight", "  01. Desolate", "> Twilight",
				"[playing] 00. Twilight", "[lyrics] lyric_twilight", "[lyrics closed]", "> Twilight", "> Repeat", "> Previous", "[playing] 01. Desolate" })
				.Concat(extras).Concat(new[] { "> Concert Hall", "> Side Story",
				"[scene] NovelScene", "[images] bg_room", "A side story. Alice writes a letter by the window." })
				.Concat(extras).Concat(title).Concat(new[] { "> Royaume", "> Options", "> Load", "> Extras", "> Quit", "[quit]" }),
				output.ToString().Split(Environment.NewLine).Where(l => !l.StartsWith("[bgm]") && l != ""));

			// The language was saved: the next run goes straight to the title.
			StandIn.Engine.Reset();
			output = new StringWriter();
			new Player.Session(output).Boot();
			Assert.Equal(new[] { "[scene] SplashScene", "[scene] TitleMenuSeventhIndependent" },
				output.ToString().Split(Environment.NewLine).Where(l => l.StartsWith("[scene]")));
		}

		[Fact]
		public void MessageText_PagesWaitsSpeakersRubyStylesAndCentring()
		{
			Home();
			var lines = Demo("", "", "", "", "", "", "");
			// First boot: the system data is written, then the language menu and the title, whose Start plays the start script.
			Assert.Equal(new[] { "[scene] SplashScene", "[dialog] Creating system data...", "[scene] FirstLangSelect", "[scene] TitleMenuSeventhIndependent", "[scene] NovelScene" },
				lines.Where(l => l.StartsWith("[scene]") || l.StartsWith("[dialog]")).ToArray());
			int hello = Index(lines, "Alice: Hello! I am Alice.");
			Assert.Equal("  I will show you around.", lines[hello + 1]);
			int ruby = Index(lines, "Alice: Some words carry a reading, like cherry blossoms.");
			Assert.Equal("  Words can be <color=#ff8000>orange</color>, <i>slanted</i> or <size=75>large</size>.", lines[ruby + 1]);
			Assert.Equal("  (ruby: sakura)", lines[ruby + 2]);
			// [cm] cleared the page: the next one stands alone, narration has no speaker.
			Index(lines, "Alice: Hop, hop! I can move and change my face.");
			int letter = Index(lines, "A letter lies on the table.");
			Assert.Equal("  It says: meet me at the crossroads.", lines[letter + 1]);
			Assert.Contains(lines, l => l.Trim() == "~ The Crossroads ~" && l.StartsWith("        "));
		}

		[Fact]
		public void Choice_ArrowsAndEnterTakeTheChosenRoad()
		{
			Home();
			var lines = Demo("", "", "", "", "", "", "", "", "", "down", "down", "", "");
			int choice = Index(lines, "[choice]");
			Assert.Equal("Alice: Two roads lie ahead. Which one shall we take?", lines[choice - 1]);
			Assert.Equal(new[] { "  1. The road by the river", "  2. The road over the hill", "> The road by the river", "> The road over the hill" },
				lines.Skip(choice + 1).Take(4).ToArray());
			Index(lines, "The ground shakes as you climb the hill!");
			Assert.DoesNotContain("The river murmurs beside the path.", lines);
		}

		[Fact]
		public void Flow_JumpCallReturnIfOnVariablesMacrosAndLoadScene()
		{
			Home();
			string[] keys = { "", "", "", "", "", "", "", "", "", "down", "", "", "", "", "", "", "", "" };
			var lines = Demo(keys.Concat(new[] { "down", "down", "down", "down", "" }).ToArray());
			Index(lines, "Welcome to the demo. This is your first visit.");
			Index(lines, "The river murmurs beside the path.");
			Index(lines, "Alice: The river path was calm.");
			Assert.Equal(2, lines.Count(l => l == "This lesson is told by a subroutine."));
			Index(lines, "Alice: Petals are falling. That is all for this demo.");
			// The end sets sf.sevenend: the title that follows offers Extras, and they open.
			Assert.True(Index(lines, "Alice: Petals are falling. That is all for this demo.") < Index(lines, "[title] Start | Royaume | Options | Load | Extras | Quit"));
			Assert.Equal(new[] { "> Extras", "[scene] ExtraMenuSeventh" }, lines.Skip(lines.IndexOf("> Extras")).Take(2));
			Assert.Single(lines, "[scene] NovelScene");
			// sf. flags live on in the system data: the next boot takes the second branch.
			lines = Demo("");
			Index(lines, "Welcome back. This is your second visit.");
		}

		[Fact]
		public void Flow_ScriptMacroWithDefaultsAndElse()
		{
			Home();
			var lines = Play(Script(
				"[macro name=say]\n[setspeaker name=%who|Bob ]\n[endmacro]\n" +
				"[eval exp=\"f.n=3\"]\n[if exp=\"f.n<2\"]\nsmall[p][cm]\n[elsif exp=\"f.n==2\"]\ntwo[p][cm]\n[else]\nbig[p][cm]\n[endif]\n" +
				"[say]\nHi.[p][cm]\n[say who=Eve]\nHello.[p][cm]\n"), "", "");
			Assert.Contains("big", lines);
			Assert.DoesNotContain("small", lines);
			Index(lines, "Bob: Hi.");
			Index(lines, "Eve: Hello.");
		}

		[Fact]
		public void Sound_BgmChangesAndSeReachSoundManager()
		{
			Home();
			var lines = Demo("", "", "", "", "", "", "", "", "", "down", "");
			Assert.Equal(new[] { "[bgm] Twilight", "[bgm] Desolate" }, Bgm(lines));
			// [playse storage=click buf=1 loop=true] on the river road.
			Index(lines, "The river murmurs beside the path.");
			Assert.Contains(SoundManager.Instance.GetComponents<AudioSource>(), s => s.isPlaying && s.loop && s.clip.name == "click");
			lines = Demo("", "", "", "", "", "", "", "", "", "down", "", "", "", "", "", "", "", "");
			Assert.Equal(new[] { "[bgm] Twilight", "[bgm] Desolate", "[bgm] (none)", "[bgm] SCM1", "[bgm] (none)", "[bgm] 5-7 Days in Sunshine (Cornfield Love)" }, Bgm(lines));
		}

		// The BGM changes from the novel scene on (the title's before it).
		static string[] Bgm(List<string> lines)
		{
			return lines.Skip(Index(lines, "[scene] NovelScene")).Where(l => l.StartsWith("[bgm]")).ToArray();
		}

		[Fact]
		public void Images_CharactersTransitionsQuakeAndPetals()
		{
			Home();
			var lines = Demo("", "", "", "", "", "", "", "", "", "down", "down", "", "", "", "", "", "", "", "");
			var images = lines.Where(l => l.StartsWith("[images]")).ToArray();
			Assert.Equal(new[] {
				"[images] bg_room",
				"[images] bg_room, alice_a01, alice_f01",
				"[images] bg_room, alice_a02, alice_f02",
				"[images] bg_room, alice_a02, alice_f02, item_letter",
				"[images] bg_room, alice_a02, alice_f02",
				"[images] bg_street, alice_a02, alice_f02",
				"[images] bg_street",
			}, images);
			Assert.Equal(2, lines.Count(l => l == "[quake]"));
			Assert.True(Index(lines, "[petals falling]") < Index(lines, "[petals gone]"));
		}

		[Fact]
		public void Backlog_B_ShowsTheEarlierLines()
		{
			Home();
			var lines = Demo("", "", "b", "b");
			int log = Index(lines, "[backlog]");
			Assert.Equal(new[] { "  Welcome to the demo. This is your first visit.", "  - Alice -", "  Hello! I am Alice. I will show you around." },
				lines.Skip(log + 1).Take(3).ToArray());
			Assert.True(Index(lines, "[backlog closed]") > log);
		}

		[Fact]
		public void Auto_Y_TurnsThePagesUntilTheChoice()
		{
			Home();
			var lines = Demo("", "y");
			Index(lines, "[auto]");
			Index(lines, "A letter lies on the table.");
			Index(lines, "[choice]");
		}

		[Fact]
		public void Skip_T_PassesReadTextOnly()
		{
			Home();
			// On unread text T only turns skip on: the page waits.
			var lines = Demo("t");
			Assert.Equal("[skip]", lines.Last(l => l != ""));
			// Read to the end (the read labels are saved with the system data), then T on the next boot
			// runs through the read text up to the choice.
			Demo("", "", "", "", "", "", "", "", "", "down", "", "", "", "", "", "", "", "");
			lines = Demo("t");
			int skip = Index(lines, "[skip]");
			Assert.True(Index(lines, "A letter lies on the table.") > skip);
			Assert.True(Index(lines, "[choice]") > skip);
		}

		[Fact]
		public void Escape_HidesTheWindowAndEnterShowsIt()
		{
			Home();
			var lines = Demo("", "escape", "");
			int hidden = Index(lines, "(message window hidden)");
			Assert.Equal("(message window shown)", lines[hidden + 1]);
			// Enter only brought the window back: the page did not move on.
			Assert.Equal("Alice: Hello! I am Alice.", lines.Last(l => l.StartsWith("Alice") || l.StartsWith("Welcome")));
		}

		[Fact]
		public void PauseMenu_S_OpensAndCloses()
		{
			Home();
			// Closed once with Escape, once with its Close item; then Enter goes on with the story.
			var lines = Demo("", "s", "escape", "s", "down", "down", "down", "down", "down", "down", "", "");
			Assert.Equal(2, lines.Count(l => l == "[pause menu] Save | Load | Options | Backlog | Return to Title | Close"));
			Assert.Equal(2, lines.Count(l => l == "[pause menu closed]"));
			Assert.Equal("[pause menu closed]", lines[Index(lines, "> Close") + 1]);
			Assert.Equal("  I will show you around.", lines.Last(l => l != ""));
		}

		[Fact]
		public void Achievement_ReachesSteamThroughUserData()
		{
			Home();
			var lines = Play(Script("[set_achievement name=FIRST_STEP]\nDone.[p]\n"));
			Index(lines, "Done.");
			Index(lines, "[achievement] FIRST_STEP");
			Assert.Contains("FIRST_STEP", Steamworks.SteamUserStats.Achievements);
		}
	}
}
