using System;
using System.Collections;
using System.Collections.Generic;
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
	}
}
