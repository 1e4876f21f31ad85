// Plain stand-in of the Unity engine's value types and static services: only what the scripts call.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine
{
	public record struct Vector2(float x, float y)
	{
		public static Vector2 zero => new Vector2(0, 0);
		public void Scale(Vector2 s) { x *= s.x; y *= s.y; }
		public static Vector2 Lerp(Vector2 a, Vector2 b, float t) { t = Mathf.Clamp(t, 0, 1); return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t); }
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);
		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
	}

	public record struct Vector3(float x, float y, float z)
	{
		public Vector3(float x, float y) : this(x, y, 0) { }
		public static Vector3 zero => new Vector3();
		public float sqrMagnitude => x * x + y * y + z * z;
		public Vector3 normalized => sqrMagnitude > 0 ? this / (float)Math.Sqrt(sqrMagnitude) : zero;
		public static float Distance(Vector3 a, Vector3 b) => (float)Math.Sqrt((a - b).sqrMagnitude);
		/// <summary>
		/// Divides by the squared length of on with no check, so projecting onto a zero vector
		/// gives NaN parts here; Unity's Project returns zero when on is near zero.
		/// </summary>
		public static Vector3 Project(Vector3 v, Vector3 on) => on * ((v.x * on.x + v.y * on.y + v.z * on.z) / on.sqrMagnitude);
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
		public static Vector3 operator *(float f, Vector3 a) => a * f;
		public static Vector3 operator /(Vector3 a, float f) => a * (1 / f);
		public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
	}

	public struct Quaternion { public static Quaternion identity; }

	public record struct Color(float r, float g, float b, float a)
	{
		public static Color clear => new Color(0, 0, 0, 0);
		public static Color yellow => new Color(1, .92f, .016f, 1);
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public Vector2 size => new Vector2(width, height);
		public Vector2 center => new Vector2(x + width / 2, y + height / 2);
	}

	public struct Bounds
	{
		public Vector3 center, size;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
		public Vector3 min => center - size / 2;
		public Vector3 max => center + size / 2;
	}

	public static class Mathf
	{
		public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
		public static bool Approximately(float a, float b) => Math.Abs(a - b) < 1e-6f * Math.Max(1, Math.Max(Math.Abs(a), Math.Abs(b)));
	}

	public static class Random
	{
		static System.Random random = new System.Random();
		public static int Range(int min, int max) => random.Next(min, max);
	}

	public static class Time { public static float deltaTime => Host.deltaTime; }

	public static class Screen
	{
		public static int width { get; private set; } = 1080;
		public static int height { get; private set; } = 1920;
		public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
	}

	public enum RuntimePlatform { WindowsEditor, WindowsPlayer, IPhonePlayer, Android, FlashPlayer, LinuxPlayer }

	public enum LogType { Error, Log }

	public static class Application
	{
		public static RuntimePlatform platform => Host.platform;
		public static bool isWebPlayer => false;
		public static event Action<string, string, LogType> logMessageReceived;
		/// <summary>
		/// Handlers always get an empty stack trace here, where Unity passes the trace text.
		/// </summary>
		internal static void Write(object message, LogType type) => logMessageReceived?.Invoke(message + "", "", type);
	}

	public static class Debug
	{
		public static void Log(object message) => Application.Write(message, LogType.Log);
		public static void LogError(object message) => Application.Write(message, LogType.Error);
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Values live only in this dictionary for the life of the process, unlike Unity's
		/// PlayerPrefs, which persist between runs; a missing key reads 0, as in Unity.
		/// </summary>
		static Dictionary<string, int> ints = new Dictionary<string, int>();
		public static int GetInt(string key) => ints.GetValueOrDefault(key);
		public static void SetInt(string key, int value) => ints[key] = value;
	}

	public static class Input
	{
		/// <summary>
		/// Only button 0 can ever report a press in this stub; Unity also reports the other mouse
		/// buttons.
		/// </summary>
		public static bool GetMouseButtonDown(int button) => button == 0 && Host.mouseDown;
	}

	public static class JsonUtility
	{
		public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
	}

	public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

	public class YieldInstruction { }

	public class WaitForSeconds : YieldInstruction
	{
		public float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
}
