using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The button a player presses to say they are ready. It also runs the countdown that the screen
/// starts once every player is ready, showing the seconds left.
/// </summary>
public class ReadyButton : ExtendedButton
{
	[Space(5)]
	public Text countDownText;

	float m_remaining;
	bool m_fired;
	Action m_onDone;

	/// <summary>
	/// True from StartCountDown until StopCountDown, also once the countdown has finished, so a
	/// screen polling it does not start a finished countdown again.
	/// </summary>
	public bool counting { get; private set; }

	/// <summary>
	/// Counts down the seconds over the following frames, then calls onDone once.
	/// </summary>
	public void StartCountDown(float seconds, Action onDone)
	{
		m_remaining = seconds;
		m_onDone = onDone;
		m_fired = false;
		counting = true;
		ShowCountDown();
	}

	/// <summary>
	/// Cancels the countdown; onDone is not called.
	/// </summary>
	public void StopCountDown()
	{
		counting = false;
		m_onDone = null;
		ShowCountDown();
	}

	protected virtual void Update()
	{
		if (!counting || m_fired)
		{
			return;
		}

		m_remaining -= Time.deltaTime;
		if (m_remaining <= 0f)
		{
			m_remaining = 0f;
			m_fired = true;
			Action onDone = m_onDone;
			m_onDone = null;
			ShowCountDown();
			if (onDone != null)
			{
				onDone();
			}
			return;
		}

		ShowCountDown();
	}

	void ShowCountDown()
	{
		if (countDownText == null)
		{
			return;
		}

		// Whole seconds rounded up, so 2.4 s left shows "3" and the last second shows "1".
		bool show = counting && !m_fired;
		countDownText.gameObject.SetActive(show);
		if (show)
		{
			countDownText.text = Mathf.CeilToInt(m_remaining).ToString();
		}
	}
}
