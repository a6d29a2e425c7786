/*
 * For each exported Renderer with materials, it adds two per-material arrays: the instancing flags
 * and a render order taken from the render queue.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Zallalin.Engine.Core;
using Zallalin.Engine.Gltf;
using UnityEngine;

namespace Zallalin.Engine.AdditionalData
{
	[UsedImplicitly]
	public class RendererSettingsEmitter : BaseAdditionalData
	{
		public override void GetAdditionalData(IExportContext context, object? instance, List<(object? component, object? additionalData)> additionalData)
		{
			if(instance is Renderer renderer)
			{
				if(renderer.sharedMaterials != null && renderer.sharedMaterials.Length > 0)
				{
					// An empty material slot gives false.
					var flags = renderer.sharedMaterials.Select(s => s && s.enableInstancing).ToArray();
					additionalData.Add(("enableInstancing", flags));
					var renderOrder = renderer.sharedMaterials.Select(s =>
					{
						if (!s) return 0;
						var q = s.renderQueue;
						// The queue becomes an offset from the nearest of 3000, 2500 or 2000, so
						// 3010 gives 10, 2450 gives -50 and 1800 gives -200; below 1750 it is
						// kept, and an empty slot gives 0.
						if (q >= 2750) q -= 3000;
						else if (q >= 2250) q -= 2500;
						else if (q >= 1750) q -= 2000;
						return q;
					}).ToArray();
					additionalData.Add(("renderOrder", renderOrder));
				}
			}
		}
	}
}
