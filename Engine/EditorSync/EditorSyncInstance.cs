/*
 * Reads the editor sync settings through DoesExist, a replaceable lookup that returns null until
 * assigned, and names GameObjects by their parent path.
 */
using System;
using UnityEngine;

namespace Zallalin.Engine.EditorSync
{
	public static class EditorSyncInstance
	{
		public const string ConfigKey = "zallalinEditor";

		public static Func<bool, ZallalinEditorSync> DoesExist = apply => null;

		public static void GetConfig(out bool enabled, out bool components, out bool materials, out bool sceneCamera)
		{
			var inst = DoesExist(false);
			// All four flags are false when there is no instance or it is disabled.
			enabled = inst && inst.enabled;
			components = enabled && inst.components;
			materials = enabled && inst.materials;
			sceneCamera = enabled && inst.sceneCamera;
		}
	}

	public static class GameObjectExtensions
	{
		public static string FullName(this GameObject gameObject)
		{
			var name = gameObject.name;
			// 'Cam' under 'Rig' under 'World' gives 'World/Rig/Cam'.
			for (var parent = gameObject.transform.parent; parent; parent = parent.parent)
				name = parent.gameObject.name + "/" + name;
			return name;
		}
	}
}
