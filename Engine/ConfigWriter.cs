/*
 * ZallalinConfigWriter refreshes build configuration data for the project directory on each build
 * stage callback and always reports success. CopyTextureConverter is a write-only Json.NET
 * converter that serializes a Texture as an object with a type tag and an asset path passed
 * through AssetReferenceUtils.GetPath.
 */
using System;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Zallalin.Engine.Core;
using Zallalin.Engine.Core.References;
using Zallalin.Engine.Interfaces;
using Newtonsoft.Json;
using UnityEditor;
using UnityEngine;

namespace Zallalin.Engine
{
	/// <summary>
	/// Write buildconfig.json file
	/// </summary>
	[UsedImplicitly]
	internal class ZallalinConfigWriter : IBuildStageCallbacks
	{
		/// <summary>
		/// Does not check the stage, so the config is refreshed on every stage this callback
		/// receives.
		/// </summary>
		public Task<bool> OnBuild(BuildStage stage, ExportContext context)
		{
			UpdateConfig(context.ProjectDirectory);
			return Task.FromResult(true);
		}

		public static void UpdateConfig(string projectDirectory)
		{
			// The returned data is discarded, so only what GetData does internally takes effect
			// here.
			BuildConfig.GetData(projectDirectory);
		}
	}

	internal class CopyTextureConverter : JsonConverter<Texture> {
		/// <summary>
		/// With CanRead false, Json.NET does not call this converter when deserializing, so
		/// ReadJson's null is never used for reading.
		/// </summary>
		public override bool CanRead => false;
		
		public override void WriteJson(JsonWriter writer, Texture value, JsonSerializer serializer)
		{
			writer.WriteStartObject();
			writer.WritePropertyName("type");
			// nameof yields the literal "Texture" as the type tag.
			writer.WriteValue(nameof(Texture));
			writer.WritePropertyName("path");
			writer.WriteValue(AssetReferenceUtils.GetPath(AssetDatabase.GetAssetPath(value)));
			writer.WriteEndObject();
		}

		public override Texture ReadJson(JsonReader reader, Type objectType, Texture existingValue, bool hasExistingValue, JsonSerializer serializer)
		{
			return null;
		}
	}
}
