// Stand-in for the rest of the Unity engine that the project's scripts call: logging, saved settings, the
// application, time, colours and vectors, attributes, and plain components with no renderer or physics behind them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogError(object message)
		{
			Console.Error.WriteLine(message);
		}
	}

	/// <summary>
	/// Kept in PlayerPrefs.json in the working folder, so a value survives a restart.
	/// </summary>
	public static class PlayerPrefs
	{
		const string FileName = "PlayerPrefs.json";

		static Dictionary<string, string> Load()
		{
			return File.Exists(FileName) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FileName)) : new Dictionary<string, string>();
		}

		public static string GetString(string key, string defaultValue)
		{
			string value;
			return Load().TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Dictionary<string, string> values = Load();
			values[key] = value;
			File.WriteAllText(FileName, JsonSerializer.Serialize(values));
		}
	}

	/// <summary>
	/// Scenes are not written here: loading a level records and logs its name.
	/// </summary>
	public static class Application
	{
		public static int targetFrameRate { get; set; }

		public static string loadedLevelName { get; private set; }

		public static void LoadLevel(string name)
		{
			loadedLevelName = name;
			Debug.Log("Loaded level " + name);
		}

		public static void LoadLevelAsync(string name)
		{
			LoadLevel(name);
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color red
		{
			get { return new Color(1, 0, 0, 1); }
		}

		public static implicit operator Color32(Color c)
		{
			return new Color32((byte)Math.Round(c.r * 255), (byte)Math.Round(c.g * 255), (byte)Math.Round(c.b * 255), (byte)Math.Round(c.a * 255));
		}
	}

	public struct Color32
	{
		public byte r, g, b, a;

		public Color32(byte r, byte g, byte b, byte a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static implicit operator Color(Color32 c)
		{
			return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
		}
	}

	public struct Vector2
	{
		public float x, y;
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator *(Vector3 v, float f)
		{
			return new Vector3(v.x * f, v.y * f, v.z * f);
		}

		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}
	}

	public abstract class PropertyAttribute : Attribute
	{
	}

	public class SerializeField : Attribute
	{
	}

	public class HideInInspector : Attribute
	{
	}

	public class RequireComponent : Attribute
	{
		public readonly Type requiredComponent;

		public RequireComponent(Type requiredComponent)
		{
			this.requiredComponent = requiredComponent;
		}
	}

	/// <summary>
	/// No particles are simulated: a system plays or not, and there is nothing to clear.
	/// </summary>
	public class ParticleSystem : Component
	{
		public bool enableEmission = true;

		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = true;
		}

		public void Clear(bool withChildren)
		{
		}
	}

	public class AnimationClip : Object
	{
	}

	public class AnimationState
	{
		public bool enabled;
		public float weight;
	}

	/// <summary>
	/// No pose is applied: Sample has nothing to move.
	/// </summary>
	public class Animation : Component
	{
		readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();

		public AnimationState this[string name]
		{
			get { return _states[name]; }
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			_states[newName] = new AnimationState();
		}

		public void Sample()
		{
		}
	}

	public class Camera : Component
	{
	}

	public class Renderer : Component
	{
	}

	/// <summary>
	/// No physics step: a force changes the velocity at once, as on a unit mass.
	/// </summary>
	public class Rigidbody : Component
	{
		public Vector3 velocity;

		public void AddForce(Vector3 force)
		{
			velocity = velocity + force;
		}
	}

	public static class Network
	{
		public static NetworkPlayer player
		{
			get { return new NetworkPlayer(); }
		}
	}

	public struct NetworkPlayer
	{
		public string ipAddress
		{
			get { return Dns.GetHostAddresses(Dns.GetHostName()).First(address => address.AddressFamily == AddressFamily.InterNetwork).ToString(); }
		}
	}
}
