/*
 * Four build config properties, each pairing a key with a value computed from the project
 * directory: meta configuration, base URL, the directory's own name, and a deploy-only flag.
 */
using Zallalin.Engine.Core.References;
using UnityEditor;

namespace Zallalin.Engine
{
	internal class MetaConfigProperty : IBuildConfigProperty
	{
		public string Key => "Meta";

		public object GetValue(string projectDirectory)
		{
			return MetaConfig.Get(projectDirectory);
		}
	}

	internal class AbsoluteUrl : IBuildConfigProperty
	{
		public string Key => "baseUrl";
		public object GetValue(string projectDirectory)
		{
			return projectDirectory.GetBaseUrl();
		}
	}

	internal class ProjectName : IBuildConfigProperty
	{
		public string Key => "projectName";
		public object GetValue(string projectDirectory)
		{
			// Takes the last path segment, so "C:/Projects/MyGame" yields "MyGame".
			return System.IO.Path.GetFileName(projectDirectory);
		}
	}

	internal class DeployOnly : IBuildConfigProperty
	{
		public string Key => "deployOnly";
		public object GetValue(string projectDirectory)
		{
			// Ignores the directory: true when a development build is selected or the editor is in
			// play mode.
			return EditorUserBuildSettings.development || EditorApplication.isPlaying;
		}
	}
}
