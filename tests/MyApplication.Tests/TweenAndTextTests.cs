using System.IO;
using MyApplication;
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
	}
}
