using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using MyApplication.Event;
using UnityEngine;
using Xunit;

namespace MyApplication.Tests
{
	// The parser's line rules live in private members (getParam, ParseLine, OnChangeScript and the
	// macro expansion in MacroCommand.preload); no public member reaches them without a whole novel
	// scene, so they are called by name here.
	public class ParserRulesTests
	{
		const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
		static readonly Type P = typeof(EventScriptParser);
		static readonly Type CommandBase = P.GetNestedType("CommandBase", BindingFlags.NonPublic);

		static object Invoke(object target, Type type, string method, object[] args)
		{
			try { return type.GetMethod(method, All).Invoke(target, args); }
			catch (TargetInvocationException e) { throw e.InnerException; }
		}
		static object Field(object target, string name) { return target.GetType().GetField(name, All).GetValue(target); }

		static EventScriptParser NewParser()
		{
			StandIn.Engine.Reset();
			return new GameObject("EventScript").AddComponent<EventScriptParser>();
		}

		// Feeds the lines to ParseLine (with macro preloading, as the reader does) and returns the queued commands.
		static List<object> Parse(EventScriptParser parser, string script)
		{
			object queue = Activator.CreateInstance(typeof(Queue<>).MakeGenericType(CommandBase));
			object[] args = { null, queue, false, 0, true };
			foreach (string line in script.Split('\n')) {
				args[0] = line;
				Invoke(parser, P, "ParseLine", args);
			}
			return ((IEnumerable)queue).Cast<object>().ToList();
		}

		// "Name(its non-empty string fields)" for a command, e.g. Jump(*a) or Message(Hello).
		static string Describe(object command)
		{
			var values = command.GetType().GetFields(All).Where(f => !f.IsStatic && f.FieldType == typeof(string))
				.Select(f => (string)f.GetValue(command)).Where(v => !string.IsNullOrEmpty(v));
			string name = command.GetType().Name.Replace("Command", "");
			return values.Any() ? name + "(" + string.Join(",", values) + ")" : name;
		}
		static string Describe(IEnumerable commands) { return string.Join(" | ", commands.Cast<object>().Select(Describe)); }

		// What a macro call expanded into.
		static string Expansion(object macroCall) { return Describe((IEnumerable)Field(macroCall, "command_list")); }

		static string Param(string tag, string name, bool clearSpace) { return (string)Invoke(null, P, "getParam", new object[] { tag, name, clearSpace }); }

		[Theory]
		[InlineData("jump target=*a storage=b.ks", "storage", true, "b.ks")]
		[InlineData("jump target = *a", "target", true, "*a")]
		[InlineData("jump target=*a", "storage", true, "")]
		[InlineData("c text=\"a b\"", "text", true, "ab")]
		[InlineData("c text=\"a b\"", "text", false, "a b")]
		[InlineData("eval exp=\"f.a == 1\"", "exp", true, "f.a==1")]
		[InlineData("ch text=\"\" x=1", "x", true, "1")]
		public void GetParam_NamesValuesAndQuotes(string tag, string name, bool clearSpace, string expected)
		{
			NewParser();
			Assert.Equal(expected, Param(tag, name, clearSpace));
		}

		[Fact]
		public void TypedParams_KeepTheirDefault_WhenAbsentOrMalformed()
		{
			NewParser();
			object command = Activator.CreateInstance(CommandBase, true);
			object[] n = { 5, "wait time=abc", "time" };
			Invoke(command, CommandBase, "getParamInt", n);
			object[] n2 = { 5, "wait time=30", "time" };
			Invoke(command, CommandBase, "getParamInt", n2);
			object[] b = { true, "x mes=false", "mes" }, b2 = { false, "x mes=1", "mes" }, b3 = { false, "x", "mes" };
			foreach (object[] a in new[] { b, b2, b3 }) Invoke(command, CommandBase, "getParamBool", a);

			Assert.Equal((5, 30), ((int)n[0], (int)n2[0]));
			Assert.Equal((false, true, false), ((bool)b[0], (bool)b2[0], (bool)b3[0]));
		}

		[Theory]
		[InlineData("Hello[l]World[r]", "Message(Hello) | WaitClick | Message(World) | LineBreak")]
		[InlineData("A[r]B", "Message(A) | LineBreak | Message(B)")]
		[InlineData("[JUMP target=*a][ jump\ttarget=*b]", "Jump(*a) | Jump(*b)")]
		[InlineData("[ch text=\"a [b] c\"]x", "Message(a[b]c) | Message(x)")]
		[InlineData("[nosuchtag x=1]", "")]
		[InlineData("Hi// a comment [p]", "Message(Hi)")]
		[InlineData("Hi[del]gone[p]", "Message(Hi)")]
		[InlineData("; a comment [p]", "")]
		[InlineData("\t;a comment [p]", "")]
		[InlineData("a;b", "Message(a;b)")]
		[InlineData("@jump target=*a", "")]
		[InlineData("*start[p]", "CheckPoint(*start[p])")]
		[InlineData("@iscript\n[p]\n@endscript\nafter", "Message(after)")]
		[InlineData("[hc]Hi[/hc]", "HcBegin | Message(Hi) | HcEnd")]
		public void Lines_SplitIntoTextAndTags_WithCommentsAndLabels(string script, string expected)
		{
			EventScriptParser parser = NewParser();
			Assert.Equal(expected, Describe(Parse(parser, script)));
		}

		[Fact]
		public void Labels_MapToTheirFirstLineIndex()
		{
			EventScriptParser parser = NewParser();
			Invoke(parser, P, "OnChangeScript", new object[] { new TextAsset("text\n*a\nmore\n*b\n *c\n*a") });
			var labels = (Dictionary<string, int>)Field(parser, "jump_target_list");
			Assert.Equal(new Dictionary<string, int> { { "*a", 1 }, { "*b", 3 } }, labels);
		}

		[Theory]
		[InlineData("[say text=Hi]", "SetSpeaker(Nobody) | Message(Hi)")]
		[InlineData("[say text=Yo who=Ann]", "SetSpeaker(Ann) | Message(Yo)")]
		public void MacroCall_FillsItsParameters_OrTheirDefaults(string call, string expected)
		{
			EventScriptParser parser = NewParser();
			List<object> commands = Parse(parser, "[macro name=say]\n[setspeaker name=%who|Nobody ][ch text=%text]\n[endmacro]\n" + call);
			Assert.Equal("Macro", Describe(commands.Single()).Split('(')[0]);
			Assert.Equal(expected, Expansion(commands[0]));
		}

		[Fact]
		public void MacroCall_WithoutAParameterThatHasNoDefault_Warns()
		{
			EventScriptParser parser = NewParser();
			Parse(parser, "[macro name=say][ch text=%text][endmacro]\n[say]");
			Assert.Contains(StandIn.Engine.Log, l => l.Contains("arg[text] is empty"));
		}

		[Fact]
		public void MacroCall_BareWords_SetMpFlags_ForThatCallOnly()
		{
			EventScriptParser parser = NewParser();
			var vars = (Dictionary<string, int>)Field(parser, "value_list");
			Parse(parser, "[macro name=m][ch text=x][endmacro]\n[m loud]");
			Assert.Equal(1, vars["mp.loud"]);
			Parse(parser, "[m quiet]");
			Assert.False(vars.ContainsKey("mp.loud"));
			Assert.Equal(1, vars["mp.quiet"]);
		}

		[Fact]
		public void MacroCall_DefaultRightBeforeTheBracket_GivesWayToTheCallersValue()
		{
			EventScriptParser parser = NewParser();
			List<object> commands = Parse(parser, "[macro name=say][setspeaker name=%who|Nobody][ch text=%text][endmacro]\n[say text=Hi who=Ann]\n[say text=Yo]");
			Assert.Equal("SetSpeaker(Ann) | Message(Hi)", Expansion(commands[0]));
			Assert.Equal("SetSpeaker(Nobody) | Message(Yo)", Expansion(commands[1]));
		}

		[Fact]
		public void Motion_AZeroTimeFirstStep_IsItsValueAtTimeZero()
		{
			NewParser();
			var motion = new LayerMotionData();
			motion.Init("hop", "", "(10,0,0),(30,150,0)", 1, -1, -1);
			Assert.Equal(10f, motion.GetPosition(0f).y);
		}

		// Plays the script as the start script through the player, pressing the keys ("" is Enter).
		static Player.Session Play(string script, params string[] keys)
		{
			Player.Session session = MenuScreenBuilder.PlayScript(script, TextWriter.Null);
			foreach (string key in keys) Assert.True(session.Key(key), key);
			return session;
		}

		static GammaShader Gamma(int layer) { return NovelUtil.GetStillObject(layer, "fore").GetComponent<GammaShader>(); }

		[Fact]
		public void CharErase_OfSeveralNames_PassesOverAnUnknownOne()
		{
			Player.Session session = Play("[image storage=bg_room layer=base page=fore]\n[alice storage=\"a01 f01\" posx=center]\nA.[p][cm]\n" +
				"[char_erase name=\"bob alice\"]\nB.[p][cm]\n[s]\n", "");
			var lines = session.View.Lines.ToList();
			Assert.Equal("[images] bg_room", lines.Take(lines.IndexOf("B.")).Last(l => l.StartsWith("[images]")));
		}

		[Fact]
		public void CharDisp_NamingAnUnregisteredCharacter_GoesOn()
		{
			Player.Session session = Play("[alice storage=\"a01 f01\" posx=center popupchars=bob]\n[char_motion_start name=bob motion=hop]\nA.[p][cm]\n[s]\n");
			Assert.Contains("A.", session.View.Lines);
		}

		[Fact]
		public void ImageGamma_ChangesOnAnImageThatHasIt_AndComesBackAfterTheDefault()
		{
			Play("[image storage=bg_room layer=base page=fore rgamma=0.5]\nA.[p][cm]\n[image storage=bg_room layer=base page=fore rgamma=0.8]\nB.[p][cm]\n" +
				"[image storage=bg_room layer=base page=fore]\n[image storage=bg_room layer=base page=fore ggamma=0.6]\nC.[p][cm]\n[s]\n", "");
			Assert.Equal(new Vector3(0.8f, 1f, 1f), Gamma(-1).gamma);
			MenuScreenBuilder.Key("enter");
			StandIn.Engine.Frames(60);
			GammaShader shader = Gamma(-1);
			Assert.True(shader.enabled);
			Assert.Same(NovelUtil.GetStillObject(-1, "fore").GetComponent<UnityEngine.UI.Image>().material, shader.mat);
			Assert.Equal(new Vector3(1f, 0.6f, 1f), shader.gamma);
		}

		[Fact]
		public void QuickLoad_RestoresEachImagesGamma_AndNoneWhereThereWasNone()
		{
			Player.Session session = Play("*start\n[image storage=bg_room layer=base page=fore rgamma=0.5]\n[image storage=item_letter layer=1 page=fore]\n*one\nOne.[p][cm]\n[s]\n",
				"space", "", "ctrl", "left", "");
			StandIn.Engine.Frames(300);
			Assert.Equal(2, StandIn.Engine.LoadedScenes.FindAll(n => n == "NovelScene").Count);
			Assert.Equal(new Vector3(0.5f, 1f, 1f), Gamma(-1).gamma);
			Assert.Null(Gamma(1));
		}
	}
}
