using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A component that makes a UI element pulse like a beacon: it grows from startScale to endScale
/// while fading out, then starts over.
/// </summary>
public class BeaconEffect : MonoBehaviour
{
    /// <summary>
    /// How long one pulse lasts.
    /// </summary>
    [Tooltip("Seconds per pulse")]
    public float period = 1.0f;

    public float startScale = 1.0f;
    public float endScale = 2.0f;

    /// <summary>
    /// Should the pulse start right away or wait until Play() is called.
    /// </summary>
    public bool playOnEnable;

    // Private attributes

    private bool m_playing;
    private float m_time;
    private Graphic m_graphic;

    // Public methods

    /// <summary>
    /// Starts pulsing, from where the last Stop left it.
    /// </summary>
    public virtual void Play()
    {
        m_playing = true;
    }

    /// <summary>
    /// Stops pulsing.
    /// </summary>
    /// <param name="reset">Should we put the element back to the start of a pulse.</param>
    public virtual void Stop(bool reset = false)
    {
        m_playing = false;
        if (reset)
        {
            m_time = 0;
            Apply(0f);
        }
    }

    // Unity methods

    /// <summary>
    /// Advances the pulse while playing.
    /// </summary>
    protected virtual void Update()
    {
        if (!m_playing || period <= 0f)
        {
            return;
        }
        // Time is kept within [0, period) so each pulse starts over from the start scale.
        m_time += Time.deltaTime;
        m_time %= period;
        Apply(m_time / period);
    }

    /// <summary>
    /// Starts the pulse if playOnEnable is set.
    /// </summary>
    protected virtual void OnEnable()
    {
        if (playOnEnable)
        {
            Play();
        }
    }

    /// <summary>
    /// Shows the pulse at t, from 0 (start scale, opaque) to 1 (end scale, transparent).
    /// </summary>
    private void Apply(float t)
    {
        float scale = Mathf.Lerp(startScale, endScale, t);
        transform.localScale = new Vector3(scale, scale, 1f);

        if (m_graphic == null)
        {
            m_graphic = GetComponent<Graphic>();
        }
        if (m_graphic != null)
        {
            Color color = m_graphic.color;
            color.a = 1f - t;
            m_graphic.color = color;
        }
    }
}
