/*
 * Component holding background blurriness and intensity values, plus the skybox material float
 * names those values use.
 */
using UnityEngine;

namespace Zallalin.Engine.AdditionalData
{
	public class CameraSkyboxData : MonoBehaviour
	{
		public const string BackgroundBlurriness = "_BackgroundBlurriness";
		public const string BackgroundIntensity = "_BackgroundIntensity";

		public float backgroundBlurriness;
		public float backgroundIntensity;
	}
}
