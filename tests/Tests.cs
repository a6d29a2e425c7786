using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UnityEditor;
using UnityEngine;
using Xunit;
using Zallalin.Engine;
using Zallalin.Engine.AdditionalData;
using Zallalin.Engine.Core;
using Zallalin.Engine.EditorSync;
using Zallalin.Engine.Server;
using Object = UnityEngine.Object;

public class Tests
{
	/// <summary>
	/// xUnit constructs the class per test, so each test gets its own directory.
	/// </summary>
	private readonly string project = Directory.CreateTempSubdirectory().FullName;

	public Tests()
	{
		foreach (var gameObject in All<GameObject>())
			Object.DestroyImmediate(gameObject);
		RenderSettings.skybox = null;
		foreach (var method in typeof(Builder).Assembly.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.NonPublic)))
			if (method.IsDefined(typeof(InitializeOnLoadMethodAttribute))) method.Invoke(null, null);
	}

	private async Task<JObject> Build(string file)
	{
		Assert.True(await Builder.Build(project));
		file = Path.Combine(project, file);
		// Null when the file wasn't written, so a test can assert its absence.
		return File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : null;
	}

	private static T[] All<T>() where T : Object => Object.FindObjectsByType<T>(FindObjectsInactive.Include, FindObjectsSortMode.None);

	private static void AssertJson(string expected, JToken actual) => Assert.Equal(JToken.Parse(expected), actual, JToken.EqualityComparer);

	[Fact]
	public async Task BuildConfig_IsWritten_DeployOnlyFromEitherFlag()
	{
		var meta = new GameObject("Meta").AddComponent<MetaConfig>();
		AssetDatabase.CreateAsset(meta.image = new Texture(), "Assets/Images/logo.png");
		var config = await Build("buildconfig.json");
		Assert.Equal("assets/logo.png", config["Meta"]["image"]["path"]);
		Assert.Equal(new Uri(project + "/").AbsoluteUri, config["baseUrl"]);
		Assert.Equal(Path.GetFileName(project), config["projectName"]);
		Assert.Equal(false, config["deployOnly"]);

		// deployOnly is true when either development or play mode is set; each static is reset
		// since it outlives the test.
		EditorUserBuildSettings.development = true;
		Assert.Equal(true, BuildConfig.GetData(project)["deployOnly"]);
		EditorUserBuildSettings.development = false;
		EditorApplication.isPlaying = true;
		Assert.Equal(true, BuildConfig.GetData(project)["deployOnly"]);
		EditorApplication.isPlaying = false;
	}

	public enum Quality { Low, High }

	/// <summary>
	/// Serializable lets the stub's property iterator enter this class, so its fields appear
	/// flattened beside level in settings.json.
	/// </summary>
	[Serializable]
	public class Nested
	{
		public int count = 3;
		public float speed = 1.5f;
		public bool music = true;
		public string label = "game";
		public Quality quality = Quality.High;
		public Texture empty;
		public Texture texture = new Texture();
	}

	public class GameSettings : SceneSettings
	{
		public Nested nested = new Nested();
		public int level = 2;
	}

	[Fact]
	public async Task SceneSettings_AreWrittenIntoTheEngineModule_WhereItExists()
	{
		AssetDatabase.CreateAsset(new GameObject("Settings").AddComponent<GameSettings>().nested.texture, "Assets/sky.png");
		var file = Path.Combine(project, "node_modules", "@zallalin", "engine", "settings.json");
		// Without the engine folder no settings.json is written, yet the build still succeeds.
		Assert.Null(await Build(file));

		Directory.CreateDirectory(Path.GetDirectoryName(file));
		var texture = "{path: 'Assets/sky.png', guid: '" + AssetDatabase.AssetPathToGUID("Assets/sky.png") + "'}";
		// Enums are written by name, the registered texture as {path, guid} and the unset one as
		// null.
		AssertJson("{settings: {count: 3, speed: 1.5, music: true, label: 'game', quality: 'High', texture: " + texture + ", empty: null, level: 2}}", await Build(file));
	}

	[Fact]
	public async Task CameraSkyboxData_IsExportedForTheZallalinSkyboxOnly()
	{
		RenderSettings.skybox = new Material(Shader.Find("Skybox/Better Cubemap (Zallalin)"));
		RenderSettings.skybox.SetFloat(CameraSkyboxData.BackgroundBlurriness, 0.5f);
		RenderSettings.skybox.SetFloat(CameraSkyboxData.BackgroundIntensity, 2);
		new GameObject("Camera").AddComponent<Camera>();
		// This camera has its own CameraSkyboxData, unlike 'Camera'.
		var own = new GameObject("Own").AddComponent<Camera>().gameObject.AddComponent<CameraSkyboxData>();

		// The camera without one gets the skybox material's floats exported as a CameraSkyboxData
		// entry, without a real component being added.
		AssertJson("{backgroundBlurriness: 0.5, backgroundIntensity: 2.0}", (await Build("scene.json"))["Camera"]["CameraSkyboxData"][0]);
		Assert.Equal(new[] { own }, All<CameraSkyboxData>());

		// Another skybox shader leaves the entry out.
		RenderSettings.skybox.shader = Shader.Find("Skybox/Procedural");
		Assert.Null((await Build("scene.json"))["Camera"]["CameraSkyboxData"]);
	}

	[Fact]
	public async Task RendererSettings_AreExported()
	{
		// Queues 1000, 2000, 2450 and 3000 plus a null material are expected as renderOrder 1000,
		// 0, -50, 0, 0, with instancing only on the 2000 one.
		var materials = new[] { 1000, 2000, 2450, 3000 }.Select(queue => new Material(null) { renderQueue = queue, enableInstancing = queue == 2000 });
		new GameObject("Renderer").AddComponent<Renderer>().sharedMaterials = materials.Append(null).ToArray();
		// A renderer with no materials exports an empty object as the second entry under the
		// shared name.
		new GameObject("Renderer").AddComponent<Renderer>();

		var expected = "{enableInstancing: [false, true, false, false, false], renderOrder: [1000, 0, -50, 0, 0]}";
		AssertJson("[" + expected + ", {}]", (await Build("scene.json"))["Renderer"]["Renderer"]);
	}

	[Fact]
	public void EditorSync_KeepsOneInstance_ConfigEntryWhenEnabled_RevivesAnInactiveOne()
	{
		var first = new GameObject("First").AddComponent<ZallalinEditorSync>();
		new GameObject("Second").AddComponent<ZallalinEditorSync>();
		// The lookup returns the first instance and removes the second from the scene.
		Assert.Equal(first, EditorSyncInstance.DoesExist(false));
		Assert.Equal(new[] { first }, All<ZallalinEditorSync>());
		// The config value is the string 'true' and is present only while the instance is enabled.
		Assert.Equal("true", BuildConfig.GetData(project)[EditorSyncInstance.ConfigKey]);
		first.enabled = false;
		Assert.False(BuildConfig.GetData(project).ContainsKey(EditorSyncInstance.ConfigKey));

		Object.DestroyImmediate(first.gameObject);
		var inactive = new GameObject("Inactive").AddComponent<ZallalinEditorSync>();
		inactive.gameObject.SetActive(false);
		// An inactive instance is found only with apply set to true.
		Assert.Null(EditorSyncInstance.DoesExist(false));
		Assert.Equal(inactive, EditorSyncInstance.DoesExist(true));
	}

	[Fact]
	public async Task Connection_TalksToTheServer_AndReconnectsAfterItsRestart()
	{
		Assert.False(Actions.RequestSoftServerRestart());
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		var port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		// The server's entry point loops forever, so it runs on a background task that is never
		// awaited.
		_ = Task.Run(() => Assembly.Load("ExtensionServer").EntryPoint.Invoke(null, new object[] { new[] { port.ToString() } }));

		// A semaphore counts both the first connect and the reconnect after the restart.
		var connected = new SemaphoreSlim(0);
		var echo = new TaskCompletionSource<RawMessage>();
		Connection.Instance.Connected += () => connected.Release();
		Connection.Instance.Message += message => echo.TrySetResult(message);
		Connection.Instance.Connect(port);
		Assert.True(await connected.WaitAsync(5000));
		Connection.Instance.Send("ping", "hello");
		var message = await echo.Task.WaitAsync(TimeSpan.FromSeconds(5));
		Assert.Equal("ping hello", message.type + " " + message.data);

		Assert.True(Actions.RequestSoftServerRestart());
		// The server closes every connection on restart; Connected firing again shows the client
		// reconnected.
		Assert.True(await connected.WaitAsync(10000));
		Connection.Instance.KeepAlive = false;
	}
}
