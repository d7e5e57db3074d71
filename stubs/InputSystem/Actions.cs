// Stand-in for the Input System's actions (UnityEngine.InputSystem): named actions in maps, each with
// bindings whose override paths can be set and removed. The actions trigger nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
	public struct InputBinding
	{
		public string path { get; set; }
		public string overridePath { get; set; }
	}

	public class InputAction
	{
		internal readonly string name;
		internal readonly List<InputBinding> bindings = new List<InputBinding>();

		internal InputAction(string name, params string[] paths)
		{
			this.name = name;
			foreach (string path in paths)
			{
				bindings.Add(new InputBinding { path = path });
			}
		}
	}

	public class InputActionAsset
	{
		readonly Dictionary<string, List<InputAction>> maps = new Dictionary<string, List<InputAction>>(StringComparer.OrdinalIgnoreCase);

		internal void Add(string map, InputAction action)
		{
			List<InputAction> actions;
			if (!maps.TryGetValue(map, out actions))
			{
				actions = new List<InputAction>();
				maps[map] = actions;
			}
			actions.Add(action);
		}

		/// <summary>Finds "Map/Action", or an action by name in any map; null when there is none.</summary>
		public InputAction FindAction(string actionNameOrId)
		{
			int slash = actionNameOrId.IndexOf('/');
			string mapName = slash < 0 ? null : actionNameOrId.Substring(0, slash);
			string actionName = actionNameOrId.Substring(slash + 1);
			foreach (KeyValuePair<string, List<InputAction>> map in maps)
			{
				if (mapName != null && !string.Equals(map.Key, mapName, StringComparison.OrdinalIgnoreCase))
				{
					continue;
				}
				foreach (InputAction action in map.Value)
				{
					if (string.Equals(action.name, actionName, StringComparison.OrdinalIgnoreCase))
					{
						return action;
					}
				}
			}
			return null;
		}
	}

	public static class InputActionRebindingExtensions
	{
		/// <summary>Sets the override path of every binding of the action whose path is the given binding's path.</summary>
		public static void ApplyBindingOverride(this InputAction action, InputBinding bindingOverride)
		{
			SetOverride(action, bindingOverride.path, bindingOverride.overridePath);
		}

		/// <summary>Clears the override of every binding of the action whose path is the given binding's path.</summary>
		public static void RemoveBindingOverride(this InputAction action, InputBinding bindingOverride)
		{
			SetOverride(action, bindingOverride.path, null);
		}

		static void SetOverride(InputAction action, string path, string overridePath)
		{
			for (int i = 0; i < action.bindings.Count; i++)
			{
				InputBinding binding = action.bindings[i];
				if (string.Equals(binding.path, path, StringComparison.OrdinalIgnoreCase))
				{
					binding.overridePath = overridePath;
					action.bindings[i] = binding;
				}
			}
		}
	}
}
