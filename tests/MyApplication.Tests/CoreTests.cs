using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using uTools;
using Xunit;

namespace MyApplication.Tests
{
	public class CoreTests
	{
		// EvalFunction is internal to MyApplication: its public static methods are reached by name.
		static readonly Type Eval = typeof(BinarySerializer).Assembly.GetType("EvalFunction", true);

		static object Call(string method, params object[] args)
		{
			try { return Eval.GetMethod(method).Invoke(null, args); }
			catch (TargetInvocationException e) { throw e.InnerException; }
		}
		static int EvalInt(string exp, Dictionary<string, int> vars = null) { return (int)Call("EvalInt", exp, vars ?? new Dictionary<string, int>()); }
		static bool EvalBoolean(string exp, Dictionary<string, int> vars = null) { return (bool)Call("EvalBoolean", exp, vars ?? new Dictionary<string, int>()); }

		// ---- BinarySerializer ----

		[Theory]
		[InlineData(false)]	// from a byte array
		[InlineData(true)]	// from a virtual file, read through a stream
		public void Binary_SaveThenLoad_RoundTripsEveryType_AndTheVersionCode(bool fromVirtualFile)
		{
			StandIn.Engine.Reset();
			int i = -42; float f = 1.5f; bool b = true; string s = "héllo"; string empty = "";
			var set = new HashSet<int> { 3, 7, 11 };
			Vector2 v2 = new Vector2(1, 2); Vector3 v3 = new Vector3(3, 4, 5); Vector4 v4 = new Vector4(6, 7, 8, 9);
			var save = new BinarySerializer();
			save.BeginSave(12);
			save.Serialize(ref i); save.Serialize(ref f); save.Serialize(ref b); save.Serialize(ref s); save.Serialize(ref empty);
			save.Serialize(ref set); save.Serialize(ref v2); save.Serialize(ref v3); save.Serialize(ref v4);
			save.EndSave(out byte[] bytes);

			var load = new BinarySerializer();
			if (fromVirtualFile) {
				ConsoleSaveManager.WriteVirtualFileData("test/sys_save", bytes);
				Assert.True(load.BeginLoad("test/sys_save"));
			}
			else Assert.True(load.BeginLoad(ref bytes));
			int i2 = 0; float f2 = 0; bool b2 = false; string s2 = null, empty2 = null;
			var set2 = new HashSet<int> { 99 };
			Vector2 w2 = default; Vector3 w3 = default; Vector4 w4 = default;
			load.Serialize(ref i2); load.Serialize(ref f2); load.Serialize(ref b2); load.Serialize(ref s2); load.Serialize(ref empty2);
			load.Serialize(ref set2); load.Serialize(ref w2); load.Serialize(ref w3); load.Serialize(ref w4);
			load.EndLoad();
			ConsoleSaveManager.systemSaveData = null;

			Assert.Equal(12, load.VersionCode);
			Assert.Equal((i, f, b, s, empty), (i2, f2, b2, s2, empty2));
			Assert.Equal(set, set2);
			Assert.Equal((v2, v3, v4), (w2, w3, w4));
		}

		[Fact]
		public void Binary_Header_IsTheLengthPrefixedWordVersion_ThenTheCode()
		{
			StandIn.Engine.Reset();
			var save = new BinarySerializer();
			save.BeginSave(7001);
			save.EndSave(out byte[] bytes);

			Assert.Equal(15, bytes.Length);
			Assert.Equal(7, BitConverter.ToInt32(bytes, 0));
			Assert.Equal("version", Encoding.UTF8.GetString(bytes, 4, 7));
			Assert.Equal(7001, BitConverter.ToInt32(bytes, 11));
		}

		[Fact]
		public void Binary_AnInstanceThatLoadedFromMemory_SavesAndLoadsAFileAgain()
		{
			StandIn.Engine.Reset();
			var first = new BinarySerializer();
			first.BeginSave(3);
			int five = 5;
			first.Serialize(ref five);
			first.EndSave(out byte[] memory);

			var bin = new BinarySerializer();
			int read = 0;
			Assert.True(bin.BeginLoad(ref memory));
			bin.Serialize(ref read);
			bin.EndLoad();
			bin.BeginSave(4);
			int six = 6;
			bin.Serialize(ref six);
			bin.EndSave(out byte[] saved);
			Assert.Equal(19, saved.Length);

			ConsoleSaveManager.WriteVirtualFileData("test/sys_save", saved);
			Assert.True(bin.BeginLoad(ref memory));
			Assert.True(bin.BeginLoad("test/sys_save"));
			bin.Serialize(ref read);
			bin.EndLoad();
			ConsoleSaveManager.systemSaveData = null;
			Assert.Equal((4, 6), (bin.VersionCode, read));
		}

		[Fact]
		public void EventScriptSaveData_BeginSave_WritesTheCurrentVersion()
		{
			StandIn.Engine.Reset();
			var save = new EventScriptSaveData();
			save.BeginSave(3);
			save.EndSave(out byte[] bytes);

			var load = new BinarySerializer();
			Assert.True(load.BeginLoad(ref bytes));
			Assert.Equal(EventScriptSaveData.CURRENT_VERSION, load.VersionCode);
		}

		[Fact]
		public void Binary_LoadOfAMissingVirtualFile_Fails()
		{
			StandIn.Engine.Reset();
			ConsoleSaveManager.systemSaveData = null;
			Assert.False(new BinarySerializer().BeginLoad("test/sys_save"));
		}

		// ---- CsvParser ----

		[Fact]
		public void Csv_QuotedCommas_StayInTheirField()
		{
			StandIn.Engine.Reset();
			var csv = new CsvParser(new TextAsset("1,\"Hello, world\",x\n2,\"a,b,c\",\"\""));
			Assert.Equal(new[] { "Hello, world", "x", "a,b,c", "" },
				new[] { csv.getValue(0, 1), csv.getValue(0, 2), csv.getValue(1, 1), csv.getValue(1, 2) });
			Assert.Equal(3, csv.getColNum());
		}

		[Fact]
		public void LanguageData_DecimalsReadAlikeWhereTheCultureWritesAComma()
		{
			StandIn.Engine.Reset();
			CultureInfo culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				var languages = new GameObject("Languages");
				languages.SetActive(false);
				string row = ",movie_fullHD,18.5,1.25,-2.5,50.5\n";
				languages.AddComponent<LanguageDataManager>().csv_files = new[] { new TextAsset(
					"name,language_tag,movie_dir_name,ruby_font_size,ruby_y_offset,backlog_line_spacing,backlog_oneline_height\n" +
					"Japanese,jp" + row + "English,en" + row) { name = "LanguageData" } };
				languages.SetActive(true);
				MenuScreenBuilder.Boot();
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
			LanguageDataManager data = LanguageDataManager.Instance;
			Assert.Equal((18.5f, 1.25f, -2.5f, 50.5f), (data.GetRubyFontSize(), data.GetRubyYOffset(), data.GetBackLogLineSpacing(), data.GetBackLogOneLineHeight()));
		}

		[Fact]
		public void Csv_ShortLines_AreSkippedOrReadAsEmptyCells()
		{
			StandIn.Engine.Reset();
			// lines of 0 or 1 characters are not rows; a short row reads "" past its end
			var csv = new CsvParser(new TextAsset("id,name,flag\r\n\r\nx\r\n7,Ann\r\n"));
			Assert.Equal(2, csv.getRowNum());
			Assert.Equal("Ann", csv.getValue(1, 1));
			Assert.Equal(7, csv.getValueAsInt(1, 0));
			Assert.Equal("", csv.getValue(1, 2));
		}

		// ---- EvalFunction ----

		[Theory]
		[InlineData("1+2*3", 7)]
		[InlineData("2*3-4/2", 4)]
		[InlineData("10-4-3", 3)]
		[InlineData("(1+2)*3", 9)]
		[InlineData("7/2", 3)]
		[InlineData(" 2 + 2 ", 4)]
		[InlineData("-5", -5)]
		[InlineData("(2>1)+2", 3)]	// a bracketed comparison counts as 1 or 0
		[InlineData("((1+2)*3)", 9)]
		[InlineData("(2*(1+2))-(4/(1+1))", 4)]
		public void EvalInt_Operators_AndPrecedence(string exp, int expected)
		{
			StandIn.Engine.Reset();
			Assert.Equal(expected, EvalInt(exp));
		}

		[Theory]
		[InlineData("3>2", true)]
		[InlineData("2>=3", false)]
		[InlineData("2<=2", true)]
		[InlineData("2<1", false)]
		[InlineData("1+1==2", true)]
		[InlineData("1!=1", false)]
		[InlineData("(1+1)*2==4", true)]
		[InlineData("((1+1)*2)==4", true)]
		[InlineData("1>2||2>1", true)]
		[InlineData("1<2&&3>4", false)]
		[InlineData("1<2||1>2&&1>2", false)]	// no precedence: read left to right
		[InlineData("True", true)]
		[InlineData("false", false)]
		public void EvalBoolean_Comparisons_AndLogic(string exp, bool expected)
		{
			StandIn.Engine.Reset();
			Assert.Equal(expected, EvalBoolean(exp));
		}

		[Fact]
		public void Eval_Variables_ResolveByTheirFullName_UnknownIsZeroWithAWarning()
		{
			StandIn.Engine.Reset();
			var vars = new Dictionary<string, int> { { "f.a", 5 }, { "sf.b", 2 } };
			Assert.Equal(11, EvalInt("f.a*sf.b+1", vars));
			Assert.True(EvalBoolean("sf.b", vars));
			Assert.True(EvalBoolean("(f.a+1)>5", vars));

			Assert.Equal(1, EvalInt("f.none+1", vars));
			Assert.False(EvalBoolean("sf.gone", vars));
			Assert.Contains(StandIn.Engine.Log, l => l.Contains("f.none"));
			Assert.Contains(StandIn.Engine.Log, l => l.Contains("sf.gone"));
		}

		[Fact]
		public void EvalSubstitute_StoresTheValue_OrTheComparisonAsOneOrZero_AndReportsIt()
		{
			StandIn.Engine.Reset();
			var vars = new Dictionary<string, int> { { "f.a", 5 } };
			var changed = new List<string>();
			Action<string, int> onChanged = (name, value) => changed.Add(name + "=" + value);

			Call("EvalSubstitute", "f.c = f.a+1", vars, onChanged);
			Call("EvalSubstitute", "sf.ok=f.a==5", vars, onChanged);
			Call("EvalSubstitute", "f.a=f.a*2", vars, onChanged);

			Assert.Equal(new[] { "f.c=6", "sf.ok=1", "f.a=10" }, changed);
			Assert.Equal((6, 1, 10), (vars["f.c"], vars["sf.ok"], vars["f.a"]));
		}

		// ---- CoroutineStateMachine, StateMachine ----

		class StateRunner : CoroutineStateMachine
		{
			public List<string> log = new List<string>();
			public void Go(string name, int frames) { SetNextState(Run(name, frames)); }
			IEnumerator Run(string name, int frames)
			{
				log.Add(name + " starts");
				for (int i = 0; i < frames; i++) yield return null;
				log.Add(name + " ends");
			}
		}

		[Fact]
		public void CoroutineStateMachine_StartsANextStateWhenTheCurrentOneEnds()
		{
			StandIn.Engine.Reset();
			var runner = new GameObject("Runner").AddComponent<StateRunner>();
			runner.Go("a", 3);
			runner.Go("b", 1);
			Assert.Equal(new[] { "a starts" }, runner.log);
			StandIn.Engine.Frames(10);
			Assert.Equal(new[] { "a starts", "a ends", "b starts", "b ends" }, runner.log);
		}

		static IEnumerator WaitFrames(int frames)
		{
			for (int i = 0; i < frames; i++) yield return null;
		}

		[Fact]
		public void StateMachine_ReenteredState_WaitsForItsNewEnter_NotTheOldOne()
		{
			StandIn.Engine.Reset();
			var machine = new StateMachine<int>(new GameObject("Host").AddComponent<StateRunner>());
			int updates = 0;
			machine.Add(0, () => WaitFrames(10), () => updates++);
			machine.Add(1);
			Action frame = () => { StandIn.Engine.Frame(); machine.Update(); };

			machine.SetNextState(0);
			machine.Update();
			for (int i = 0; i < 5; i++) frame();
			machine.SetNextState(1);
			machine.Update();
			machine.SetNextState(0);
			machine.Update();	// its first enter still runs
			for (int i = 0; i < 8; i++) frame();
			Assert.Equal(0, updates);
			for (int i = 0; i < 5; i++) frame();
			Assert.True(updates > 0);
		}

		// ---- PS4InputModule, VectorExtensions, uDragObject, ES2_RawTexture2D ----

		// The gamepad button a UI action reads (the stand-in keeps bindings internal).
		static string GamepadButton(PS4InputModule module, string action)
		{
			InputAction a = module.actionsAsset.FindAction(action);
			var bindings = (IList)a.GetType().GetField("bindings", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(a);
			foreach (InputBinding b in bindings)
				if (b.path.StartsWith("<Gamepad>")) return b.overridePath ?? b.path;
			return null;
		}

		[Fact]
		public void PS4InputModule_SwapExchangesTheSubmitAndCancelButtons()
		{
			StandIn.Engine.Reset();
			var module = new GameObject("EventSystem").AddComponent<PS4InputModule>();
			module.SetSubmitSwapFlag(true);
			Assert.Equal(("<Gamepad>/buttonSouth", "<Gamepad>/buttonEast"), (GamepadButton(module, "UI/Submit"), GamepadButton(module, "UI/Cancel")));
			module.SetSubmitSwapFlag(false);
			Assert.Equal(("<Gamepad>/buttonEast", "<Gamepad>/buttonSouth"), (GamepadButton(module, "UI/Submit"), GamepadButton(module, "UI/Cancel")));
		}

		[Fact]
		public void VectorExtensions_ChangeTheCallersValue()
		{
			StandIn.Engine.Reset();
			Vector3 v = new Vector3(1, 2, 3);
			v.SetX(4);
			v.AddY(5);
			v.AddZ(-1);
			Assert.Equal(new Vector3(4, 7, 2), v);
			Color c = new Color(0.1f, 0.2f, 0.3f, 1f);
			c.SetR(0.5f);
			c.SetA(0f);
			Assert.Equal(new Color(0.5f, 0.2f, 0.3f, 0f), c);
		}

		[Fact]
		public void DragObject_MovesItsTarget_NotTheHandle()
		{
			StandIn.Engine.Reset();
			var window = new GameObject("Window");
			var handle = new GameObject("Handle");
			handle.transform.SetParent(window.transform, false);
			var drag = handle.AddComponent<uDragObject>();
			drag.target = window.GetComponent<RectTransform>();
			window.transform.localPosition = new Vector3(10, 0, 0);

			drag.OnDrag(new PointerEventData(null) { delta = new Vector2(5, 3) });
			StandIn.Engine.Frames(5);
			Assert.Equal(new Vector3(15, 3, 0), window.transform.localPosition);
			Assert.Equal(Vector3.zero, handle.transform.localPosition);
		}

		[Fact]
		public void RawTexture2D_WriteThenRead_KeepsSizeFormatAndPixels()
		{
			StandIn.Engine.Reset();
			var texture = new Texture2D(2, 3, TextureFormat.RGB24, false);
			var pixels = new Color[6];
			for (int i = 0; i < 6; i++) pixels[i] = new Color(i / 5f, 1f - i / 5f, 0f, 1f);
			texture.SetPixels(pixels);
			ES2Writer writer = ES2Writer.Create(new ES2Settings());
			writer.Write(texture, "texture");
			writer.Save();

			var read = ES2Reader.Create(writer.stream.ReadAllBytes(), new ES2Settings()).Read<Texture2D>("texture");
			Assert.Equal((2, 3, TextureFormat.RGB24), (read.width, read.height, read.format));
			Assert.Equal(texture.GetPixels(), read.GetPixels());
		}
	}
}
