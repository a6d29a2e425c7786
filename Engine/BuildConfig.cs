/*
 * Gathers build configuration from every IBuildConfigProperty implementation found by reflection,
 * writes it as buildconfig.json in the project directory and returns it, alongside small helpers
 * for finding scene components and forming project paths. Each property is asked for its value by
 * project directory; MetaConfig and SceneSettings are located in the open scene by type.
 */
using System.Collections.Generic;
using System.IO;
using Zallalin.Engine.Core;
using Newtonsoft.Json;
using UnityEngine;

namespace Zallalin.Engine
{
	public interface IBuildConfigProperty
	{
		string Key { get; }
		object GetValue(string projectDirectory);
	}

	public static class BuildConfig
	{
		public static Dictionary<string, object> GetData(string projectDirectory)
		{
			var data = new Dictionary<string, object>();
			foreach (var property in Builder.CreateInstances<IBuildConfigProperty>())
			{
				var value = property.GetValue(projectDirectory);
				// Null leaves the key out; a later property with the same key overwrites an
				// earlier one.
				if (value != null) data[property.Key] = value;
			}
			File.WriteAllText(Path.Combine(projectDirectory, "buildconfig.json"), JsonConvert.SerializeObject(data, Formatting.Indented, new CopyTextureConverter()));
			return data;
		}
	}

	public class MetaConfig : MonoBehaviour
	{
		public string title;
		public string description;
		public Texture image;

		public static object Get(string projectDirectory)
		{
			var config = FindFirstObjectByType<MetaConfig>();
			// No MetaConfig in the scene gives null, so its entry is dropped.
			return config ? new { config.title, config.description, config.image } : null;
		}
	}

	public class SceneSettings : MonoBehaviour
	{
		public static SceneSettings GetSelectedSettings() => FindFirstObjectByType<SceneSettings>();
	}
}

namespace Zallalin.Engine.Core.References
{
	public static class AssetReferenceUtils
	{
		/// <summary>
		/// Only the file name is kept: 'Assets/Images/logo.png' gives 'assets/logo.png'.
		/// </summary>
		public static string GetPath(string assetPath) => "assets/" + Path.GetFileName(assetPath);

		public static string GetBaseUrl(this string projectDirectory) => new System.Uri(Path.GetFullPath(projectDirectory + "/")).AbsoluteUri;
	}
}

namespace Zallalin.Engine.Utils
{
	public static class PathUtils
	{
		public static DirectoryInfo GetZallalinModulesFolder(string projectDirectory)
		{
			if (string.IsNullOrEmpty(projectDirectory)) return null;
			return new DirectoryInfo(Path.Combine(projectDirectory, "node_modules", "@zallalin", "engine"));
		}
	}

	public static class ObjectUtils
	{
		public static void FindObjectsOfType<T>(List<T> list) where T : Object =>
			list.AddRange(Object.FindObjectsByType<T>(FindObjectsInactive.Exclude, FindObjectsSortMode.None));
	}
}
