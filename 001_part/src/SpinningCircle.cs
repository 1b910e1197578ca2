using UnityEngine;

/// <summary>
/// A component that makes a GameObject rotate 360 degrees infinitely.
/// </summary>
public class SpinningCircle : MonoBehaviour
{
    /// <summary>
    /// How quickly the rotation is.
    /// </summary>
    [Tooltip("Degrees per second")]
    public float spinningSpeed = 210.0f;

    /// <summary>
    /// Should the rotation start right away or wait until Play() is called.
    /// </summary>
    public bool playOnEnable;

    // Private attributes

    private bool m_playing;
    private float m_angle;

    // Public methods

    /// <summary>
    /// Starts the rotation.
    /// </summary>
    public virtual void Play()
    {
        m_playing = true;
    }

    /// <summary>
    /// Stops the rotation.
    /// </summary>
    /// <param name="reset">Should we reset the rotation of the GameObject to 0.</param>
    public virtual void Stop(bool reset = false)
    {
        m_playing = false;
        if (reset)
        {
            // Both the stored angle and the transform are reset so the next Play starts from
            // upright.
            m_angle = 0;
            transform.eulerAngles = Vector3.zero;
        }
    }

    // Unity methods

    /// <summary>
    /// Advances the rotation while playing.
    /// </summary>
    protected virtual void Update()
    {
        if (!m_playing)
        {
            return;
        }
        // Angle is kept within [0, 360) so it cannot grow without limit during long spins.
        m_angle += Time.deltaTime * spinningSpeed;
        m_angle %= 360f;
        transform.eulerAngles = new Vector3(0, 0, m_angle);
    }

    /// <summary>
    /// Starts the rotation if playOnEnable is set.
    /// </summary>
    protected virtual void OnEnable()
    {
        if (playOnEnable)
        {
            Play();
        }
    }
}
