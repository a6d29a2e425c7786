/*
 * Before a build, when the active scene's skybox uses one specific shader, it gives each camera
 * that lacks a CameraSkyboxData component a new one. The new component copies the skybox
 * material's blurriness and intensity values, and each added component is recorded in a static
 * list. At either later stage the recorded components are destroyed and the list is cleared. Every
 * stage returns a completed task holding true.
 */
#nullable enable
using System.Collections.Generic;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Zallalin.Engine.Core;
using Zallalin.Engine.Interfaces;
using Zallalin.Engine.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zallalin.Engine.AdditionalData
{
	[UsedImplicitly]
	public class CameraSkyboxDataEmitter : IBuildStageCallbacks
	{
		/// <summary>
		/// Static, so the cleanup stage removes exactly what the Before stage added and leaves
		/// authored components alone.
		/// </summary>
		private static readonly List<Object> created = new List<Object>();
		
		public Task<bool> OnBuild(BuildStage stage, ExportContext context)
		{
			if (stage == BuildStage.Before)
			{
				var scene = SceneManager.GetActiveScene();
				var skybox = RenderSettings.skybox;
				// A missing scene, skybox material or shader skips the work but still reports
				// success.
				if (!scene.IsValid() || !skybox || !skybox.shader)
					return Task.FromResult(true);
				if (skybox.shader.name != "Skybox/Better Cubemap (Zallalin)")
					return Task.FromResult(true);
				var cams = new List<Camera>();
				ObjectUtils.FindObjectsOfType<Camera>(cams);
				foreach (var camera in cams)
				{
					var data = camera.gameObject.GetComponent<CameraSkyboxData>();
					// An existing component keeps its own values over the skybox material's.
					if (!data)
					{
						data = camera.gameObject.AddComponent<CameraSkyboxData>();
						data.backgroundBlurriness = skybox.GetFloat(CameraSkyboxData.BackgroundBlurriness);
						data.backgroundIntensity = skybox.GetFloat(CameraSkyboxData.BackgroundIntensity);
						created.Add(data);
					}
				}
			}else if(stage == BuildStage.AfterCustomizationCallback || stage == BuildStage.AfterBundlingAndBeforeUpload)
			{
				if (created.Count > 0)
				{
					foreach (var item in created)
						Object.DestroyImmediate(item);
					// Clearing lets the second cleanup stage pass without touching destroyed
					// objects.
					created.Clear();
				}
			}
			return Task.FromResult(true);
		}
	}
}
