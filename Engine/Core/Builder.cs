/*
 * Runs a build through the BuildStage values in declaration order, calling every
 * IBuildStageCallbacks implementation at each stage and exporting the scene once, just before the
 * AfterCustomizationCallback callbacks. The first callback to return false ends the build with
 * false. CreateInstances is the reflection-based discovery also used for build config properties
 * and additional-data emitters.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Zallalin.Engine.Gltf;
using Zallalin.Engine.Interfaces;

namespace Zallalin.Engine.Core
{
	public enum BuildStage { Before, AfterCustomizationCallback, BeforeBuild, AfterBundlingAndBeforeUpload }

	public interface IExportContext { }

	public class ExportContext : IExportContext
	{
		public string ProjectDirectory { get; }

		public ExportContext(string projectDirectory) => ProjectDirectory = projectDirectory;
	}

	public static class Builder
	{
		public static async Task<bool> Build(string projectDirectory)
		{
			var context = new ExportContext(projectDirectory);
			var callbacks = CreateInstances<IBuildStageCallbacks>();
			foreach (BuildStage stage in Enum.GetValues(typeof(BuildStage)))
			{
				if (stage == BuildStage.AfterCustomizationCallback)
					SceneExport.Export(context);
				foreach (var callback in callbacks)
					if (!await callback.OnBuild(stage, context))
						return false;
			}
			return true;
		}

		internal static T[] CreateInstances<T>()
		{
			// Instantiates every non-abstract type assignable to T in every loaded assembly
			// through its parameterless constructor, anew on each call; interfaces count as
			// abstract and are skipped.
			return AppDomain.CurrentDomain.GetAssemblies()
				.SelectMany(assembly => assembly.GetTypes())
				.Where(type => typeof(T).IsAssignableFrom(type) && !type.IsAbstract)
				.Select(type => (T)Activator.CreateInstance(type))
				.ToArray();
		}
	}
}

namespace Zallalin.Engine.Interfaces
{
	public interface IBuildStageCallbacks
	{
		Task<bool> OnBuild(Core.BuildStage stage, Core.ExportContext context);
	}
}
