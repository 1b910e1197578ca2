/*
 * Manages a set of scene cameras. Start snapshots each camera's projection, position, rotation and
 * scale; SetCamera restores every snapshot and enables one camera. Interpolate blends toward a
 * target camera while driving EnvironmentScaler's skew. The class also exposes main-camera
 * properties to a Game.Camera module created in Awake and started in Start.
 * ClampWorldCoordinatesToVisibleArea projects the view onto the y = 0 plane and pulls outside
 * points back to its edge along a line from the centre.
 */
using Game;
using System.Linq;
using Obbetia.InputModule;
using Obbetia.Platform;
using Obbetia.Missions;
using Obbetia.Tools;
using UnityEngine;
using static UnityEngine.GameObject;

public class UCamera : MonoBehaviour, CameraPlatform
{
  public static UCamera _;
  private UnityEngine.Camera mCam;
  public int debugFontSize = 20;
  public float zoomOverride = 0;

  public Font debugFont;
  public bool showDebug;
  public bool showRecorder;
  public bool showStacks;
  public bool showIntercepts;
  public bool showJoysticks;
  public bool showDebugMessages;
  public bool showNetwork;
  public bool showShirts;
  public bool showAnimationInfo;
  public bool showDribbleInfo;
  public bool showAIStats;
  public bool showChasers;
  public bool showPassing;
  public bool showKeeperAI;
  public bool showAISearches;
  public bool camerafollowPlayer;
  public bool cameraFollowHome;
  public bool showNetworkLagInfo;
  public bool showInput;
  public bool showJoysticker;
  public bool fixedLag;

  /// <summary>
  /// Index 0 is treated as the main camera by isMainCam, SetCamera and Interpolate.
  /// </summary>
  public UnityEngine.Camera[] cameras;
  /// <summary>
  /// Snapshots filled in Start; SetCamera and Interpolate index them, so neither can run before
  /// Start.
  /// </summary>
  private UnityEngine.Matrix4x4[] camMatrices;
  private Vector3[] camPositions;
  private Vector3[] camScale;
  private UnityEngine.Quaternion[] camRotations;
  public int cameraMode__;

  // Debug Info
  public string[] logLinesShowTags;

  public string aiStats;
  public string aiStatus;
  public string aiStatusLast;
  public string aiStatus2;
  public Vector3 aiDribblePoint;

  public string debugNetworkLagInfo;
  
  private Game.Camera module;


  public int cameraMode
  {
    get
    {
      return cameraMode__;
    }
  }
  
  public int currentCamIndex = 0;
  public bool isMainCam
  {
    get
    {
      return currentCamIndex == 0;
    }
  }

  private Vector3 positionOverride = Vector3.zero;

  /// <summary>
  /// Every camera is reset to its snapshot and disabled first, leaving only cameras[c] enabled.
  /// With keepCurrent the index and skew are left unchanged, so a later Interpolate still blends
  /// from the previous current camera.
  /// </summary>
  public void SetCamera(int c, bool keepCurrent=false)
  {
    //default all cameras to main
    int i = 0;
    foreach(UnityEngine.Camera cam in cameras)
    {
      cam.enabled = false;
      cam.ResetProjectionMatrix();
      cam.transform.position = camPositions[i];
      cam.transform.localScale = camScale[i];
      cam.transform.rotation = camRotations[i];
      ++i;
    }
    cameras[c].enabled = true;

    if(!keepCurrent)
    {
      if(c == 0)
      {
        EnvironmentScaler._.Skew(1);
      }

      currentCamIndex = c;
    }
  }

  /// <summary>
  /// t runs 0 to 1, and the Lerp calls clamp it. Going to main blends the current camera from its
  /// snapshot to camera 0's live values with skew t. From main, the target camera moves from camera
  /// 0's values to its snapshot with skew 1 - t. Between two non-main cameras, the current camera
  /// moves between the snapshots and skew is untouched. Example: t = 0.25 toward main sets skew
  /// 0.25.
  /// </summary>
  public void Interpolate(int to, float t)
  {
    if (to == 0)
    {
      cameras[currentCamIndex].projectionMatrix =
        MatrixLerp(camMatrices[currentCamIndex],
        cameras[0].projectionMatrix, t);

      cameras[currentCamIndex].transform.position =
        Vector3.Lerp(camPositions[currentCamIndex],
        cameras[0].transform.position, t);

      cameras[currentCamIndex].transform.localScale =
        Vector3.Lerp(camScale[currentCamIndex],
        cameras[0].transform.localScale, t);

      cameras[currentCamIndex].transform.rotation =
        UnityEngine.Quaternion.Lerp(camRotations[currentCamIndex],
        cameras[0].transform.rotation, t);

      EnvironmentScaler._.Skew(t);
    }
    else if (currentCamIndex == 0)
    {
      cameras[to].projectionMatrix =
        MatrixLerp(cameras[0].projectionMatrix,
        camMatrices[to], t);

      cameras[to].transform.position =
        Vector3.Lerp(cameras[0].transform.position,
        camPositions[to], t);

      cameras[to].transform.localScale =
        Vector3.Lerp(cameras[0].transform.localScale,
        camScale[to], t);

      cameras[to].transform.rotation =
        UnityEngine.Quaternion.Lerp(cameras[0].transform.rotation,
        camRotations[to], t);
      EnvironmentScaler._.Skew(1-t);
    }
    else
    {
      cameras[currentCamIndex].projectionMatrix =
        MatrixLerp(camMatrices[currentCamIndex],
        camMatrices[to], t);

      cameras[currentCamIndex].transform.position =
        Vector3.Lerp(camPositions[currentCamIndex],
        camPositions[to], t);
      
      cameras[currentCamIndex].transform.localScale =
        Vector3.Lerp(camScale[currentCamIndex],
        camScale[to], t);

      cameras[currentCamIndex].transform.rotation =
        UnityEngine.Quaternion.Lerp(camRotations[currentCamIndex],
        camRotations[to], t);
    }
  }
  
  void Awake()
  {
    _ = this;
    
    module = new Game.Camera(this);
  }

  void Start()
  {
    camMatrices = new UnityEngine.Matrix4x4[cameras.Length];
    camPositions = new Vector3[cameras.Length];
    camRotations = new UnityEngine.Quaternion[cameras.Length];
    camScale = new Vector3[cameras.Length];
    for (int i = 0; i < cameras.Length; i++)
    {
      camMatrices[i] = cameras[i].projectionMatrix;
      camPositions[i] = cameras[i].transform.position;
      camRotations[i] = cameras[i].transform.rotation;
      camScale[i] = cameras[i].transform.localScale;
    }
    module.Start();
  }

  public static Matrix4x4 MatrixLerp(Matrix4x4 from, Matrix4x4 to, float time)
  {
    Matrix4x4 ret = new Matrix4x4();
    // Lerps all 16 elements independently through the indexer; for example, an element going from
    // 2 to 4 at time 0.5 gives 3.
    for (int i = 0; i < 16; i++)
    {
      ret[i] = Mathf.Lerp(from[i], to[i], time);
    }
    return ret;
  }
  
  void Update()
  {
    if (Frame.skipUpdate) return;
  }

  public float orthographicSize
  {
    get { return UnityEngine.Camera.main.orthographicSize; }
    // A nonzero zoomOverride replaces whatever size is assigned, so zoom requests have no effect
    // while it is set.
    set
    {
      if (UnityEngine.Camera.main != null)
      {
        if (zoomOverride == 0) UnityEngine.Camera.main.orthographicSize = value;
        else
          UnityEngine.Camera.main.orthographicSize = zoomOverride;
      }
    }
  }

  public Quat orientation
  {
    get { return (Quat)transform.rotation; }
    set { transform.rotation = new UnityEngine.Quaternion(value.x, value.y, value.z, value.w); }
  }

  public Vector3 position
  {
    set { transform.position = new Vector3(value.x, value.y, value.z); }
  }

  public Vector3 ClampWorldCoordinatesToVisibleArea(Vector3 p, out bool clamped)
  {
    clamped = true;

    Ray topLeftRay = UnityEngine.Camera.main.ViewportPointToRay(new Vector3(0, 0, 0));
    Ray bottomRightRay = UnityEngine.Camera.main.ViewportPointToRay(new Vector3(1, 1, 0));
    Ray middleRay = UnityEngine.Camera.main.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));

    // Moves along each corner ray to y = 0. With origin y 10 and direction y -0.5 the ratio is
    // -20, so origin + 20·direction lands at height 0.
    Vector3 tl = topLeftRay.origin - topLeftRay.direction * (topLeftRay.origin.y / topLeftRay.direction.y);
    Vector3 br = bottomRightRay.origin - bottomRightRay.direction * (bottomRightRay.origin.y / bottomRightRay.direction.y);

    // The other two corners are built from tl and br, treating the visible ground area as an
    // x/z-aligned rectangle.
    Vector3 bl = new Vector3(tl.x, 0, br.z);
    Vector3 tr = new Vector3(br.x, 0, tl.z);
    Vector3 mi = middleRay.origin - middleRay.direction * (middleRay.origin.y / middleRay.direction.y);

    if (p.x >= tl.x && p.x <= br.x && p.z >= tl.z && p.z <= br.z)
    {
      clamped = false;
      return p;
    }

    // Intersects one edge with the line from the centre through p. ts[0] in [0, 1] puts the hit on
    // the edge segment, and ts[1] >= 0 is taken as the hit lying on p's side of the centre. The
    // result keeps p's height.
    float[] ts = Intersects.LineIntersectTs((Vec3)tl, (Vec3)(bl - tl), (Vec3)mi, (Vec3)(p - mi));
    if (ts[0] >= 0 && ts[0] <= 1 && ts[1] >= 0)
    {
      Vector3 ret = tl + (bl - tl) * (ts[0]);
      ret.y = p.y;
      return ret;
    }
    ts = Intersects.LineIntersectTs((Vec3)tl, (Vec3)(tr - tl), (Vec3)mi, (Vec3)(p - mi));
    if (ts[0] >= 0 && ts[0] <= 1 && ts[1] >= 0)
    {
      Vector3 ret = tl + (tr - tl) * (ts[0]);
      ret.y = p.y;
      return ret;
    }
    ts = Intersects.LineIntersectTs((Vec3)br, (Vec3)(bl - br), (Vec3)mi, (Vec3)(p - mi));
    if (ts[0] >= 0 && ts[0] <= 1 && ts[1] >= 0)
    {
      Vector3 ret = br + (bl - br) * (ts[0]);
      ret.y = p.y;
      return ret;
    }
    ts = Intersects.LineIntersectTs((Vec3)br, (Vec3)(tr - br), (Vec3)mi, (Vec3)(p - mi));
    if (ts[0] >= 0 && ts[0] <= 1 && ts[1] >= 0)
    {
      Vector3 ret = br + (tr - br) * (ts[0]);
      ret.y = p.y;
      return ret;
    }

    // Reached only when none of the four edge tests matched.
    throw new System.Exception("Should never get here");

  }
}
