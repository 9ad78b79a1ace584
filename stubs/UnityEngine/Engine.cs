// Stand-in for the Unity engine's part of playing a scene, for the start and the tests: the host
// sets the screen and the input, then plays frames; scripts' exceptions are logged, as the engine
// logs them, and the frame goes on.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
  public static class Engine {
    public const float frameTime = 1f / 60f;

    // Set by the host: the device before the first frame, the rest before any frame.
    public static DeviceType deviceType;
    public static int screenWidth;
    public static int screenHeight;
    public static Vector3 mousePosition;
    public static readonly bool[] mouseButtons = new bool[3];
    public static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
    public static readonly Dictionary<int, Vector2> fingers = new Dictionary<int, Vector2>();

    /// <summary>Set when the game calls Application.Quit.</summary>
    public static bool quit;

    /// <summary>Every game object, in the order they were made.</summary>
    public static readonly List<GameObject> objects = new List<GameObject>();

    internal static readonly bool[] previousMouseButtons = new bool[3];
    internal static readonly HashSet<KeyCode> previousKeys = new HashSet<KeyCode>();
    internal static readonly List<Touch> touches = new List<Touch>();
    private static readonly Dictionary<int, Vector2> previousFingers = new Dictionary<int, Vector2>();
    private static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();

    /// <summary>Empties the scene and the input, for a new scene.</summary>
    public static void Reset() {
      deviceType = DeviceType.Desktop;
      screenWidth = 800;
      screenHeight = 600;
      mousePosition = Vector3.zero;
      Array.Clear(mouseButtons);
      Array.Clear(previousMouseButtons);
      keys.Clear();
      previousKeys.Clear();
      fingers.Clear();
      previousFingers.Clear();
      quit = false;
      objects.Clear();
      started.Clear();
    }

    /// <summary>
    /// Plays one frame: Start once, then Update, on every enabled MonoBehaviour of an active object,
    /// objects in the order they were made and components in the order they were added.
    /// </summary>
    public static void PlayFrame() {
      touches.Clear();
      foreach (var finger in fingers) {
        bool held = previousFingers.TryGetValue(finger.Key, out Vector2 previous);
        Vector2 delta = held ? finger.Value - previous : new Vector2(0f, 0f);
        var phase = !held ? TouchPhase.Began : delta.x == 0f && delta.y == 0f ? TouchPhase.Stationary : TouchPhase.Moved;
        touches.Add(new Touch { fingerId = finger.Key, position = finger.Value, deltaPosition = delta, deltaTime = frameTime, tapCount = 1, phase = phase });
      }
      foreach (var finger in previousFingers.Where(f => !fingers.ContainsKey(f.Key))) {
        touches.Add(new Touch { fingerId = finger.Key, position = finger.Value, deltaTime = frameTime, tapCount = 1, phase = TouchPhase.Ended });
      }

      ForEachBehaviour(behaviour => {
        if (started.Add(behaviour)) {
          Call(behaviour, "Start");
        }
      });
      ForEachBehaviour(behaviour => {
        if (started.Contains(behaviour)) {
          Call(behaviour, "Update");
        }
      });

      Array.Copy(mouseButtons, previousMouseButtons, mouseButtons.Length);
      previousKeys.Clear();
      previousKeys.UnionWith(keys);
      previousFingers.Clear();
      foreach (var finger in fingers) {
        previousFingers.Add(finger.Key, finger.Value);
      }
    }

    private static void ForEachBehaviour(Action<MonoBehaviour> action) {
      // Objects made during the pass are reached too; each check is made just before the call.
      for (int i = 0; i < objects.Count; i++) {
        foreach (var behaviour in objects[i].components.OfType<MonoBehaviour>().ToList()) {
          if (behaviour.enabled && behaviour.gameObject.activeInHierarchy) {
            action(behaviour);
          }
        }
      }
    }

    private static void Call(MonoBehaviour behaviour, string method) {
      try {
        behaviour.GetType().GetMethod(method, Type.EmptyTypes)?.Invoke(behaviour, null);
      } catch (TargetInvocationException e) {
        Console.Error.WriteLine(e.InnerException);
      }
    }
  }
}
