/*
 * Reports a build setting under the editor sync config key: "true" when a sync object exists and
 * has component, material or scene camera sync turned on, otherwise null.
 */
namespace Zallalin.Engine.EditorSync
{
	// ReSharper disable once InconsistentNaming
	public class ZallalinEditorConfig : IBuildConfigProperty
	{
		public string Key => EditorSyncInstance.ConfigKey;
		public object GetValue(string projectDirectory)
		{
			if (!EditorSyncInstance.DoesExist(false)) return null;
			EditorSyncInstance.GetConfig(out _, out var components, out var materials, out var sceneCamera);
			// Any single enabled option is enough to return "true".
			return components || materials || sceneCamera ? "true" : null;
		}
	}
}
