// Stand-in for the Unity engine's input, time, device and application queries: only the members
// that the scripts call. The host sets the input on Engine before each frame.
namespace UnityEngine {
  public enum KeyCode {
    None,
    Escape,
    LeftAlt,
    RightAlt,
    Menu
  }

  public enum TouchPhase {
    Began,
    Moved,
    Stationary,
    Ended,
    Canceled
  }

  public enum DeviceType {
    Desktop,
    Handheld
  }

  public struct Touch {
    public int fingerId;
    public Vector2 position;
    public Vector2 deltaPosition;
    public float deltaTime;
    public int tapCount;
    public TouchPhase phase;
  }

  public static class Input {
    public static Vector3 mousePosition { get { return Engine.mousePosition; } }

    public static int touchCount { get { return Engine.touches.Count; } }

    public static Touch GetTouch(int index) {
      return Engine.touches[index];
    }

    public static bool GetMouseButton(int button) {
      return Engine.mouseButtons[button];
    }

    public static bool GetMouseButtonDown(int button) {
      return Engine.mouseButtons[button] && !Engine.previousMouseButtons[button];
    }

    public static bool GetMouseButtonUp(int button) {
      return !Engine.mouseButtons[button] && Engine.previousMouseButtons[button];
    }

    public static bool GetKeyDown(KeyCode key) {
      return Engine.keys.Contains(key) && !Engine.previousKeys.Contains(key);
    }
  }

  public static class SystemInfo {
    public static DeviceType deviceType { get { return Engine.deviceType; } }
  }

  public static class Time {
    /// <summary>
    /// Always one sixtieth of a second in this stub, unlike Unity, where deltaTime is the measured
    /// time since the previous frame.
    /// </summary>
    public static float deltaTime { get { return Engine.frameTime; } }
  }

  public static class Application {
    public static void Quit() {
      Engine.quit = true;
    }
  }
}
