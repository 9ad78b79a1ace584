/*
 * Gives one per-finger query that works with real touches on non-desktop devices and with the
 * mouse on desktop. The input mode is chosen once in Start. In mouse mode, Update records the
 * current and previous mouse positions so Get can report movement. Get returns a TouchInfo, or
 * null when that finger or button is not active. Both paths derive the phase the same way: pressed
 * gives Began, released gives Ended, no movement gives Stationary, and anything else gives Moved.
 */
using UnityEngine;
using TouchExtension;


public class Touches : MonoBehaviour {
  private Vector2 mousePosition;
  private Vector2 prevMousePosition;
  private bool useTouch = false;


  public void Start() {
    useTouch = SystemInfo.deviceType != DeviceType.Desktop; 
    mousePosition = Input.mousePosition;
    prevMousePosition = mousePosition;
  }

  public void Update() {
    if (!this.useTouch) {
      prevMousePosition = mousePosition;
      mousePosition = Input.mousePosition;
    }
  }

  public bool UseTouch() {
    return this.useTouch;
  }

  public TouchInfo? Get(int fingerId) {
    TouchInfo? touchInfo = null;
    // mouse fallback
    if (!useTouch) {
      // Only fingerIds 0 to 2 map to mouse buttons; others yield null.
      if (fingerId < 0 || fingerId > 2) {
        touchInfo = null;
      } else {
        // Reported while the button is held and on its release frame, where isDown is false and
        // isReleased is true.
        if (!Input.GetMouseButton(fingerId) && !Input.GetMouseButtonUp(fingerId)) {
          touchInfo = null;
        } else {
          var info = new TouchInfo();
          info.deltaPosition = mousePosition - prevMousePosition;
          info.deltaTime = Time.deltaTime;
          info.fingerId = fingerId;
          info.position = mousePosition;
          // The mouse has no tap count, so -1 marks it.
          info.tapCount = -1;
          info.isDown = Input.GetMouseButton(fingerId);
          info.isPressed = Input.GetMouseButtonDown(fingerId);
          info.isReleased = Input.GetMouseButtonUp(fingerId);
          if (info.isPressed) {
            info.phase = TouchPhase.Began;
          } else if (info.isReleased) {
            info.phase = TouchPhase.Ended;
          } else if (Mathf.Approximately(info.deltaPosition.x, 0f)
            && Mathf.Approximately(info.deltaPosition.y, 0f)) {
            info.phase = TouchPhase.Stationary;
          } else {
            info.phase = TouchPhase.Moved;
          }

          touchInfo = info;
        }
      }
    } else {
      // Returns the first touch with a matching fingerId, or null if none is present.
      for (int i = 0; i < Input.touchCount; i++) {
        var touch = Input.GetTouch(i);
        if (touch.fingerId == fingerId) {
          var info = new TouchInfo();
          info.deltaPosition = touch.deltaPosition;
          info.deltaTime = touch.deltaTime;
          info.fingerId = touch.fingerId;
          info.position = touch.position;
          info.tapCount = touch.tapCount;
          info.isDown = touch.IsDown();
          info.isPressed = touch.IsPressed();
          // IsReleased covers both Ended and Canceled, so a canceled touch is reported as Ended.
          info.isReleased = touch.IsReleased();
          if (info.isPressed) {
            info.phase = TouchPhase.Began;
          } else if (info.isReleased) {
            info.phase = TouchPhase.Ended;
          } else if (Mathf.Approximately(info.deltaPosition.x, 0f)
            && Mathf.Approximately(info.deltaPosition.y, 0f)) {
            info.phase = TouchPhase.Stationary;
          } else {
            info.phase = TouchPhase.Moved;
          }
          
          touchInfo = info;
          break;
        }
      }
    }

    return touchInfo;
  }
}
