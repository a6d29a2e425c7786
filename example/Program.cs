// Does Unity's part: sets a scene up in the stand-in, loads the editor code and runs the build
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UnityEditor;
using UnityEngine;
using Zallalin.Engine;
using Zallalin.Engine.Core;
using Zallalin.Engine.EditorSync;
using Zallalin.Engine.Server;

new GameObject("Main Camera").AddComponent<Camera>();
// Two materials with distinct shaders and queues give the renderer export something to report.
new GameObject("Ground").AddComponent<Renderer>().sharedMaterials = new[] { new Material(Shader.Find("Standard")), new Material(Shader.Find("Glass")) { renderQueue = 3000 } };
// The tests show camera skybox data is exported only for this shader name.
RenderSettings.skybox = new Material(Shader.Find("Skybox/Better Cubemap (Zallalin)"));
var meta = new GameObject("Meta").AddComponent<MetaConfig>();
// Registering the texture gives the meta image an asset path in buildconfig.json.
AssetDatabase.CreateAsset(meta.image = new Texture(), "Assets/preview.png");
new GameObject("Settings").AddComponent<GameSettings>();
new GameObject("Editor Sync").AddComponent<ZallalinEditorSync>();
// Runs every non-public static InitializeOnLoadMethod in the engine assembly, as the editor would
// on load.
foreach (var method in typeof(Builder).Assembly.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.NonPublic)))
	if (method.IsDefined(typeof(InitializeOnLoadMethodAttribute))) method.Invoke(null, null);

Console.WriteLine("Build: " + await Builder.Build(args[0]));
// settings.json exists only when the node_modules engine folder does, hence the check.
foreach (var file in new[] { "buildconfig.json", "scene.json", "node_modules/@zallalin/engine/settings.json" })
	if (File.Exists(Path.Combine(args[0], file))) Console.WriteLine(file + "\n" + File.ReadAllText(Path.Combine(args[0], file)));

// A second argument is the extension server's port; the delays let the connection open and the
// restart take effect.
if (args.Length > 1)
{
	Connection.Instance.Message += message => Console.WriteLine("Received: " + message.type);
	Connection.Instance.Connect(int.Parse(args[1]));
	await Task.Delay(1000);
	Console.WriteLine("RequestSoftServerRestart: " + Actions.RequestSoftServerRestart());
	await Task.Delay(1000);
}

class GameSettings : SceneSettings
{
	public int lives = 3;
	public float speed = 2.5f;
}
