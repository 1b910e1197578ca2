/*
 * Central game audio: a persistent singleton owns one child AudioSource per Chan2D channel and
 * plays one-shot effects, music and an ambient crowd. Music alternates between the two music
 * channels, so the previous track can fade out while a new one starts. The music fade and the
 * crowd's AmbientCrowd procedures advance only when StepUpdate is called. Each volume is a product
 * of the static VolumeLevels multipliers, and UpdateAudioPreferences reloads three of them from
 * SessionData. The static crowdOn flag is shared by the public crowd methods and the procedures,
 * and it gates the crowd's extra sounds.
 */
using UnityEngine;
using System.Collections;

public class AudioManager : MonoBehaviour {
	/// <summary>
	/// Static gain multipliers, combined by product at each play call. UpdateAudioPreferences
	/// overwrites fx, crowd and music, and the crowd fade-in also ramps crowd.
	/// </summary>
	public class VolumeLevels {
		public static float refWhistle = 0.4f;
		public static float crowd = 1.0f;
		public static float ambientCrowd = 0.4f;
		public static float transitionCrowd = 0.2f;
		public static float transientCrowd = 0.5f;
		public static float excitedCrowd = 0.75f;
		public static float music = 1.0f;
		public static float startMatchMusic = 0.5f;
		public static float fx = 1.0f;
		public static float drums = 0.4f;
		public static float horns = 0.4f;
		public static float ballTap = 0.3f;
	}

	/// <summary>
	/// Each value indexes m2Dsrc. ExcitedCrowd shares AmbientExcited's value, so it adds no source,
	/// and COUNT is the number of distinct channels, 14.
	/// </summary>
	public enum Chan2D {
		MusicA,
		MusicB,
		AmbientA,
		AmbientB,
		AmbientEffect,
		AmbientTransition,
		AmbientExcited,
		ExcitedCrowd = AmbientExcited,

		KickBall,
		BallGround,
		BallHit,
		Player,
		Referee,
		DebugNotify,
		Crowd,

		COUNT
	}
	
	public AudioClip debugErrorPing;

	public static bool crowdOn = false;
	/// <summary>
	/// Which of AmbientA and AmbientB holds the current crowd loop; the other one receives the next
	/// loop during a crossfade.
	/// </summary>
	Chan2D ambientChannel = Chan2D.AmbientA;
	Chan2D fadeoutChannel = Chan2D.MusicB;

	public float currentAmbientVolumeModifier;
	public float currentAmbientPitchModifier;

	public AudioClip mainMenuTrack;
	public AudioClip startMatchJingle;
	public AudioClip creditsMusic;

	public AudioClip[] audioCrowdLoop;
	public AudioClip[] audioClipTransition;
	public AudioClip crowdExcited;
	public AudioClip audioClipAmbientDrum;
	public AudioClip[] audioClipAmbientHorns;

	public AudioClip kickBallShoot;
	
	public AudioClip ballBounce;
	/// <summary>
	/// Time of the last call to each throttled effect, used to drop repeats that come closer than
	/// 0.2 s.
	/// </summary>
	float ballBounceLast;
	
	public AudioClip ballHitAds;
	float ballHitAdsLast;

	public AudioClip ballHitPractice;
	float ballHitPracticeLast;

	public AudioClip ballTap;

	// player-related
	public AudioClip slide;
	public AudioClip crunch;

	public AudioClip ballHitPost;
	float ballHitPostLast;

	public AudioClip refereeWhistle;
	public AudioClip bell;

	public AudioClip header;

	public AudioClip refereeWhistleShort;
	public AudioClip refereeWhistleLong;

	public AudioClip refereeWhistleFullTime;
	public AudioClip refereeWhistleHalfTime;
	public AudioClip refereeWhistleStartMatch;

	public AudioClip startMatchMusic;
	public AudioClip halfTimeMatchMusic;
	public AudioClip fullTimeMatchMusic;

	public AudioClip crowdCheer;
	public AudioClip[] crowdMisses;
	public AudioClip crowdBoo;
	public AudioClip crowdRedCard;

	public static AudioManager _;

	AudioSource[] m2Dsrc;

	/// <summary>
	/// Channel of the most recent PlayMusic call. It defaults to MusicA, so the first track goes to
	/// MusicB.
	/// </summary>
	Chan2D musicChannel;

	/// <summary>
	/// Remaining volume of the music being faded; any value above zero means a fade is running on
	/// fadeoutChannel.
	/// </summary>
	float fadeoutVolume;
	float fadeoutSpeed;

	AmbientCrowd ambientCrowd;

	public void DebugErrorPing()
	{
		Get2D(Chan2D.DebugNotify).pitch = 1f;
		Get2D(Chan2D.DebugNotify).PlayOneShot(debugErrorPing);
	}

	public void KickBallShoot(float vel)
	{
		Get2D(Chan2D.KickBall).pitch = UnityEngine.Random.Range(0.9f, 1.1f);
		// Volume is vel * 0.8 scaled by fx, and pitch varies by up to 10% either way.
		Get2D(Chan2D.KickBall).PlayOneShot(kickBallShoot, vel * 0.8f * VolumeLevels.fx);
	}
	
	public void BallBounce(float vel)
	{
		// Calls within 0.2 s of the previous one are skipped but still refresh the timestamp, so a
		// steady stream of calls closer than that stays silent.
		if (Platform.gameTime - ballBounceLast < 0.2f) { ballBounceLast = Platform.gameTime; return; }
		ballBounceLast = Platform.gameTime;
		// Volume grows with the square of the speed: vel 3 gives 9 / 30 = 0.3, and any vel above
		// about 5.5 is clamped to 1.
		float volume = Mathf.Clamp01(vel * vel / 30f);
		Get2D(Chan2D.BallGround).pitch = 1f;
		Get2D(Chan2D.BallGround).PlayOneShot(ballBounce, volume * VolumeLevels.fx);
	}
	
	public void BallHitAds(float vel)
	{
		if (Platform.gameTime - ballHitAdsLast < 0.2f) { ballHitAdsLast = Platform.gameTime; return; }
		ballHitAdsLast = Platform.gameTime;
		float volume = Mathf.Clamp01(vel * vel / 30f);
		Get2D(Chan2D.BallHit).pitch = 1f;
		Get2D(Chan2D.BallHit).PlayOneShot(ballHitAds, volume * VolumeLevels.fx);
	}

	public void BallHitPractice(float vel)
	{
		if (Platform.gameTime - ballHitPracticeLast < 0.2f) { ballHitPracticeLast = Platform.gameTime; return; }
		ballHitPracticeLast = Platform.gameTime;
		float volume = Mathf.Clamp01(vel * vel / 30f);
		Get2D(Chan2D.BallHit).pitch = 1f;
		// Doubles the clamped value, so the scale passed before fx can reach 2; vel about 3.9
		// already gives 0.5 * 2 = 1.
		Get2D(Chan2D.BallHit).PlayOneShot(ballHitPractice, volume * 2f * VolumeLevels.fx);
	}

	public void BallTap()
	{
		Get2D(Chan2D.BallHit).pitch = 1f + UnityEngine.Random.Range(-0.01f, 0.01f);
		Get2D(Chan2D.BallHit).PlayOneShot(ballTap, VolumeLevels.ballTap * VolumeLevels.fx);
	}

	public void Slide()
	{
		Get2D(Chan2D.Player).pitch = 1f;
		Get2D(Chan2D.Player).PlayOneShot(slide, 1f * VolumeLevels.fx);
	}

	public void Crunch()
	{
		Get2D(Chan2D.Player).pitch = 1f;
		Get2D(Chan2D.Player).PlayOneShot(crunch, 1f * VolumeLevels.fx);
	}
	
	public void BallHitPost()
	{
		if (Platform.gameTime - ballHitPostLast < 0.2f) { ballHitPostLast = Platform.gameTime; return; }
		ballHitPostLast = Platform.gameTime;
		Get2D(Chan2D.BallHit).PlayOneShot(ballHitPost, 1f * VolumeLevels.fx);
		Get2D(Chan2D.BallHit).pitch = 1f;
	}

	public void RefereeWhistle()
	{
		Get2D(Chan2D.Referee).PlayOneShot(refereeWhistle, VolumeLevels.refWhistle * VolumeLevels.fx);
	}
	
	public void Bell()
	{
		Get2D(Chan2D.Referee).PlayOneShot(bell, VolumeLevels.fx);
	}

	public void Header()
	{
		Get2D(Chan2D.Player).PlayOneShot(header, VolumeLevels.fx * 0.4f);
	}
	
	public void RefereeWhistleShort()
	{
		Get2D(Chan2D.Referee).PlayOneShot(refereeWhistleShort, VolumeLevels.refWhistle * VolumeLevels.fx * 0.5f);
	}

	public void RefereeWhistleLong()
	{
		Get2D(Chan2D.Referee).PlayOneShot(refereeWhistleLong, (VolumeLevels.refWhistle + 0.2f) * VolumeLevels.fx);
	}

	public void RefereeWhistleFullTime()
	{
		Get2D(Chan2D.Referee).PlayOneShot(refereeWhistleFullTime, VolumeLevels.refWhistle * VolumeLevels.fx);
	}
	
	public void RefereeWhistleHalfTime()
	{
		Get2D(Chan2D.Referee).PlayOneShot(refereeWhistleHalfTime, VolumeLevels.refWhistle * VolumeLevels.fx);
	}
	
	public void RefereeWhistleStartMatch()
	{
		Get2D(Chan2D.Referee).PlayOneShot(refereeWhistleStartMatch, VolumeLevels.refWhistle * VolumeLevels.fx);
	}

	public void StartMatchMusic()
	{
		PlayMusic(startMatchMusic, false, VolumeLevels.startMatchMusic * VolumeLevels.music);
	}

	public void HalfTimeMatchMusic()
	{
		PlayMusic(halfTimeMatchMusic, true, VolumeLevels.startMatchMusic * VolumeLevels.music);
	}

	public void FullTimeMatchMusic()
	{
		PlayMusic(fullTimeMatchMusic, true, VolumeLevels.startMatchMusic * VolumeLevels.music);
	}

	public void CrowdCheer()
	{
		Get2D(Chan2D.Crowd).PlayOneShot(crowdCheer, VolumeLevels.transientCrowd * 1.2f * VolumeLevels.crowd);
		Get2D(Chan2D.Crowd).pitch = 1f;
	}
	
	public void CrowdMiss()
	{
		if (crowdOn)
		{
			// Picks one of the miss clips at random, and only while the crowd is on.
			int n = Platform.randInt(crowdMisses.Length);
			Get2D(Chan2D.Crowd).PlayOneShot(crowdMisses[n], VolumeLevels.transientCrowd * VolumeLevels.crowd);
			Get2D(Chan2D.Crowd).pitch = 1f;
		}
	}
	
	public void CrowdBoo()
	{
		Get2D(Chan2D.Crowd).PlayOneShot(crowdBoo, VolumeLevels.transientCrowd * VolumeLevels.crowd);
		Get2D(Chan2D.Crowd).pitch = 1f;
	}
	
	public void CrowdRedCard()
	{
		Get2D(Chan2D.Crowd).PlayOneShot(crowdRedCard, VolumeLevels.transientCrowd * VolumeLevels.crowd);
		Get2D(Chan2D.Crowd).pitch = 1f;
	}

	public AudioSource Get2D(Chan2D channel)
	{
		// Relies on Awake having filled m2Dsrc, with one entry per value below COUNT.
		return m2Dsrc[(int)channel];
	}

	Chan2D GetMusicJingleChannel()
	{
		// Returns the music channel not in current use, so a new track does not overwrite the one
		// that may still be fading.
		if (musicChannel == Chan2D.MusicA) { return Chan2D.MusicB; }
		return Chan2D.MusicA;
	}
	
	Chan2D GetAmbientOtherID()
	{
		return ambientChannel == Chan2D.AmbientA ? Chan2D.AmbientB : Chan2D.AmbientA;
	}
	
	Chan2D GetAmbientNowID()
	{
		return ambientChannel;
	}
	
	AudioSource GetAmbientNow()
	{
		return Get2D(GetAmbientNowID());
	}
	
	AudioSource GetAmbientOther()
	{
		return Get2D(GetAmbientOtherID());
	}
	
	void SwitchAmbient()
	{
		ambientChannel = GetAmbientOtherID();
	}

	public void PlayMainMenuTrack()
	{
		// Menu, credits and jingle use the music preference directly, times 0.7, in place of
		// VolumeLevels.music.
		PlayMusic(mainMenuTrack, true, SessionData.musicVolumeNormalised * 0.7f);
	}

	public void PlayCreditsTrack()
	{
		PlayMusic(creditsMusic, true, SessionData.musicVolumeNormalised * 0.7f);
	}

	public void PlayStartMatchJingle()
	{
		PlayMusic(startMatchJingle, false, SessionData.musicVolumeNormalised * 0.7f);
	}
	
	public void SetMusicVolume(float vol)
	{
		UnityEngine.AudioSource src = Get2D(musicChannel);
		src.volume = vol;
	}
	
	public void PlayMusic(AudioClip track, bool loop, float vol = 1f)
	{
		// Switches channel first, so the previous track keeps playing on the other channel until
		// it is faded or stopped.
		musicChannel = GetMusicJingleChannel();
		PlayTrack(musicChannel, track, loop, vol);
	}
	
	private void PlayTrack(Chan2D channel, AudioClip track, bool loop, float vol = 1f, float pitch = 1f)
	{
		AudioSource src = Get2D(channel);
		
		src.clip = track;
		src.loop = loop;
		src.volume = vol;
		src.pitch = pitch;
	
		// Looping tracks play through the source's clip, while the others fire as a one-shot of
		// the same clip at the source volume.
		if (loop)
		{
			src.Play();
		}
		else
		{
			src.PlayOneShot(track);
		}
	}
	
	public void FadeOutMusic(float speed = 2f)
	{
		// When playback is sped up, the fade is skipped and the music stops at once.
		if (Frame.currentPlaySpeed > 1f)
		{
			StopMusic();
			return;
		}
		
		// Only one fade is tracked, so a fade still running on the other channel is cut off before
		// this one takes over.
		if (fadeoutVolume > 0f && fadeoutChannel != musicChannel) { Get2D(fadeoutChannel).Stop(); }
		fadeoutChannel = musicChannel;
		AudioSource src = Get2D(fadeoutChannel);
		if (src.isPlaying)
		{
			// Starts from the current volume. StepUpdate lowers it by fixedDeltaTime / speed each
			// step; for example, 0.7 at the default speed 2 reaches zero after 1.4 s of steps.
			fadeoutVolume = src.volume;
			fadeoutSpeed = speed;
		}
	}
	
	public void StopMusic()
	{
		// Also ends any fade left on the other music channel before stopping the current one.
		if (fadeoutVolume > 0f && fadeoutChannel != musicChannel) { Get2D(fadeoutChannel).Stop(); }
		fadeoutChannel = musicChannel;
		AudioSource src = Get2D(fadeoutChannel);
		if (src.isPlaying)
		{
			src.Stop();
		}
	}
	
	void Awake()
	{
		// A second instance destroys its own object, so the first one stays the singleton across
		// scene loads.
		if (_ != null)
		{
			Destroy(gameObject);
			return;
		}
		
		_ = this;
		DontDestroyOnLoad(gameObject);
		
		// Builds one child object per channel, named after it, with playOnAwake off so nothing
		// sounds until a method plays it.
		m2Dsrc = new AudioSource[(int)Chan2D.COUNT];
		for (int i = 0; i < (int)Chan2D.COUNT; i++)
		{
			GameObject o = new GameObject();
			o.name = ((Chan2D)i).ToString();
			o.transform.parent = transform;

			AudioSource s = o.AddComponent<AudioSource>();
			m2Dsrc[i] = s;

			s.playOnAwake = false;
		}
	}
	
	/// <summary>
	/// Crowd ambience as procedures run by ProcThread. A base loop plays random horns and drums, a
	/// parallel excitement thread swaps crowd loops, and messages start the fade procedures. It
	/// advances only when StepUpdate calls ProcExec.
	/// </summary>
	private class AmbientCrowd : ProcThread {
		
		public AmbientCrowd() : base() {
			AddProc(_Base_());
		}

		public void FadeOut()
		{
			SendMessage(this, new Audio_FadeOut());
		}

		public void FadeIn()
		{
			SendMessage(this, new Audio_FadeIn());
		}
		
		IEnumerable _Drum_(int count)
		{
			yield return initialised;
			for (int i = 0; i < count; i ++)
			{
				AudioManager._.Get2D(Chan2D.AmbientEffect).PlayOneShot(AudioManager._.audioClipAmbientDrum);
				AudioManager._.Get2D(Chan2D.AmbientEffect).volume = VolumeLevels.drums * VolumeLevels.ambientCrowd * VolumeLevels.crowd;
				AudioManager._.Get2D(Chan2D.AmbientEffect).pitch = 1f + UnityEngine.Random.Range(-0.1f, 0.1f);
				yield return _Pause_(UnityEngine.Random.value * 0.2f + 0.4f);
			}
		}

		IEnumerable _Horn_()
		{
			yield return initialised;
			// Random.Range with ints excludes the upper bound, so the index stays within the horn
			// array.
			AudioManager._.Get2D(Chan2D.AmbientEffect).PlayOneShot(AudioManager._.audioClipAmbientHorns[UnityEngine.Random.Range(0, AudioManager._.audioClipAmbientHorns.Length)]);
			AudioManager._.Get2D(Chan2D.AmbientEffect).volume = VolumeLevels.horns * VolumeLevels.ambientCrowd * VolumeLevels.crowd;
			AudioManager._.Get2D(Chan2D.AmbientEffect).pitch = 1f + UnityEngine.Random.Range(-0.1f, 0.1f);
		}

		IEnumerable _ChangeCrowdLoop_()
		{
			yield return initialised;
			// Plays a random transition sound and starts a random loop silently on the idle
			// ambient channel.
			int n = Platform.randInt(AudioManager._.audioClipTransition.Length);
			AudioManager._.PlayTrack(Chan2D.AmbientTransition, AudioManager._.audioClipTransition[n], false, VolumeLevels.transitionCrowd * VolumeLevels.crowd);
			n = Platform.randInt(AudioManager._.audioCrowdLoop.Length);
			AudioManager._.PlayTrack(AudioManager._.GetAmbientOtherID(), AudioManager._.audioCrowdLoop[n], true, 0f);
			float t = 0f;
			while (Loop())
			{
				// Crossfades the current loop out and the new one in. t advances by fixedDeltaTime
				// / 4, so the crossfade lasts 4 s of steps.
				if (t >= 1f) { break; }
				AudioManager._.GetAmbientNow().volume = AudioManager._.currentAmbientVolumeModifier * VolumeLevels.ambientCrowd * (1f - t) * VolumeLevels.crowd;
				AudioManager._.GetAmbientOther().volume = AudioManager._.currentAmbientVolumeModifier * VolumeLevels.ambientCrowd * t * VolumeLevels.crowd;
				t += Platform.fixedDeltaTime / 4f;
				yield return null;
			}
			// The new loop becomes the current one, so the next change crossfades back to the
			// other channel.
			AudioManager._.SwitchAmbient();
		}

		IEnumerable _Excitement_()
		{
			yield return initialised;
			crowdOn = false;
			float lastAmbientChange = 0f;
			float intervalStart = 0f;
			// The excited loop keeps playing, and its volume is held at 0 whenever the crowd is
			// off.
			AudioManager._.PlayTrack(Chan2D.AmbientExcited, AudioManager._.crowdExcited, true, 0f);
			while (true)
			{
				if (crowdOn)
				{
					AudioManager._.Get2D(Chan2D.AmbientExcited).volume = AudioManager._.currentAmbientVolumeModifier * VolumeLevels.ambientCrowd * VolumeLevels.crowd;
				
					// Checks once per second. After 10 s without a change there is a 5% chance per
					// check, and after 20 s the change is forced.
					if (Platform.gameTime - intervalStart > 1f)
					{
						intervalStart = Platform.gameTime;
							
						if (Platform.gameTime - lastAmbientChange > 10f)
						{
							if (Platform.rand() < 0.05f || Platform.gameTime - lastAmbientChange > 20f)
							{
								lastAmbientChange = Platform.gameTime;
								yield return _ChangeCrowdLoop_();
							}
						}
					}
				
				}
				else
				{
					// Mutes the current loop and the excited loop without stopping them.
					AudioManager._.GetAmbientNow().volume = 0f;
					AudioManager._.Get2D(Chan2D.AmbientExcited).volume = 0f;
				}
				
				yield return null;
			}
		}
		
		IEnumerable _FadeIn_()
		{
			int n = Platform.randInt(AudioManager._.audioCrowdLoop.Length);
			AudioManager._.PlayTrack(AudioManager._.GetAmbientNowID(), AudioManager._.audioCrowdLoop[n], true, 0f);
			yield return initialised;
			// Ramps the shared VolumeLevels.crowd from 0 by 0.002 per step up to the preference,
			// for example 500 steps for a preference of 1. Every crowd sound played meanwhile uses
			// the partial level.
			VolumeLevels.crowd = 0f;
			while (true)
			{
				VolumeLevels.crowd += 0.002f;
				AudioManager._.Get2D(AudioManager._.GetAmbientNowID()).volume = VolumeLevels.ambientCrowd * VolumeLevels.crowd;
				if (VolumeLevels.crowd >= SessionData.crowdVolumeNormalised)
				{
					VolumeLevels.crowd = SessionData.crowdVolumeNormalised;
					break;
				}
				yield return null;
			}
			AudioManager._.Get2D(AudioManager._.GetAmbientNowID()).volume = VolumeLevels.ambientCrowd * VolumeLevels.crowd;
		}
		
		IEnumerable _FadeOut_()
		{
			yield return initialised;
			// Uses a local level that falls from 1 by 0.002 per step, about 500 steps, and leaves
			// VolumeLevels.crowd unchanged.
			float vol = 1f;
			while (true)
			{
				vol -= 0.002f;
				if (vol < 0)
				{
					break;
				}
				AudioManager._.Get2D(AudioManager._.GetAmbientNowID()).volume = vol * VolumeLevels.ambientCrowd * VolumeLevels.crowd;
				yield return null;
			}
			AudioManager._.Get2D(AudioManager._.GetAmbientNowID()).volume = 0f;
		}

		IEnumerable _Base_()
		{
			// Fade requests arrive as messages sent by FadeOut and FadeIn; each one terminates
			// sub-procedures before adding the matching fade procedure.
			On(typeof(Audio_FadeOut), (m) => {
				TerminateSubProc(true);
				AddProc(_FadeOut_());
				return true;
			});
			On(typeof(Audio_FadeIn), (m) => {
				TerminateSubProc(true);
				AddProc(_FadeIn_());
				return true;
			});

			// Excitement runs on its own thread, so its loop swapping continues while this
			// procedure waits between horns and drums.
			AddThread(new ProcThread(_Excitement_()));

			yield return initialised;

			while (ProcThread.current.Loop())
			{
				yield return _Pause_(UnityEngine.Random.Range(-30f, 30f) + 15f);

				if (crowdOn)
				{
					if (UnityEngine.Random.value < 0.5f)
					{
						yield return _Horn_();
					}
					else
					{
						// Random.Range(0, 4) yields 0 to 3, so each burst has 2 to 5 drum hits,
						// spaced 0.4 to 0.6 s apart.
						yield return _Drum_(UnityEngine.Random.Range(0, 4) + 2);
					}
				}
			}
		}
	}
	
	public void FadeOutCrowd(bool instant = false)
	{
		if (instant)
		{
			// The instant path stops only the current loop. Once crowdOn is false, the excitement
			// procedure mutes the excited loop on its next step.
			Get2D(_.GetAmbientNowID()).Stop();
		}
		else
		{
			ambientCrowd.FadeOut();
		}
		crowdOn = false;
	}

	public void FadeInCrowd()
	{
		// Requires UpdateAudioPreferences to have created ambientCrowd first.
		ambientCrowd.FadeIn();
		crowdOn = true;
	}

	public void StopCrowd()
	{
		Get2D(GetAmbientNowID()).Stop();
		Get2D(GetAmbientOtherID()).Stop();
		Get2D(Chan2D.AmbientExcited).Stop();
		Get2D(Chan2D.AmbientTransition).Stop();
		Get2D(Chan2D.AmbientEffect).Stop();
		Get2D(Chan2D.Crowd).Stop();
		
		crowdOn = false;
	}

	public float excitementLag = 0f;

	public void UpdateAudioPreferences()
	{
		VolumeLevels.fx = SessionData.FXVolumeNormalised;
		VolumeLevels.crowd = SessionData.crowdVolumeNormalised;
		VolumeLevels.music = SessionData.musicVolumeNormalised;
		// Each call creates a fresh instance; the previous one's procedures are no longer stepped
		// because StepUpdate runs only this field.
		ambientCrowd = new AmbientCrowd();
	}

	public void StepUpdate()
	{
		if (ambientCrowd != null)
		{
			ambientCrowd.ProcExec();
		}

		// Advances the music fade started by FadeOutMusic and stops the source once the level
		// reaches zero.
		if (fadeoutVolume > 0f)
		{
			fadeoutVolume -= Platform.fixedDeltaTime / fadeoutSpeed;
			if (fadeoutVolume <= 0f)
			{
				Get2D(fadeoutChannel).Stop();
			}
			else
			{
				Get2D(fadeoutChannel).volume = fadeoutVolume;
			}
		}
	}
}
