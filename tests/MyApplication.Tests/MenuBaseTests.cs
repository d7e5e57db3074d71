using System;
using System.Collections.Generic;
using System.IO;
using MyApplication;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using Xunit;

namespace MyApplication.Tests
{
	public class MenuBaseTests
	{
		// What MyInput and the menus reach: the EventSystem and its input module (moves, submits),
		// UserData's flags, MyInput, SoundManager.
		static void BuildInput()
		{
			Environment.SetEnvironmentVariable("HOME", Directory.CreateTempSubdirectory("menus").FullName);
			var event_system = new GameObject("EventSystem");
			event_system.AddComponent<EventSystem>();
			event_system.AddComponent<PS4InputModule>();
			// the save data of an earlier test is cleared as a new run would have it
			new GameObject("ConsoleSaveManager").AddComponent<ConsoleSaveManager>();
			new GameObject("UserData").AddComponent<UserData>();
			new GameObject("MyInput").AddComponent(typeof(UserData).Assembly.GetType("MyInput"));
			new GameObject("SoundManager").AddComponent<SoundManager>();
		}

		static GameObject Child(GameObject parent, string name)
		{
			var obj = new GameObject(name);
			obj.transform.SetParent(parent.transform, false);
			return obj;
		}

		// A menu item: a MyButton with its label in a TextMeshProUGUI child.
		static void Item(GameObject menu, string name)
		{
			GameObject item = Child(menu, name);
			item.AddComponent<MyButton>();
			Child(item, "Text").AddComponent<TextMeshProUGUI>();
		}

		static void Key(string key)
		{
			StandIn.Engine.Press(key);
			StandIn.Engine.Frames(2);
		}

		[Theory]
		[InlineData("leftArrow", true)]
		[InlineData("rightArrow", false)]
		public void CommonDialog_QuestionIsAnsweredByArrowAndEnter(string arrow, bool is_left)
		{
			StandIn.Engine.Reset();
			BuildInput();
			var root = new GameObject("CommonDialog");
			root.AddComponent<CanvasGroup>();
			root.AddComponent<uTools.uTweenAlpha>();
			root.AddComponent<TweenDispControl>();
			var dialog = root.AddComponent<CommonDialog>();
			Child(root, "text").AddComponent<TextMeshProUGUI>();
			Item(root, "ButtonNo");		// item 0: the right-hand choice
			Item(root, "ButtonYes");	// item 1: the left-hand choice
			StandIn.Engine.Frame();

			dialog.StartCoroutine(CommonDialog.StartQuestionDialog("Go on?", "Go", "Stay"));
			StandIn.Engine.Frame();
			Assert.Equal("Go on?", root.transform.Find("text").GetComponent<TextMeshProUGUI>().text);
			Assert.Equal("Go", root.transform.Find("ButtonYes/Text").GetComponent<TextMeshProUGUI>().text);
			Assert.False(dialog.IsFinished);

			Key(arrow);
			Key("enter");

			Assert.True(dialog.IsFinished);
			Assert.Equal(is_left, CommonDialog.GetIsLeft());
			Assert.False(dialog.IsActive());
		}

		[Fact]
		public void SelectionMenu_SecondOfThreeChoicesIsPickedWithKeys()
		{
			StandIn.Engine.Reset();
			BuildInput();
			var root = new GameObject("SelectionMenu");
			root.AddComponent<CanvasGroup>().alpha = 0.0f;
			var menu = root.AddComponent<SelectionMenu>();
			for (int i = 0; i < 4; i++) Item(root, "Choice" + i);
			StandIn.Engine.Frame();

			menu.disp(3);
			menu.centering(100, 0);
			for (int i = 0; i < 3; i++) menu.settext(i, "choice " + i);
			menu.Deactivate(false);
			StandIn.Engine.Frame();
			Assert.True(menu.is_fade_moving());
			StandIn.Engine.Frames(30);
			Assert.False(menu.is_fade_moving());
			Assert.Equal(1.0f, root.GetComponent<CanvasGroup>().alpha);
			Assert.False(root.transform.Find("Choice3").gameObject.activeSelf);
			Assert.Equal(100.0f, root.transform.Find("Choice0").localPosition.y);

			menu.Activate(true);
			Key("downArrow");	// selects the first choice
			Key("downArrow");
			Assert.False(menu.IsDecided());
			Key("enter");

			Assert.True(menu.IsDecided());
			Assert.Equal(1, menu.LastSelected);

			menu.hide();
			StandIn.Engine.Frames(30);
			Assert.False(menu.is_fade_moving());
			Assert.False(root.transform.Find("Choice1").gameObject.activeSelf);
		}

		[Fact]
		public void SubMenuBase_EscapeCancelsUntilClearInputStateAndDispShowsCountItems()
		{
			StandIn.Engine.Reset();
			BuildInput();
			var root = new GameObject("PauseMenu");
			var menu = root.AddComponent<SubMenuBase>();
			for (int i = 0; i < 3; i++) Item(root, "Item" + i);
			StandIn.Engine.Frame();

			menu.disp(2);
			Assert.False(root.transform.Find("Item2").gameObject.activeSelf);
			Key("escape");
			Assert.True(menu.IsCanceled());
			Assert.False(menu.IsDecided());

			menu.ClearInputState();
			Assert.False(menu.IsCanceled());
			menu.hide();
			Key("escape");
			Assert.False(menu.IsCanceled());
			Assert.False(root.transform.Find("Item0").gameObject.activeSelf);
		}

		[Fact]
		public void FindChildObjectRecursive_FindsDeepChildDepthFirst()
		{
			StandIn.Engine.Reset();
			var root = new GameObject("Root");
			GameObject a = Child(root, "A");
			Child(a, "Leaf");
			GameObject b = Child(root, "B");
			GameObject c = Child(b, "C");
			GameObject target = Child(c, "Target");
			c.SetActive(false);

			Assert.Same(target, root.FindChildObjectRecursive("Target"));
			Assert.Same(target, TransformExtensions.FindChildObjectRecursive(b, "Target"));
			Assert.Null(a.FindChildObjectRecursive("Target"));
			Assert.Null(root.FindChildObjectRecursive("Root"));
		}

		// A MenuItemList of one column of two items, each with its "Text".
		static MenuItemList List(string name)
		{
			var root = new GameObject(name);
			for (int y = 0; y < 2; y++) Child(Child(root, "Item0_" + y), "Text").AddComponent<TextMeshProUGUI>();
			return root.AddComponent<MenuItemList>();
		}

		[Fact]
		public void MenuItemList_LosingFocusClearsTheSelectionWithoutScrolling()
		{
			StandIn.Engine.Reset();
			BuildInput();
			MenuItemList list = List("ListA");
			MenuItemList other = List("ListB");
			var scrolls = new List<MoveDirection>();
			list.SetScrollCallback(dir => scrolls.Add(dir));
			StandIn.Engine.Frame();

			list.Select();
			Key("downArrow");
			Assert.Equal(1, list.GetSelectY());
			other.Select();
			StandIn.Engine.Frame();
			Assert.Empty(scrolls);
			Assert.Equal(0, list.GetSelectY());	// the position is reset, no item shown selected
			Assert.Equal(Color.gray, list.GetItemObject(0, 0).transform.Find("Text").GetComponent<TextMeshProUGUI>().color);

			// focused again, it starts at the first item
			list.Select();
			StandIn.Engine.Frame();
			Assert.Empty(scrolls);
			Assert.Equal(0, list.GetSelectY());
			Assert.Equal(Color.white, list.GetItemObject(0, 0).transform.Find("Text").GetComponent<TextMeshProUGUI>().color);
		}

		[Fact]
		public void MenuItemList_SubmitDecidesOnlyTheFocusedList()
		{
			StandIn.Engine.Reset();
			BuildInput();
			var decided = new List<string>();
			foreach (string name in new[] { "ListA", "ListB" }) {
				MenuItemList list = List(name);
				list.SetNoPosReset();
				list.SetOnDecideCallback((x, y) => decided.Add(name));
			}
			StandIn.Engine.Frame();

			GameObject.Find("ListA").GetComponent<MenuItemList>().Select();
			Key("enter");
			Assert.Equal(new[] { "ListA" }, decided);
		}
	}
}
