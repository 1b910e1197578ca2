/*
 * Measures frame rate from real time in Update. Each measured frame's render FPS feeds a 50-sample
 * moving average and running min and max. A logic FPS is derived by dividing the same gap by how
 * many Game.Frame frames advanced since the last measurement. The Start coroutine restarts a
 * stopwatch at the end of every rendered frame.
 */
using UnityEngine;
using System.Collections;

public class FPSCounter : MonoBehaviour
{
  /// <summary>
  /// Static instance, assigned in Awake.
  /// </summary>
  public static FPSCounter _;

  /// <summary>
  /// Minimums start at int.MaxValue and maximums at int.MinValue, so the first sample replaces
  /// both.
  /// </summary>
  private int minRenderFPS = int.MaxValue, maxRenderFPS = int.MinValue;
  private int minLogicFPS = int.MaxValue, maxLogicFPS = int.MinValue;

  private float prevTimeMs, prevLogTime;
  private float elapsedRenderMs, elapsedLogicMs;
  private float renderFPS, logicFPS;
  private int renderCount, logicCount;

  public MovingAverage_fixed renderAvgFPS;
  private MovingAverage_fixed logicAvgFPS;

  public bool showDetails = true;
  public bool showMemAlloc = true;

  public bool logInConsole = true;
  
  private int count = 0;
  private System.Diagnostics.Stopwatch stopWatch = new System.Diagnostics.Stopwatch();
  private System.Diagnostics.Stopwatch stopWatch2 = new System.Diagnostics.Stopwatch();

  private int timePadding = 0;

  private System.Collections.Generic.List<float> frameDeltas = new System.Collections.Generic.List<float>();
  private System.Collections.Generic.List<float> frameUnused = new System.Collections.Generic.List<float>();
  private System.Collections.Generic.List<float> frameTimestamp = new System.Collections.Generic.List<float>();

  private int frameDeltasStart = 0;
  private long lastTicks;

  void Awake()
  {
    _ = this;
  }

  
  IEnumerator Start()
  {
    stopWatch2.Start();

    renderCount = 0;
    logicCount = 0;
    renderAvgFPS = new MovingAverage_fixed(50, 50);
    logicAvgFPS = new MovingAverage_fixed(50, 50);
    prevTimeMs = Time.realtimeSinceStartup * 1000f;
    prevLogTime = Time.realtimeSinceStartup;

    Debug.Log("$WHITE FPSCounter start");

    while (true)
    {
      yield return new WaitForEndOfFrame();
      
      stopWatch.Reset();
      stopWatch.Start();
    }
  }

  void Update()
  {
    count++;
    float curTimeMs = Time.realtimeSinceStartup * 1000f;

    float elapsedMs = curTimeMs - prevTimeMs;
    if (elapsedMs <= 1f)
    {
      //Note: sometimes Update > 1 time in the same frame, skip those for ewma smoothing
      return;
    }

    elapsedRenderMs = elapsedMs;
    // Example: a 16.7 ms gap gives 1000 / 16.7 ≈ 59.9 FPS, and the int casts below truncate it to
    // 59 for min and max.
    renderFPS = 1000f / elapsedRenderMs;
    renderAvgFPS.Next(renderFPS);

    minRenderFPS = Mathf.Min(minRenderFPS, (int)renderFPS);
    maxRenderFPS = Mathf.Max(maxRenderFPS, (int)renderFPS);

    if (Game.Frame.frameCount > logicCount)
    {
      // Example: if the game frame counter advanced by 2 during a 33.4 ms gap, each logic frame
      // counts as 16.7 ms, about 60 logic FPS. With no advance this block is skipped, so there is
      // no division by zero.
      elapsedLogicMs = elapsedMs / (Game.Frame.frameCount - logicCount);
      logicFPS = 1000f / elapsedLogicMs;
      logicAvgFPS.Next(logicFPS);

      minLogicFPS = Mathf.Min(minLogicFPS, (int)logicFPS);
      maxLogicFPS = Mathf.Max(maxLogicFPS, (int)logicFPS);
    }
    prevTimeMs = curTimeMs;

    renderCount++;
    // Stores the last seen game frame number rather than a count of measurements, so the next
    // difference is relative to this Update.
    logicCount = Game.Frame.frameCount;

    if (logInConsole && Time.realtimeSinceStartup - prevLogTime > 1.0f)
    {
      prevLogTime = Time.realtimeSinceStartup;
    }
  }
}
