/*
 * Moves this object's transform toward a target point, one step per frame. MoveTo stores the
 * target, stop mode, step rule, squared hit radius and callbacks, then enables the component.
 * Start disables it, so Update runs only after a MoveTo call. Each Update moves a fraction of the
 * remaining distance. Unless the mode is Continue, it then checks arrival, disables itself and
 * calls onStep followed by onDone. Only Point targets and Lerp steps are handled.
 */
using UnityEngine;
using Nemerle.Builtins;
using Nemerle.Core;


public class Mover : MonoBehaviour {
  public abstract class Target {
    public class Point : Target {
      public readonly Vector3 point;

      public Point(Vector3 point) {
        this.point = point;
      }
    }
  }

  public abstract class Step {
    public class Lerp : Step {
      /// <summary>
      /// For example, t = 5 at deltaTime 0.02 covers 10% of the remaining distance each frame.
      /// Vector3.Lerp clamps the fraction, so a product of 1 or more lands on the target.
      /// </summary>
      public readonly float t; // t * Time.deltaTime

      public Lerp(float t) {
        this.t = t;
      }
    }
  }

  // Constants
  public const float defaultSqrHitRadius = 0.05f;

  // State
  private Target target;
  private AtTarget atTarget;
  private Step step;
  /// <summary>
  /// Compared against squared distance, so the default 0.05 is a distance of about 0.22.
  /// </summary>
  private float sqrHitRadius;
  private FunctionVoid<Mover> onDone;
  private FunctionVoid<Mover> onStep;
 
  
  public void Start() {
    this.enabled = false;
  }

  public enum AtTarget {
    StopAt, // Are exactly at target
    StopShort, // Are close enough to target
    Continue // Continue moving
  }

  public void MoveTo(Target target
    , AtTarget atTarget
    , Step step
    , FunctionVoid<Mover> onDone
    , FunctionVoid<Mover> onStep) {
    // Lets callers pass callbacks while keeping the default radius.
    MoveTo(target, atTarget, step, defaultSqrHitRadius, onDone, onStep);
  }

  public void MoveTo(Target target
    , AtTarget atTarget
    , Step step
    , float sqrHitRadius = defaultSqrHitRadius
    , FunctionVoid<Mover> onDone = null
    , FunctionVoid<Mover> onStep = null) {
    this.target = target;
    this.atTarget = atTarget;
    this.step = step;
    this.sqrHitRadius = sqrHitRadius;
    this.onDone = onDone;
    this.onStep = onStep;

    this.enabled = true;
  }

  public void Update() {
    Vector3 targetPoint;
    var point = this.target as Target.Point;
    if (point != null) {
      targetPoint = point.point;
    } else {
      // Any other target type, including null, throws.
      throw new MatchFailureException();
    }

    Vector3 pos;
    var lerp = this.step as Step.Lerp;
    if (lerp != null) {
      pos = Vector3.Lerp(transform.position, targetPoint, lerp.t * Time.deltaTime);
    } else {
      throw new MatchFailureException();
    }
    transform.position = pos;


    // In Continue mode the object never stops, onDone is never called and onStep fires every
    // frame.
    if (atTarget != AtTarget.Continue) {
      var diff = targetPoint - transform.position;
      var dist = diff.sqrMagnitude;
      if (dist <= sqrHitRadius || Mathf.Approximately(dist, sqrHitRadius)) {
        // Disabling comes before the callbacks, so a MoveTo call made inside onDone re-enables the
        // component and is not undone.
        this.enabled = false;
        if (atTarget == AtTarget.StopAt) {
          this.transform.position = targetPoint;
        }
        onStep?.apply_void(this);
        onDone?.apply_void(this);
        return;
      }
    }
    
    // Step callback
    onStep?.apply_void(this);
  }
}
