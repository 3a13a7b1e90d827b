// Stand-in for the Unity engine (UnityEngine), which can't be had here. Objects, components and
// transforms with real maths; no rendering, audio, physics or networking.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
		public static bool operator ==(Object a, Object b) => a ? (object)a == b : !b;
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override string ToString() => name;

		// A spawned copy: it joins the scene and its components wake.
		public static GameObject Instantiate(GameObject original) => GameObject.Copy(original, original.name + "(Clone)", true);

		public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
		{
			GameObject copy = Instantiate(original);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return copy;
		}

		/// <summary>
		/// Destroy here removes the object at once, unlike Unity, which waits until the end of the
		/// current frame.
		/// </summary>
		public static void Destroy(Object obj) => DestroyImmediate(obj);

		public static void DestroyImmediate(Object obj)
		{
			obj.destroyed = true;
			if (obj is Component component) component.gameObject.components.Remove(component);
			// Destroying a GameObject here leaves its components and children unmarked, so they
			// still test true, unlike Unity, which destroys them with it.
			if (obj is GameObject gameObject) GameObject.scene.Remove(gameObject);
		}

		internal Object Clone() => (Object)MemberwiseClone();
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
	}

	public class GameObject : Object
	{
		internal static readonly List<GameObject> scene = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		public Transform transform { get; }
		public int layer;

		public GameObject() : this("New Game Object") { }

		/// <summary>
		/// An object made with new does not join the scene list here, so Find misses it and Tick
		/// never calls its FixedUpdate, unlike Unity, which places a new GameObject in the active
		/// scene.
		/// </summary>
		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			components.Add(transform);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T { gameObject = this };
			components.Add(component);
			component.Message("Awake");
			return component;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public T[] GetComponents<T>() => components.OfType<T>().ToArray();

		public static GameObject Find(string name) => scene.FirstOrDefault(o => o.name == name);

		// Copies the tree with its components; references into the original are pointed at the copy.
		internal static GameObject Copy(GameObject original, string name, bool spawn)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(original, map);
			copy.name = name;
			foreach (Component component in map.Values.OfType<Component>().Where(c => !(c is Transform)))
				RemapFields(component, component.GetType(), map);
			if (spawn)
			{
				scene.Add(copy);
				foreach (Component component in map.Values.OfType<Component>().ToList()) component.Message("Awake");
			}
			return copy;
		}

		private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name) { layer = source.layer };
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component component in source.components.Where(c => !(c is Transform)))
			{
				Component clone = (Component)component.Clone();
				clone.gameObject = copy;
				copy.components.Add(clone);
				map[component] = clone;
			}
			foreach (Transform child in source.transform.children)
				CopyTree(child.gameObject, map).transform.SetParent(copy.transform, false);
			return copy;
		}

		private static void RemapFields(object target, Type type, Dictionary<Object, Object> map)
		{
			for (; type != null && type != typeof(Object) && type != typeof(ValueType); type = type.BaseType)
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					field.SetValue(target, Remap(field.GetValue(target), map));
		}

		private static object Remap(object value, Dictionary<Object, Object> map)
		{
			switch (value)
			{
				case Object obj:
					return map.TryGetValue(obj, out Object mapped) ? mapped : obj;
				case Array array:
					Array copy = (Array)array.Clone();
					for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
					return copy;
				case ValueType _ when !value.GetType().IsPrimitive && !value.GetType().IsEnum:
					RemapFields(value, value.GetType(), map);
					return value;
				default:
					return value;
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T[] GetComponents<T>() => gameObject.GetComponents<T>();

		// The engine calls Awake and FixedUpdate by name, whatever their access.
		internal void Message(string method) =>
			GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
	}

	public class MonoBehaviour : Component { }
	public class Renderer : Component { }

	public class Animator : Component
	{
		private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		public void SetFloat(string name, float value) => floats[name] = value;
		public float GetFloat(string name) => floats.TryGetValue(name, out float value) ? value : 0f;
	}

	public class Transform : Component
	{
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;
		internal readonly List<Transform> children = new List<Transform>();
		public Transform parent { get; private set; }

		/// <summary>
		/// Only world position is kept when worldPositionStays is true; world rotation and scale
		/// are not, unlike Unity, which keeps all three.
		/// </summary>
		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			Vector3 world = position;
			parent?.children.Remove(this);
			parent = newParent;
			newParent?.children.Add(this);
			if (worldPositionStays) position = world;
		}

		public Vector3 lossyScale => parent ? Vector3.Scale(parent.lossyScale, localScale) : localScale;

		public Vector3 position
		{
			get => parent ? parent.position + parent.rotation * Vector3.Scale(parent.lossyScale, localPosition) : localPosition;
			set
			{
				if (!parent) { localPosition = value; return; }
				Vector3 local = Quaternion.Inverse(parent.rotation) * (value - parent.position), scale = parent.lossyScale;
				localPosition = new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
			}
		}

		public Quaternion rotation
		{
			get => parent ? parent.rotation * localRotation : localRotation;
			set => localRotation = parent ? Quaternion.Inverse(parent.rotation) * value : value;
		}

		public Vector3 forward => rotation * Vector3.forward;
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 zero => new Vector3(0f, 0f, 0f);
		public static Vector3 one => new Vector3(1f, 1f, 1f);
		public static Vector3 up => new Vector3(0f, 1f, 0f);
		public static Vector3 down => new Vector3(0f, -1f, 0f);
		public static Vector3 forward => new Vector3(0f, 0f, 1f);

		public float sqrMagnitude => x * x + y * y + z * z;
		public float magnitude => (float)Math.Sqrt(sqrMagnitude);
		public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator *(float d, Vector3 a) => a * d;
		public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

		public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
		public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
		public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);
		public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
			a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Vector3 u = new Vector3(q.x, q.y, q.z), t = 2f * Vector3.Cross(u, v);
			return v + q.w * t + Vector3.Cross(u, t);
		}

		// Yaw about up, then pitch about right, so that the result's forward is the given direction.
		public static Quaternion LookRotation(Vector3 forward)
		{
			Vector3 f = forward.normalized;
			float yaw = (float)Math.Atan2(f.x, f.z) / 2f, pitch = -(float)Math.Asin(Mathf.Clamp(f.y, -1f, 1f)) / 2f;
			return new Quaternion(0f, (float)Math.Sin(yaw), 0f, (float)Math.Cos(yaw)) * new Quaternion((float)Math.Sin(pitch), 0f, 0f, (float)Math.Cos(pitch));
		}
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public static class Mathf
	{
		public const float Rad2Deg = 57.29578f;
		public static float Asin(float f) => (float)Math.Asin(f);
		public static float Clamp(float value, float min, float max) => Math.Max(min, Math.Min(max, value));
		public static float Min(float a, float b) => Math.Min(a, b);
		public static int Min(int a, int b) => Math.Min(a, b);
		public static float Max(float a, float b) => Math.Max(a, b);
	}

	public static class Time
	{
		public static float fixedDeltaTime = 0.02f;

		// The stand-in's fixed step: FixedUpdate on every component of every spawned object.
		public static void Tick()
		{
			foreach (GameObject gameObject in GameObject.scene.ToList())
				foreach (Component component in gameObject.components.ToList()) component.Message("FixedUpdate");
		}
	}

	public class Texture : Object { }
	public class Sprite : Object { }

	public class Material : Object
	{
		private readonly Dictionary<string, int> ints = new Dictionary<string, int>();
		public void SetInt(string name, int value) => ints[name] = value;
		public int GetInt(string name) => ints.TryGetValue(name, out int value) ? value : 0;
	}

	// A bundle file's assets are blank: each name and type gives one asset of that name.
	public class AssetBundle : Object
	{
		private readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		public static AssetBundle LoadFromFile(string path) => File.Exists(path) ? new AssetBundle { name = Path.GetFileName(path) } : null;

		/// <summary>
		/// A name missing from the bundle gives a new blank asset here, unlike Unity, which returns
		/// null.
		/// </summary>
		public T LoadAsset<T>(string name) where T : Object, new()
		{
			if (!assets.TryGetValue(typeof(T) + name, out Object asset)) assets[typeof(T) + name] = asset = new T { name = name };
			return (T)asset;
		}
	}
}

namespace UnityEngine.Rendering
{
	public enum CullMode { Off, Front, Back }
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine.Networking
{
	public static class NetworkServer
	{
		public static bool active { get; set; }
	}

	public class NetworkWriter
	{
		private readonly BinaryWriter writer = new BinaryWriter(new MemoryStream());
		public void Write(int value) => writer.Write(value);
		public void Write(Vector3 value) { writer.Write(value.x); writer.Write(value.y); writer.Write(value.z); }
		public byte[] ToArray() => ((MemoryStream)writer.BaseStream).ToArray();
	}

	public class NetworkReader
	{
		private readonly BinaryReader reader;
		public NetworkReader(byte[] buffer) { reader = new BinaryReader(new MemoryStream(buffer)); }
		public int ReadInt32() => reader.ReadInt32();
		public Vector3 ReadVector3() => new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
	}
}

namespace UnityEngine.AddressableAssets
{
	public static class Addressables
	{
		/// <summary>
		/// The handle is filled at once from RoR2.LegacyResourcesAPI.Load, with the key cast to
		/// string, so a key of another type throws here, unlike Addressables, which loads
		/// asynchronously and accepts other key types.
		/// </summary>
		public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key) where T : Object, new() => new AsyncOperationHandle<T> { result = RoR2.LegacyResourcesAPI.Load<T>((string)key) };
	}

	public struct AsyncOperationHandle<T>
	{
		internal T result;
		public T WaitForCompletion() => result;
	}
}
