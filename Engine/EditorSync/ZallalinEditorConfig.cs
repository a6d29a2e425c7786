namespace Zallalin.Engine.EditorSync
{
	// ReSharper disable once InconsistentNaming
	public class ZallalinEditorConfig : IBuildConfigProperty
	{
		public string Key => EditorSyncInstance.ConfigKey;
		public object GetValue(string projectDirectory)
		{
			if (!EditorSyncInstance.DoesExist(false)) return null;
			EditorSyncInstance.GetConfig(out var enabled, out var c, out var m, out var s);
			return c || m || s ? "true" : null;
		}
	}
}
