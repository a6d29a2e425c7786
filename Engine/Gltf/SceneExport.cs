// SceneExport is a plain stand-in for the exporter's glTF writer: no glTF is written, only scene.json
#nullable enable
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Zallalin.Engine.Core;
using Zallalin.Engine.EditorSync;
using Newtonsoft.Json;
using UnityEngine;

namespace Zallalin.Engine.Gltf
{
	/// <summary>
	/// Emitters get each exported component with its (name, value) field list and may append to or
	/// change it before it becomes that component's JSON object.
	/// </summary>
	public abstract class BaseAdditionalData
	{
		public abstract void GetAdditionalData(IExportContext context, object? instance, List<(object? component, object? additionalData)> additionalData);
	}

	internal static class SceneExport
	{
		public static void Export(ExportContext context)
		{
			var emitters = Builder.CreateInstances<BaseAdditionalData>();
			var scene = new Dictionary<string, Dictionary<string, List<object>>>();
			// Inactive GameObjects are exported too.
			foreach (var component in Object.FindObjectsByType<Component>(FindObjectsInactive.Include, FindObjectsSortMode.None))
			{
				// Takes public fields declared on the component's own class with primitive or
				// string types; inherited, enum and reference fields are left out.
				var data = component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
					.Where(field => field.FieldType.IsPrimitive || field.FieldType == typeof(string))
					.Select(field => ((object?)field.Name, field.GetValue(component))).ToList();
				foreach (var emitter in emitters)
					emitter.GetAdditionalData(context, component, data);
				// Grouped by hierarchy path, then type name, so two objects named 'Renderer'
				// append to one list.
				var name = component.gameObject.FullName();
				scene.TryAdd(name, new());
				scene[name].TryAdd(component.GetType().Name, new());
				// Duplicate names added by emitters make ToDictionary throw.
				scene[name][component.GetType().Name].Add(data.ToDictionary(pair => (string)pair.Item1!, pair => pair.Item2));
			}
			File.WriteAllText(Path.Combine(context.ProjectDirectory, "scene.json"), JsonConvert.SerializeObject(scene, Formatting.Indented));
		}
	}
}
