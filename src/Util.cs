/*
 * Shared grid helpers. ToDirection4 reduces a vector to its dominant axis, and the Repeat
 * overloads wrap a value into the range [min, max).
 */
using System;
using UnityEngine;

public enum Direction4 {
  Up,
  Down,
  Left,
  Right
}

public struct IntVector2 {
  public int x;
  public int y;

  public IntVector2(int x, int y) {
    this.x = x;
    this.y = y;
  }
}

public class Util {
  
  public static Direction4 ToDirection4(Vector3 vec) { 
    if (vec.x == 0f && vec.y == 0f)
      throw new ArgumentException("Vector has no direction");
    else {
      var x = Mathf.Abs(vec.x);
      var y = Mathf.Abs(vec.y);

      // Ties go to the vertical axis: (1, 1) gives Up and (1, -1) gives Down.
      if (x > y) { // left or right
        return vec.x > 0 ? Direction4.Right : Direction4.Left;
      } else if (vec.y > 0) { // up or down
          return Direction4.Up;
      } else {
        return Direction4.Down;
      }
    }
  }

  public static int Repeat(int t, int length)
  {
    return Repeat(t, 0, length);
  }

  public static int Repeat(int t, int min, int max)
  {
    int res = t;
    int span = checked(max - min);
    // Shifts by whole spans until the value is in range, and expects min < max. Repeat(-1, 0, 4)
    // gives 3, and Repeat(9, 0, 4) goes 9, 5, 1.
    while (res < min)
      res = checked(res + span);
    while (res >= max)
      res = checked(res - span);
    return res;
  } 

  public static float Repeat(float t, float length) {
    return Mathf.Repeat(t, length);
  }
  public static float Repeat (float t, float min, float max) {
    // Shifts to a zero base, wraps, then shifts back. Repeat(5.5, 1, 4) gives Mathf.Repeat(4.5, 3)
    // + 1, which is 2.5.
    return (Mathf.Repeat (t - min, max - min) + min);
  }
}
