using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Plays the guitar track and the band track for the current intensity on one shared DSP schedule,
/// plus pitched one-shot sidekick clips.
/// </summary>
public class AudioView : MonoBehaviour
{
	/// <summary>
	/// Returns the band clip index to use; any negative value means no band track.
	/// </summary>
	public delegate int NextLoopIndexCallback ();

	private const int k_MusicSrcCount = 2;
	/// <summary>
	/// One equal-tempered semitone as a pitch ratio, so noteDifference^n shifts by n semitones; for
	/// example n = 12 gives about 2.0, one octave up.
	/// </summary>
	private const float noteDifference = 1.05946f; //12th root of two!

	public AudioClip[] musicClips;
	public AudioClip[] sidekickClips;
	private AudioSource m_GuitarSource;
	private AudioSource[] m_SidekickSource;
	private AudioSource[] m_MusicSources;
	private double m_LoopTime;
	private double m_LoopStartTime;
	private int m_LastIntensity;
	private int m_CurrentMsrcIndex;
	private float m_GuitarVolume;
	private float m_GuitarVelocity;
	private float m_SidekickVolume;
	private bool m_StartupActive;
	private AudioClip m_CurrentBandClip;

	public List<Data.SongData> m_SongData = new List<Data.SongData>();
	public int currentSong;
	[Tooltip("If an intensity callback is not provided, this intensity will be used.")]
	public int debugIntensity;
	[Tooltip("The time the audio system is given to configurate and warmup before audio starts.")]
	public double warmUpTime;
	[Tooltip("How quickly the speed of guitar volume fades after a strum.")]
	public float guitarGravity;
	[Tooltip("The rate of volume increase applied when the guitar is strummed.")]
	public float guitarLaunchVelocity;
	[Tooltip("Controls the volume of the band memebers tracks."), Range(0f, 1f)]
	public float bandVolume;
	[Tooltip("Controls the max volume of the main character's guitar."), Range(0f, 1f)]
	public float guitarVolume;

	public int sidekickId;
	/// <summary>
	/// Tag cursor for SidekickStrum; it only moves forward and goes back to 0 when the song nears
	/// its end in Update.
	/// </summary>
	private int m_TagIndex;

	private int pitchChange;
	public int pitchMinInstrument;
	public int pitchMaxInstrument;
	public int pitchMinVocal;
	public int pitchMaxVocal;
	private float pitch;
	
	public NextLoopIndexCallback onNextLoopIndex;

	public void Strum ()
	{
		m_GuitarVelocity = guitarLaunchVelocity;
	}

	/// <summary>
	/// The tag walk stops at the first tag that starts after the current guitar time, so tags[m_TagIndex-1]
	/// is the one in effect. This needs at least one tag at or before the playback time, and a tag
	/// past the end of the song.
	/// </summary>
	public void SidekickStrum (int sidekick)
	{
		sidekickId = sidekick;

		//This finds the apppropriate tag in the list
		//m_TagIndex is a helper variable, as to not change the starting datapoint 

		//while the audioview is currently playing, the source is actively moving forward to find the correct tag to read the pitch off of		
		while (m_GuitarSource.time >= m_SongData [currentSong].tags[m_TagIndex].seconds)
		{	
			m_TagIndex++;
		}
		//If the sidekick is a vocal, then use the Vocal pitch range, otherwise use the instrument ones
		if(sidekickId == 1 || sidekickId == 2 || sidekickId == 4 || sidekickId == 8)
		{
			// Picks a random semitone offset around the tag's pitch. Abs folds negative results
			// upward; for example with pitchChange 2, min 5 and max 3 the range is -3..4, and -3
			// becomes 3.
			pitchChange = Mathf.Abs(UnityEngine.Random.Range(m_SongData [currentSong].tags [m_TagIndex-1].pitchChange - pitchMinVocal,
				m_SongData [currentSong].tags [m_TagIndex-1].pitchChange + pitchMaxVocal));
			pitch = Mathf.Pow (noteDifference, pitchChange);
		}
		else
		{
			pitchChange = Mathf.Abs(UnityEngine.Random.Range(m_SongData [currentSong].tags [m_TagIndex-1].pitchChange - pitchMinInstrument,
				m_SongData [currentSong].tags [m_TagIndex-1].pitchChange + pitchMaxInstrument));
			pitch = Mathf.Pow (noteDifference, pitchChange);
		}
		//actually change the pitch!
		m_SidekickSource [sidekickId].pitch = pitch;
		//play the clip after the pitch has been properly changed
		m_SidekickSource [sidekickId].Play ();
	}

	/// <summary>
	/// Inspector defaults. A negative guitarGravity is what makes the guitar volume fall off after
	/// a strum.
	/// </summary>
	protected void Reset ()
	{
		debugIntensity = -1;
		warmUpTime = 1.0;
		guitarLaunchVelocity = 1f;
		guitarGravity = -1f;
		bandVolume = 1f;
		guitarVolume = 1f;
	}

	/// <summary>
	/// The guitar and band sources loop; sidekick sources do not, since they play one-shot clips.
	/// </summary>
	protected void OnEnable ()
	{
		//Create sources
		m_MusicSources = new AudioSource[k_MusicSrcCount];
		
		for (int i = 0; i < m_MusicSources.Length; i++)
		{
			m_MusicSources[i] = CreateAudioSource(true);
		}
		
		m_GuitarSource = CreateAudioSource(true);
		m_GuitarSource.volume = 0f;

		//Create instrument sources.
		m_SidekickSource = new AudioSource[sidekickClips.Length];
		for (int i = 0; i < sidekickClips.Length; i++)
		{
			m_SidekickSource[i] = CreateAudioSource(false);
			m_SidekickSource[i].clip = sidekickClips[i];

			sidekickClips[i].LoadAudioData();
		}

		//Verify lengths.
		if (m_SongData [currentSong] == null)
		{
			throw new Exception("Missing song data in list");
		}

		int sampleLength = m_SongData [currentSong].song.samples;
		int sampleRate = m_SongData [currentSong].song.frequency;

		for (int i = 0; i < musicClips.Length; i++)
		{
			if (musicClips[i] == null)
			{
				throw new Exception("Music clip index " + i + " is empty.");
			}

			// Every band clip must match the song's sample count, or the loop offset math in
			// UpdateMusicIntensity would drift out of sync.
			if (musicClips[i].samples != sampleLength)
			{
				throw new Exception("Music clip index " + i + " does not match the guitar clip in exact length.");
			}
		}
		
		//Determined the loop length.
		m_LoopTime = (double)sampleLength / (double)sampleRate;
		
		//Prime clips for playback to avoid spikes.
		m_SongData [currentSong].song.LoadAudioData();
		
		int intensity = GetIntensity();
		m_LastIntensity = intensity;
		// Outside the clip range there is no band track at startup; playback still waits only on
		// the song.
		m_CurrentBandClip = (intensity >= 0 && intensity < musicClips.Length) ? musicClips[intensity] : null;
		
		if (m_CurrentBandClip != null)
		{
			m_CurrentBandClip.LoadAudioData();
		}
		
		//Update control.
		m_StartupActive = true;
	}
	
	private int GetIntensity ()
	{
		// Capped at the last clip index; negative values pass through unchanged and mean silence.
		return Mathf.Min((onNextLoopIndex != null) ? onNextLoopIndex() : debugIntensity, musicClips.Length - 1);
	}
	
	protected void OnDisable ()
	{
		for (int i = 0; i < m_MusicSources.Length; i++)
		{
			Destroy(m_MusicSources[i]);
		}
		m_MusicSources = null;
		
		Destroy(m_GuitarSource);
		m_GuitarSource = null;

		for (int i = 0; i < sidekickClips.Length; i++)
		{
			Destroy(m_SidekickSource[i]);
		}
		m_SidekickSource = null;
	}
	
	public void Update()
	{
		if (m_StartupActive)
		{
			UpdateStartup();
		}

		//When the song is about to loop, reset the sidekick pitch to the first tag.
		if (m_GuitarSource.time + 1f > m_SongData [currentSong].song.length) 
		{
			m_TagIndex = 0;
			m_SidekickSource [sidekickId].pitch = Mathf.Pow (noteDifference, m_SongData [currentSong].tags [m_TagIndex].pitchChange);
		}
	}
	
	public void LateUpdate()
	{
		// Intensity and volume are not touched until UpdateStartup has scheduled playback.
		if (m_StartupActive == false)
		{
			//We use LateUpdate to be sure the simulation has ran before updating audio.
			UpdateMusicIntensity();
			UpdateMusicVolume();
		}
	}
	
	private void UpdateStartup ()
	{	
		// Playback is scheduled only once both the song and the band clip are loaded, so neither
		// starts late.
		if (m_SongData [currentSong].song.loadState == AudioDataLoadState.Loaded)
		{
			if (m_CurrentBandClip == null || m_CurrentBandClip.loadState == AudioDataLoadState.Loaded) 
			{
				//Start audio playback.
				//--Schedule the loop clips.
				m_LoopStartTime = AudioSettings.dspTime + warmUpTime;
				
				m_GuitarSource.clip = m_SongData[currentSong].song;
				m_GuitarSource.PlayScheduled(m_LoopStartTime);
				
				m_CurrentMsrcIndex = 0;
				
				if (m_CurrentBandClip != null) 
				{
					AudioSource src = m_MusicSources[m_CurrentMsrcIndex];
					src.clip = m_CurrentBandClip; 
					src.PlayScheduled(m_LoopStartTime);
				}
				
				//Reset control.
				m_GuitarVolume = 0f;
				m_GuitarVelocity = 0f;
				m_StartupActive = false;
			}
		}
	}
	
	private void UpdateMusicIntensity ()
	{
		int intensity = GetIntensity();
		
		if (m_LastIntensity != intensity)
		{
			if (intensity > -1)
			{
				AudioClip clip = musicClips[intensity];
				m_CurrentBandClip = clip;
				
				// A clip that is not loaded yet is requested here. Because m_LastIntensity is not
				// updated, the change is retried on every frame until the clip loads.
				switch (m_CurrentBandClip.loadState)
				{
					case AudioDataLoadState.Unloaded:
						m_CurrentBandClip.LoadAudioData();
						break;
					case AudioDataLoadState.Loaded:
						//Alternate AudioSources for each, maintaining a wall of dead sound.
						AudioSource src = m_MusicSources[m_CurrentMsrcIndex];
						// Two sources take turns: the new clip starts on the other source while
						// the old one is told to stop at the same DSP time, so there is no gap.
						m_CurrentMsrcIndex = (m_CurrentMsrcIndex + 1) % m_MusicSources.Length;
						AudioSource destSrc = m_MusicSources[m_CurrentMsrcIndex];
						
						//Calculate the ideal update time about the schedule of the old source.
						double now = AudioSettings.dspTime;
						double startTime = now + warmUpTime;
						// Position inside the loop at the switch time. Example: a 30 s loop
						// started at 100, switching at 165, gives an offset of 5 s, which is
						// 220500 samples at 44100 Hz.
						double schedOffset = (startTime - m_LoopStartTime) % m_LoopTime;
						int destTimeSampleOffset = (int)(schedOffset * m_CurrentBandClip.frequency);
						
						//Record the last used clip to unload later.
						AudioClip lastClip = destSrc.clip;
						
						//Steal the destination source and update.
						destSrc.Stop();
						destSrc.clip = m_CurrentBandClip;
						destSrc.timeSamples = destTimeSampleOffset;
						destSrc.PlayScheduled(startTime);
						src.SetScheduledEndTime(startTime);
						
						//Update control.
						m_LastIntensity = intensity;
						
						//Unload the last clip if it is now unused.
						if (lastClip != null && lastClip != m_CurrentBandClip) 
						{
							lastClip.UnloadAudioData();
						}
						break;
					case AudioDataLoadState.Loading:
						//Do nothing.
						break;
					default:
						throw new Exception("Unknown audio loading state for AudioView.");
				}
			}
			else
			{
				m_MusicSources[m_CurrentMsrcIndex].Stop();
				m_CurrentBandClip = null;
				m_LastIntensity = intensity;
			}
		}
	}
	
	private void UpdateMusicVolume ()
	{
		//Guitar is scale based on the time played.
		m_GuitarVelocity += Time.deltaTime * guitarGravity;
		// The velocity drops by guitarGravity each second, and the volume integrates it, clamped
		// to 0..1. A strum pushes the volume up, which then falls away.
		m_GuitarVolume = Mathf.Clamp01(m_GuitarVolume + (Time.deltaTime * m_GuitarVelocity));
		m_GuitarSource.volume = Mathf.Min(m_GuitarVolume, 1f) * guitarVolume;
		
		//Instrument will always be at a constant volume but only played on some intensities.
		for (int i = 0; i < m_MusicSources.Length; i++)
		{
			m_MusicSources[i].volume = bandVolume;
		}

		//Sidekick audio plays at half of the guitar's max volume.
		for (int i = 0; i < sidekickClips.Length; i++)
		{
			m_SidekickSource[i].volume = guitarVolume*0.5f;
		}
	}

	private AudioSource CreateAudioSource (bool shouldLoop)
	{
		AudioSource src = gameObject.AddComponent<AudioSource>();
		// These sources are created at runtime, so they are kept out of saved scenes and cannot be
		// edited in the inspector.
		src.hideFlags = HideFlags.DontSave | HideFlags.NotEditable;
		src.playOnAwake = false;
		src.bypassEffects = true;
		src.bypassListenerEffects = true;
		src.bypassReverbZones = true;
		src.loop = shouldLoop;
		
		return src;
	}
}
