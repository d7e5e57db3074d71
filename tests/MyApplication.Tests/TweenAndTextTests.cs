using System;
using System.IO;
using System.Linq;
using MyApplication;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using uTools;
using Xunit;

namespace MyApplication.Tests
{
	public class TweenAndTextTests
	{
		// ---- uTools tweens ----

		[Fact]
		public void ValueTweenRunsForwardThenBackOverFrames()
		{
			StandIn.Engine.Reset();
			var tween = new GameObject("Bar").AddComponent<uTweenValue>();
			tween.duration = 0.5f;

			tween.Play(PlayDirection.Forward);
			StandIn.Engine.Frames(15);
			Assert.Equal(0.5f, tween.value, 3);
			Assert.True(tween.enabled);
			StandIn.Engine.Frames(16);
			Assert.Equal(1f, tween.value, 3);
			Assert.False(tween.enabled);

			tween.Play(PlayDirection.Reverse);
			StandIn.Engine.Frames(6);
			Assert.Equal(0.8f, tween.value, 3);
			StandIn.Engine.Frames(30);
			Assert.Equal(0f, tween.value, 3);
			Assert.False(tween.enabled);
		}

		[Fact]
		public void PingPongAlphaTurnsAroundAndKeepsFadingTheGraphic()
		{
			StandIn.Engine.Reset();
			var obj = new GameObject("Glow");
			var image = obj.AddComponent<Image>();
			var tween = obj.AddComponent<uTweenAlpha>();
			tween.duration = 0.5f;
			tween.loopStyle = LoopStyle.PingPong;

			// Never played, but enabled: it runs forward, past 1 and back.
			StandIn.Engine.Frames(40);
			Assert.Equal(2f / 3f, tween.alpha, 2);
			StandIn.Engine.Frames(10);
			Assert.Equal(1f / 3f, tween.alpha, 2);
			Assert.Equal(1f / 3f, image.color.a, 2);
			Assert.True(tween.enabled);
		}

		[Fact]
		public void TweenDispControlStartsHiddenAndFadesInWhilePaused()
		{
			StandIn.Engine.Reset();
			var panel = new GameObject("PauseButton");
			var group = panel.AddComponent<CanvasGroup>();
			var tween = panel.AddComponent<uTweenAlpha>();
			tween.duration = 0.5f;
			var control = panel.AddComponent<TweenDispControl>();

			StandIn.Engine.Frame();
			Assert.Equal(0f, group.alpha, 3);
			Assert.False(control.is_moving());

			Time.timeScale = 0f;
			control.disp();
			StandIn.Engine.Frames(15);
			Assert.True(control.is_moving());
			Assert.Equal(0.5f, group.alpha, 2);
			StandIn.Engine.Frames(20);
			Assert.False(control.is_moving());
			Assert.Equal(1f, group.alpha, 3);
		}

		[Fact]
		public void PositionTweenWaitsForItsDelayThenMoves()
		{
			StandIn.Engine.Reset();
			var obj = new GameObject("Dragged");

			uTweenPosition.Begin(obj, Vector3.zero, new Vector3(10f, 0f, 0f), 0.5f, 0.25f);
			StandIn.Engine.Frames(10);
			Assert.Equal(0f, obj.transform.localPosition.x, 3);
			StandIn.Engine.Frames(20);
			Assert.InRange(obj.transform.localPosition.x, 4.5f, 5.5f);
			StandIn.Engine.Frames(20);
			Assert.Equal(10f, obj.transform.localPosition.x, 3);
		}

		// ---- msg file row ----

		static void BuildStrings(int languageIndex)
		{
			// the save data of an earlier test is cleared as a new run would have it
			new GameObject("ConsoleSaveManager").AddComponent<ConsoleSaveManager>();
			new GameObject("UserData").AddComponent<UserData>().LanguageIndex = languageIndex;
			var obj = new GameObject("NovelStringManager");
			obj.SetActive(false);
			var table = new TextAsset(File.ReadAllText(Path.Combine(StandIn.Engine.DataFolder, "NovelStringData.csv")));
			table.name = "NovelStringData";
			obj.AddComponent<NovelStringManager>().csv_files = new TextAsset[] { table };
			obj.SetActive(true);
		}

		[Fact]
		public void MsgReadsItsRowOfTheTable()
		{
			StandIn.Engine.Reset();
			BuildStrings((int)defs.LangIndex.EN);

			Assert.Equal("The letter was short, and unsigned.", SingletonMonoBehaviour<NovelStringManager>.Instance.GetString("NovelStringData", 1));
			Assert.Equal("I read it twice before I understood.", SingletonMonoBehaviour<NovelStringManager>.Instance.GetString("NovelStringData", 2));
		}

		[Fact]
		public void MsgFallsBackToEnglishWhereTheLanguageHasNoText()
		{
			StandIn.Engine.Reset();
			BuildStrings((int)defs.LangIndex.JP);

			Assert.Equal("I read it twice before I understood.", SingletonMonoBehaviour<NovelStringManager>.Instance.GetString("NovelStringData", 2));
		}

		// ---- message text (TextPutTMPro in the player's message window) ----

		[Theory]
		// colour at 0 and italic at 9: their close and reopen tags once took the same place in the order
		[InlineData("[font color=0xff8000]Some text[font italic=true]slanted and[font size=27] more.",
			"<color=#ff8000>Some text</color><color=#ff8000><i>slanted and</i></color><color=#ff8000><i><size=75> more.</size></i></color>", " more.</color></I></size>")]
		// italic turned on twice, then off: each reopened italic is closed again
		[InlineData("A [font italic=true]b [font italic=true]c [font italic=false]d.", "A <i>b c </i>d.", "</I></I>d.")]
		public void StyleChangesAreClosedAndReopenedInTheShownPage(string page, string shown, string end)
		{
			var output = new StringWriter();
			MenuScreenBuilder.PlayScript("[narr]\n" + page + "[p][cm]\nNext.[p][cm]\n", output);

			Assert.Contains(shown, output.ToString().Split(Environment.NewLine));
			Assert.DoesNotContain(StandIn.Engine.Log, l => l.StartsWith("Exception"));
			// nothing is left open at the end of the message
			Assert.EndsWith(end,
				GameObject.Find("MessageWindow").transform.Find("Text").GetComponent<TextMeshProUGUI>().text);
		}

		[Fact]
		public void RubyAfterAnInsertedLineBreakSitsOverTheSecondLine()
		{
			var output = new StringWriter();
			Player.Session session = MenuScreenBuilder.PlayScript("[narr]\nHi.[p][cm]\n[ruby text=x]first word [ruby text=y]second.[p][cm]\nEnd.[p][cm]\n", output);
			var text = GameObject.Find("MessageWindow").transform.Find("Text").GetComponent<TextMeshProUGUI>();
			text.GetComponent<RectTransform>().sizeDelta = new Vector2(text.fontSize * 5, 400);	// ten narrow characters a line
			session.Key("");

			Assert.Contains("  second.", output.ToString().Split(Environment.NewLine));	// the page broke before "second."
			Transform rubies = GameObject.Find("MessageWindow").transform.Find("Ruby");
			float line_height = text.fontSize * (1f + text.lineSpacing * 0.01f);
			Assert.Equal(line_height, rubies.GetChild(0).localPosition.y - rubies.GetChild(1).localPosition.y, 3);
		}

		[Fact]
		public void TextPutRunsFramesBeforeAnyText()
		{
			StandIn.Engine.Reset();
			new GameObject("UserData").AddComponent<UserData>();
			var obj = new GameObject("Text");
			obj.AddComponent<TextMeshProUGUI>();
			var put = obj.AddComponent<TextPutTMPro>();
			obj.AddComponent<HyphenationJpnTMPro>();

			StandIn.Engine.Frames(20);
			Assert.DoesNotContain(StandIn.Engine.Log, l => l.StartsWith("Exception"));
			Assert.True(put.IsTextPutEnd());
		}

		[Fact]
		public void TextPutClosesAndReopensStylesInNestedOrder()
		{
			StandIn.Engine.Reset();
			new GameObject("UserData").AddComponent<UserData>().LanguageIndex = (int)defs.LangIndex.EN;	// no line breaking
			var obj = new GameObject("Text");
			obj.AddComponent<Text>();
			var put = obj.AddComponent<TextPut>();
			obj.AddComponent<HyphenationJpn>();

			// colour at 0, italic at 9, then a size change
			put.SetColorInfo(new Color(1f, 0f, 0f));
			put.AddText("Some text");
			put.SetItalicInfo(true);
			put.AddText("slanted");
			put.SetSizeInfo(30);
			put.AddText(" more.");
			put.GenerateNewText();

			Assert.Equal("<color=#ff0000ff>Some text</color><color=#ff0000ff><I>slanted</I></color><color=#ff0000ff><I><size=30> more.</size></I></color>",
				obj.GetComponent<Text>().text);
		}
	}
}
