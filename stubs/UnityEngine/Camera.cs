// Stand-in for the Unity engine (not Unity's code): cameras and their projection, the screen, input and time.
using System;
using N = System.Numerics;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;

		// the enabled camera tagged MainCamera
		public static Camera main
		{
			get
			{
				foreach (var go in PlayerLoop.objects)
				{
					Camera camera = go.tag == "MainCamera" && go.activeInHierarchy ? go.GetComponent<Camera>() : null;
					if (camera != null && camera.enabled)
						return camera;
				}
				return null;
			}
		}

		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		// the camera looks along its local z, with y up the screen; its scale plays no part
		N.Matrix4x4 cameraToWorld { get { return N.Matrix4x4.CreateFromQuaternion(transform.rotation) * N.Matrix4x4.CreateTranslation(transform.position); } }

		// half the height of the view at a distance in front of the camera
		float HalfHeight(float depth) { return orthographic ? orthographicSize : depth * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f); }

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			N.Matrix4x4 worldToCamera;
			N.Matrix4x4.Invert(cameraToWorld, out worldToCamera);
			Vector3 p = N.Vector3.Transform(position, worldToCamera);
			float halfHeight = HalfHeight(p.z);
			return new Vector3((p.x / (halfHeight * aspect) + 1f) * pixelWidth / 2f, (p.y / halfHeight + 1f) * pixelHeight / 2f, p.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float halfHeight = HalfHeight(position.z);
			var p = new N.Vector3((position.x * 2f / pixelWidth - 1f) * halfHeight * aspect, (position.y * 2f / pixelHeight - 1f) * halfHeight, position.z);
			return N.Vector3.Transform(p, cameraToWorld);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			return ScreenToWorldPoint(new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z));
		}
	}

	// the host sets the screen's size
	public static class Screen
	{
		public static int width = 640;
		public static int height = 960;
		public static float dpi;
		public static ScreenOrientation orientation = ScreenOrientation.Portrait;
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
	}

	public static class Input
	{
		static readonly bool[] buttons = new bool[3];
		internal static readonly bool[] wasDown = new bool[3];
		public static Vector3 mousePosition { get; private set; }
		public static int touchCount { get; private set; }
		public static bool GetMouseButton(int button) { return buttons[button]; }

		// the host: where the pointer is, which buttons are held and how many fingers touch
		public static void SetPointer(Vector3 position, bool left, bool right = false, int touches = 0)
		{
			mousePosition = position;
			buttons[0] = left;
			buttons[1] = right;
			touchCount = touches;
		}

		internal static void EndFrame() { Array.Copy(buttons, wasDown, buttons.Length); }
	}
}
