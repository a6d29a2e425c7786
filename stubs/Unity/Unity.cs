// Stand-in for Unity's UnityEngine and UnityEditor: the members that the project calls, over one open scene
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;
using Kind = UnityEditor.SerializedPropertyType;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		public HideFlags hideFlags;
		internal bool destroyed;

		public static implicit operator bool(Object obj) => obj != null && !obj.destroyed;

		public static T FindFirstObjectByType<T>(FindObjectsInactive findObjectsInactive = FindObjectsInactive.Exclude) where T : Object =>
			FindObjectsByType<T>(findObjectsInactive, FindObjectsSortMode.None).FirstOrDefault();

		public static T[] FindObjectsByType<T>(FindObjectsInactive findObjectsInactive, FindObjectsSortMode sortMode) where T : Object =>
			GameObject.scene.Where(g => g.active || findObjectsInactive == FindObjectsInactive.Include)
				.SelectMany(g => g.components.Prepend<Object>(g)).OfType<T>().ToArray();

		/// <summary>
		/// Destroying a GameObject marks only it: its components stay truthy and its children stay
		/// in the scene, whereas Unity destroys both.
		/// </summary>
		public static void DestroyImmediate(Object obj)
		{
			obj.destroyed = true;
			if (obj is Component component) component.gameObject.components.Remove(component);
			if (obj is GameObject gameObject) GameObject.scene.Remove(gameObject);
		}
	}

	public enum HideFlags { None, HideAndDontSave }
	public enum FindObjectsInactive { Exclude, Include }
	public enum FindObjectsSortMode { None }

	public class GameObject : Object
	{
		internal static readonly List<GameObject> scene = new();
		internal readonly List<Component> components = new();
		internal bool active = true;
		public Transform transform { get; }

		public GameObject(string name)
		{
			this.name = name;
			// The Transform is not in components, so GetComponent<Transform>() gives null, unlike
			// Unity.
			transform = new Transform { gameObject = this };
			scene.Add(this);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			// No Awake or OnEnable runs, unlike Unity's AddComponent.
			var component = new T { gameObject = this };
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();
		/// <summary>
		/// Only this flag changes: children of an inactive parent are still found, unlike Unity.
		/// </summary>
		public void SetActive(bool value) => active = value;
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
	}

	public class Transform : Component { public Transform parent; }
	public class MonoBehaviour : Component { }
	public class Camera : Component { }
	public class Renderer : Component { public Material[] sharedMaterials; }
	public class Texture : Object { }

	/// <summary>
	/// Any name gives a new shader; Unity returns null for one it can't find.
	/// </summary>
	public class Shader : Object { public static Shader Find(string name) => new Shader { name = name }; }

	public class Material : Object
	{
		private readonly Dictionary<string, float> floats = new();
		public Shader shader;
		public bool enableInstancing;
		public int renderQueue = 2000;
		public Material(Shader shader) => this.shader = shader;
		public float GetFloat(string name) => floats.GetValueOrDefault(name);
		public void SetFloat(string name, float value) => floats[name] = value;
	}

	public static class RenderSettings { public static Material skybox; }

	public static class Debug { public static void Log(object message, Object context) => Console.WriteLine(message); }

	public class HelpURLAttribute : Attribute { public HelpURLAttribute(string url) { } }
	public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
	public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

	public struct Color { }
	public struct Vector2 { }
	public struct Vector3 { }
	public struct Vector4 { }
	public struct Rect { }
	public struct Bounds { }
	public struct Quaternion { }
	public struct Keyframe { }
	public class Gradient { }
	public class AnimationCurve { public Keyframe[] keys; }
}

namespace UnityEngine.SceneManagement
{
	public struct Scene { public bool IsValid() => true; }

	public static class SceneManager { public static Scene GetActiveScene() => new Scene(); }
}

namespace UnityEditor
{
	public class InitializeOnLoadMethodAttribute : Attribute { }

	public static class EditorUserBuildSettings { public static bool development; }
	public static class EditorApplication { public static bool isPlaying; }

	public static class AssetDatabase
	{
		private static readonly Dictionary<Object, string> paths = new();
		public static void CreateAsset(Object asset, string path) => paths[asset] = path;
		public static string GetAssetPath(Object asset) => paths.GetValueOrDefault(asset, "");

		/// <summary>
		/// Any path gets a GUID hashed from it, while Unity returns the stored GUID of an existing
		/// asset or an empty string.
		/// </summary>
		public static string AssetPathToGUID(string path) => new Guid(MD5.HashData(Encoding.UTF8.GetBytes(path))).ToString("N");
	}

	public class SerializedObject
	{
		private readonly Object target;
		public SerializedObject(Object target) => this.target = target;
		public SerializedProperty GetIterator() => new(target);
	}

	public enum SerializedPropertyType
	{
		Generic = -1, Integer, Boolean, Float, String, Color, ObjectReference, LayerMask, Enum, Vector2, Vector3, Vector4, Rect,
		ArraySize, Character, AnimationCurve, Bounds, Gradient, Quaternion
	}

	public class SerializedProperty
	{
		private readonly Queue<(string, Kind, object)> fields = new();
		private object value;
		public string name;
		public Kind propertyType;

		internal SerializedProperty(Object target) => Add(target, target.GetType());

		private void Add(object owner, Type type)
		{
			foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				var t = field.FieldType;
				Kind? kind = t == typeof(int) ? Kind.Integer : t == typeof(float) ? Kind.Float : t == typeof(bool) ? Kind.Boolean
					: t == typeof(string) ? Kind.String : t.IsEnum ? Kind.Enum : typeof(Object).IsAssignableFrom(t) ? Kind.ObjectReference
					: t.IsDefined(typeof(SerializableAttribute), false) ? Kind.Generic : null;
				if (kind == null || field.DeclaringType.Assembly == typeof(Object).Assembly) continue;
				var value = owner == null ? null : field.GetValue(owner);
				fields.Enqueue((field.Name, kind.Value, value));
				if (kind == Kind.Generic) Add(value, t);
			}
		}

		/// <summary>
		/// enterChildren is ignored: nested serializable fields always follow, whereas Unity skips
		/// them when it is false.
		/// </summary>
		public bool NextVisible(bool enterChildren)
		{
			if (fields.Count == 0) return false;
			(name, propertyType, value) = fields.Dequeue();
			return true;
		}

		public int intValue => Convert.ToInt32(value);
		public float floatValue => (float)value;
		public bool boolValue => (bool)value;
		public string stringValue => (string)value;
		public Object objectReferenceValue => (Object)value;
		public string[] enumNames => Enum.GetNames(value.GetType());
		public int enumValueIndex => Array.IndexOf(Enum.GetValues(value.GetType()), value);
		public int arraySize => ((Array)value).Length;
		public Color colorValue => (Color)value;
		public Vector2 vector2Value => (Vector2)value;
		public Vector3 vector3Value => (Vector3)value;
		public Vector4 vector4Value => (Vector4)value;
		public Rect rectValue => (Rect)value;
		public Bounds boundsValue => (Bounds)value;
		public Quaternion quaternionValue => (Quaternion)value;
		public AnimationCurve animationCurveValue => (AnimationCurve)value;
		public Gradient gradientValue => (Gradient)value;
	}
}
