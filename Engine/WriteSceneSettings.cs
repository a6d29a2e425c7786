/*
 * Before the build starts, writes the selected scene settings to settings.json in the modules
 * folder as a settings object mapping each visible field name to its value. It does nothing on
 * other stages, when the folder is missing, or when no settings are selected, and it always
 * reports success.
 */
using System.IO;
using System.Threading.Tasks;
using Zallalin.Engine.Core;
using Zallalin.Engine.Interfaces;
using Zallalin.Engine.Utils;
using Newtonsoft.Json;
using UnityEditor;

namespace Zallalin.Engine
{
	internal class WriteSceneSettings: IBuildStageCallbacks
	{
		public Task<bool> OnBuild(BuildStage stage, ExportContext context)
		{
			if (stage != BuildStage.BeforeBuild) return Task.FromResult(true);
			var modulesDir = PathUtils.GetZallalinModulesFolder(context.ProjectDirectory);
			if (modulesDir == null || !modulesDir.Exists)
			{
				return Task.FromResult(true);
			}

			var file = Path.Combine(modulesDir.FullName, "settings.json");
			
			var settings = SceneSettings.GetSelectedSettings();
			if (settings != null)
			{
				// CreateText replaces any existing settings.json.
				using (var stream = File.CreateText(file))
				using (var writer = new JsonTextWriter(stream))
				{
					writer.Formatting = Formatting.Indented;
					
					writer.WriteStartObject();
					writer.WritePropertyName("settings");
					var serializedObject = new SerializedObject(settings);
					var prop = serializedObject.GetIterator();
					
					writer.WriteStartObject();
					// Entering children flattens nested fields into the same object under their
					// own names.
					while (prop.NextVisible(true))
					{
						// Generic properties are skipped because WriteSerializedProperty writes
						// nothing for them, which would leave a property name with no value;
						// m_Script is the script reference, not a setting.
						if (prop.propertyType == SerializedPropertyType.Generic || prop.name == "m_Script")
							continue;
						writer.WritePropertyName(prop.name);
						writer.WriteSerializedProperty(prop);
					}
					writer.WriteEndObject();
					
					writer.WriteEndObject();
				}
			}

			return Task.FromResult(true);
		}
	}
}
