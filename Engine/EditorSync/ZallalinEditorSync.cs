using System;
#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;

namespace Zallalin.Engine.EditorSync
{
	[HelpURL("https://docs.example/engine/help")]
	public class ZallalinEditorSync : MonoBehaviour
	{
		[Tooltip("Turn off to disable the editor sync")]
		public bool enabled = true;
	
		[Header("Synchronize")]
		[Tooltip("Enable to synchronize component modifications. Might be slow in large scenes. Adding or removing components is currently not supported")]
		public bool components = true;
	
		[Tooltip("Enable to synchronize material modifications")]
		public bool materials = true;

		[Tooltip("Enable to synchronize the editor scene camera view with the runtime camera (disable to return to the default scene camera)")]
		public bool sceneCamera = true;

		internal static event Action Validate;


#if UNITY_EDITOR
		private void Reset()
		{
			enabled = true;
			components = materials = sceneCamera = true;
		}
		
		[InitializeOnLoadMethod]
		private static void Init()
		{
			EditorSyncInstance.DoesExist = apply =>
			{
				var inst = GameObject.FindFirstObjectByType<ZallalinEditorSync>();
				var any = GameObject.FindFirstObjectByType<ZallalinEditorSync>(FindObjectsInactive.Include);
				if (apply && any)
				{
					if (inst == null)
					{
						inst = any;
						inst.gameObject.hideFlags = HideFlags.None;
						inst.enabled = false;
						inst.enabled = true;
						inst.gameObject.hideFlags = HideFlags.HideAndDontSave;
					}
				}

				foreach (var i in UnityEngine.Object.FindObjectsByType<ZallalinEditorSync>(FindObjectsInactive.Include, FindObjectsSortMode.None))
				{
					if (i != (inst ? inst : any) && i && i.gameObject)
					{
						Debug.Log("Deleting duplicate ZallalinEditorSync on " + i.gameObject.FullName() + " [DestroyImmediate]", i.gameObject);
						GameObject.DestroyImmediate(i.gameObject);
					}
				}
				
				Validate?.Invoke();
				
				return inst;
			};
		}
#endif
	}
}
