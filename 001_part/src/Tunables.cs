/*
 * Holds scene-wide tuning values. One MonoBehaviour instance exposes inspector-set sections of
 * curves, moving averages and numbers through the static field _, while pitch geometry, ball drag
 * and set-piece values live in static fields. Awake registers only the first instance and checks
 * that the AI search shapes are listed in the same order and with the same names as
 * AIShape.Shapes, so each enum value matches an array position.
 */
using UnityEngine;

public class Tunables : MonoBehaviour {
  public static Tunables _; // for easy statics access

  /// <summary>
  /// A later instance returns here and is not published through _.
  /// </summary>
  private void Awake() {
    if (_ != null) {
      return;
    }
    _ = this;
    int aishape_enum = 0;
    // Reads through _ right after it is set. Element i must be named after enum value i. A longer
    // array also fails, because an undefined enum value prints as its number, and the exception is
    // thrown with _ already assigned.
    foreach (AIShape aishape in _.ai.searches) {
      AIShape.Shapes en = (AIShape.Shapes)aishape_enum;
      if (en.ToString() != aishape.name) {
        throw new System.Exception("Enum and names given in inspector differ: " +
                                  ((AIShape.Shapes)aishape_enum).ToString() + " " + aishape.name);
      }
      aishape_enum++;
    }
  }

  [System.Serializable]
  public class AIShape {
    public string name;
    public NTSF areaSweep;
    /// <summary>
    /// Adds a half turn and wraps before sampling areaSweep, so the curve's input runs over (-1, 1]
    /// and direction 0 lands on 1.
    /// </summary>
    public float RadiusForUnitAngle(float unitAngle) {
      return areaSweep.f(MathsX.UnitAngleReset(unitAngle + 1f));
    }
    /// <summary>
    /// Samples the curve at testDir relative to shapeDir, shifted by a half turn. When testDir
    /// equals shapeDir it samples at 1, and in the opposite direction it samples at 0. The returned
    /// vector points along testDir with the sampled length.
    /// </summary>
    public Vec3 PointOnEdge(float shapeDir, float testDir) {
      Vec3 v = Vec3.FromUnitAngle(testDir);
      return v * areaSweep.f(MathsX.UnitAngleReset(testDir - shapeDir + 1f));
    }
    /// <summary>
    /// The order of these values must match the entries of ai.searches, which Awake checks by name.
    /// </summary>
    public enum Shapes {
      BestSafeDribble,
      BestDribble
    }
  }

  [System.Serializable]
  public class AnimationTunables {
    public MovingAverage_Vec3 movementVelocityAverage;
    public MovingAverage_Vec3_Polar facingAverage;
  }

  [System.Serializable]
  public class CameraTunables {
    public float distance;
    public float angle;

    public Vector3 environmentScale;

    public float spin;

    public NTSF horizontalPosTrack;
    public NTSF verticalPosTrack;
    public NTSF trackCurve;
    public NTSF aimZoomCurve;
    public MovingAverage_Vec3 aimingOffsetSmoothing;

    public float zoomInSize;
    public float zoomOutSize;
  }

  [System.Serializable]
  public class PlayerTunables {
    public float useFaceVelThreshold;

    public float speedFactor;

    public int aftertouchFrames;
    public float aftertouchStart;
    public NTSF dribbleKickCurve;
    public NTSF dribbleKickCurveY;
    public NTSF playerInputSpeedCurve;
    public NTSF aftertouchResponseXZ;
    public NTSF aftertouchResponseY;
    public NTSF dipPowerCurve;
    public NTSF dipHeightCurve;
    public NTSF dipStrengthCurve;
    public NTSF aimDistanceCurve;
    public NTSF shotPowerCurve;
    public NTSF shotPowerCurveY;
    public NTSF turningSlowDownCurve;
    public MovingAverage_fixed turningSlowDownCurveLag;
    public MovingAverage_fixed kickStrengthSpeedLag;
    public MovingAverage_fixed angularVelocityAverage;
  }

  [System.Serializable]
  public class JoystickerTunables {
    public float hysterisis;
    public float doNotSwitchBallDistance;
    public NTSF A;
    public NTSF ADAF;
    public NTSF B;
    public NTSF C;
    public NTSF D;
    public NTSF DDAF;
  }

  [System.Serializable]
  public class DribblingTunables {
    public float speedFactor;
    public float magnetCentreCorrection;
    public float magnetForwardDistance;
    public float magnetForwardDistanceStill;
    public float magnetHeight;
    public float magnetForce;
    public float magnetDamp;
    public float magnetPlayerSpeedFactor;
    public float stickySpinDamping;
    public float stickyCosAngle;
    public float stickyDistance;
    public float stickySpeed;
    public float verticalDribbleKickHeightThreshold;

    public float disengageDistance;

    public float tapSpinFactor;
  }

  [System.Serializable]
  public class InputTunables {
    public MovingAverage_fixed stickAngularVelocityAverage;
    public MovingAverage_fixed stickAngularVelocityAverage2;
    public MovingAverage_Vec3_Polar stick0MovingAverage;
    public MovingAverage_Vec3_Polar stick1MovingAverage;
    public MovingAverage_Vec3 zeroPointAverage;
    public float deadZone;
    public float deadZoneVita;
    public float deadZoneVelocityThreshold;
  }

  [System.Serializable]
  public class AITunables {
    public AIShape[] searches;
    public NTSF aiStickSimulationEase;
    public NTSF aiTacticsInterpolation;
  }

  [System.Serializable]
  public class NetworkTunables {
    public MovingAverage_Vec3 smoothing;
  }

  public static float ballPredictionK = 0.71f; // drag per tick
  /// <summary>
  /// Computed once from ballPredictionK when the static fields are initialized; assigning a new
  /// ballPredictionK later does not update it.
  /// </summary>
  public static float ballPredictionLogOfK = Mathf.Log(ballPredictionK);
  public AnimationTunables animation;
  public CameraTunables camera;
  public PlayerTunables player;
  public JoystickerTunables joysticker;
  public DribblingTunables dribbling;
  public InputTunables input;
  public AITunables ai;
  public NetworkTunables net;
  // introduce more tunables here.. you will get a new section
  // remember to initialize in the inspector in Unity!

  public static float pitchWidth = 34.88592f;
  public static float pitchLength = 53.17496f;
  public static float goalHalfWidth = 3.7076f;
  public static float goalHeight = 2.4884f;
  public static float goalDepth = 2.42108f;
  public static float penaltyAreaHalfWidth = 20.1168f;
  public static float penaltyAreaLength = 16.4592f;
  /// <summary>
  /// Derived once from pitchLength when the static fields are initialized, so later changes to
  /// pitchLength do not change it.
  /// </summary>
  public static float penaltyMarkDepth = pitchLength - 10.972799f;

  public static float centerCircleRadius = 9.144f;
  public static float freeKickExclusionRadius = 9.144f;

  public static float coefficientOfRestitution = 0.7f;
  public static float passSearchMargin = 0.2f;
  public static float passCheckInterceptorBoostFactor = 1.25f;
  public static float dribbleCheckMargin = 0.1f;

  public static float farTouch = 0.7f;
  public static float farTouchY = 1.5f;

  public static float cornerShotZTarget = 5.0f;
  public static float cornerShotXAccurracy = 4.0f;
  public static float cornerShotZAccurracy = 4.0f;
  public static float cornerShotDuration = 3f;
  public static float cornerShotDurationAccurracy = 0.5f;
  public static float wallDistanceFromKicker = 10.0584f;

  public static int MaxTeamSize = 11;
}
