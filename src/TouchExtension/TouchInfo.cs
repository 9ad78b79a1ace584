using System;
using UnityEngine;

/// <summary>
/// One pointer's state for a single frame. For touches, the flags come from the phase. For the
/// mouse, they come from button queries.
/// </summary>
public struct TouchInfo {
  public Vector2 deltaPosition;
  public float deltaTime;
  public int fingerId;
  public TouchPhase phase;
  public Vector2 position;
  public int tapCount;
  public bool isDown;
  public bool isPressed;
  public bool isReleased;
}

namespace TouchExtension {
  /// <summary>
  /// The Nullable overloads return false when there is no value, so a missing touch is not down,
  /// pressed or released. The IsUp variants then return true.
  /// </summary>
  internal static class Extensions {
    
    /* @NOTE Touch is a struct. This seems to work fine but I'm not sure if this is bad. */
    public static bool IsDown(this Touch touch) {
      // Ended and Canceled both count as not down.
      return touch.phase == TouchPhase.Began
      || touch.phase == TouchPhase.Moved
      || touch.phase == TouchPhase.Stationary;
    }

    public static bool IsUp(this Touch touch) {
      return !(IsDown(touch));
    }

    public static bool IsPressed(this Touch touch) {
      return touch.phase == TouchPhase.Began;
    }

    /// <summary>
    /// Canceled counts as a release, so callers end a drag either way.
    /// </summary>
    public static bool IsReleased(this Touch touch) {
      return touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
    }

    public static bool IsDown(this Nullable<Touch> touch) {
      return touch.HasValue && IsDown(touch.Value);
    }

    public static bool IsUp(this Nullable<Touch> touch) {
      return !(IsDown(touch));
    }

    public static bool IsPressed(this Nullable<Touch> touch) {
      return touch.HasValue && IsPressed(touch.Value);
    }

    public static bool IsReleased(this Nullable<Touch> touch) {
      return touch.HasValue && IsReleased(touch.Value);
    }

    public static bool IsDown(this Nullable<TouchInfo> touch) {
      return touch.HasValue && touch.Value.isDown;
    }

    public static bool IsUp(this Nullable<TouchInfo> touch) {
      return !(IsDown(touch));
    }

    public static bool IsPressed(this Nullable<TouchInfo> touch) {
      return touch.HasValue && touch.Value.isPressed;
    }

    public static bool IsReleased(this Nullable<TouchInfo> touch) {
      return touch.HasValue && touch.Value.isReleased;
    }
  }
}
