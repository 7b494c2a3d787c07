/*
 * Plays music, sound effects and voices for the game. One music AudioSource is driven by fades and
 * optional custom loop points in Update, while six effect and two voice AudioSources are cloned
 * from prefabs in Awake and handed out to requests. Clips and per-clip volumes come from inspector
 * arrays indexed by the enum ids. On/off flags live in PlayerPrefs: switching music off pauses it,
 * and switching effects off also silences voices. GetInstance finds and caches the scene's
 * instance.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
	// BGM
	public AudioSource _bgmPlayer;
	/// <summary>
	/// Prefab templates cloned per channel; each must carry an AudioSource.
	/// </summary>
	public GameObject _sePlayer;
	public GameObject _voicePlayer;

	[System.Serializable]
	public class SoundData
	{
		public AudioClip clip;
		public float volume;
	}
	/// <summary>
	/// Indexed by the enum value cast to int, so the array order must follow the enums; aliases
	/// share a slot, for example Title and MAP both read entry 0.
	/// </summary>
	public SoundData[] _bgmData;
	public SoundData[] _seData;
	public SoundData[] _voiceData;
		
	private static SoundManager Instance;
	
	/// <summary>
	/// Fade length in seconds. Example: with music volume 0.1, the rate is 0.1 / 0.5 = 0.2 per
	/// second.
	/// </summary>
	private static readonly float FADE_IO_TIME = 0.5f;
	
	public enum FADE_STAT {
		NONE,
		IN,
		OUT,
	}
	private float _bgmFadeVal;
	private FADE_STAT _bgmFadeStat = FADE_STAT.NONE;
	
	private bool _bgmPause = false;

	/// <summary>
	/// NONE means no tracked track; it lets the play methods skip a request for the track already
	/// set.
	/// </summary>
	private BGM_ID _cur_bgm_id = BGM_ID.NONE;
	
	// SE
	private static readonly int SE_CHANNEL_MAX = 6;

	private static readonly int VOICE_CHANNEL_MAX = 2;
	
	private static readonly float DEFAULT_BGM_VOLUME = 0.1f;
	private static readonly float DEFAULT_SE_VOLUME = 0.7f;
	private static readonly float DEFAULT_VOICE_VOLUME = 0.3f;
	private float _bgmVolume = DEFAULT_BGM_VOLUME;
	private float _seVolume = DEFAULT_SE_VOLUME;
	private float _voiceVolume = DEFAULT_VOICE_VOLUME;

	private AudioSource[] _seChannel = new AudioSource[SE_CHANNEL_MAX];
	private AudioSource[] _voiceChannel = new AudioSource[VOICE_CHANNEL_MAX];
	
	public enum BGM_ID {
		MENU,
		BATTLE_INTRO,
		BATTLE_LOOP,

		BATTLE_INTRO2,
		BATTLE_LOOP2,
		
		WIN,
		LOSE,
		
		/// <summary>
		/// NONE sits after the seven real tracks; every alias below reuses a real slot.
		/// </summary>
		NONE,
		Title = MENU,
		MAP = MENU,
		CHALLENGE = MENU,
		CATCH_LOOP = MENU,
		BOSS_BACK_1 = BATTLE_INTRO,
		BOSS_1 = BATTLE_LOOP,
		BOSS_BACK_2 = BATTLE_INTRO2,
		BOSS_2 = BATTLE_LOOP2,
		RESULT = WIN,
		GAMEOVER = LOSE,
	};
	
	public enum SE_ID {
		TAP,
		CLICK,
		WIN,
		LOSE,
		COUNTUP,
		PICK,
		SELL,
		LEVELUP,
		HIT,
		ZOMBIE_1,
		ZOMBIE_2,
		BAT,
		GRAVE,
		CHEER,
		DOG,
		PIANO,
		HIT_2,
		HEART,
		BOMB,

		/// <summary>
		/// NUM counts the 19 distinct effects; the aliases after it add no slots.
		/// </summary>
		NUM,
		COUNT = COUNTUP,
		SUCCESS = WIN,
		KYOKA = LEVELUP,
		BombUse = BOMB
	};

	public enum VOICE_ID {
		SCREAM_MAFIA_00, 
		SCREAM_MAFIA_01, 
		SCREAM_MAFIA_02, 
		SCREAM_MAFIA_03, 
		SCREAM_MAFIA_04, 

		SCREAM_ARMY, 

		NUM,
	};

	void Awake()
	{
		int i = 0;
		// Each channel is a clone parented under this object.
		for(i = 0; i < SE_CHANNEL_MAX; ++i)
		{
			GameObject seGameObj = (GameObject)Instantiate(_sePlayer);
			seGameObj.transform.parent = this.gameObject.transform;
			_seChannel[i] = seGameObj.GetComponent<AudioSource>();
		}

		for(i = 0; i < VOICE_CHANNEL_MAX; ++i)
		{
			GameObject voiceObj = (GameObject)Instantiate(_voicePlayer);
			voiceObj.transform.parent = this.gameObject.transform;
			_voiceChannel[i] = voiceObj.GetComponent<AudioSource>();
		}
	}


	
	// Use this for initialization
	void Start ()
	{
	}

	/// <summary>
	/// Custom loop window in seconds; -1 in either field turns it off.
	/// </summary>
	private float _bgmLoopSt = -1.0f;
	private float _bgmLoopEd = -1.0f;
	// Update is called once per frame
	void Update () 
	{
		if(_bgmPlayer)
		{
			float newBgmVol = 0;
			switch(this._bgmFadeStat)
			{
				case FADE_STAT.NONE:
					break;
				case FADE_STAT.OUT:
					newBgmVol = _bgmPlayer.volume;
					// Fade-out lowers the live volume by rate times frame time and stops the track
					// once it reaches 0.
					newBgmVol -= this._bgmFadeVal * Time.deltaTime;
					if(newBgmVol <= 0)
					{
						this._bgmFadeStat = FADE_STAT.NONE;
						newBgmVol = 0;
						this.stopBgm();
					}
					_bgmPlayer.volume = newBgmVol;
					break;
				case FADE_STAT.IN:
					newBgmVol = _bgmPlayer.volume;
					newBgmVol += this._bgmFadeVal * Time.deltaTime;
					// Fade-in stops at the music volume itself, not at that volume times the
					// clip's own volume used when playing.
					if(newBgmVol >= _bgmVolume)
					{
						this._bgmFadeStat = FADE_STAT.NONE;
						newBgmVol = _bgmVolume;
					}
					_bgmPlayer.volume = newBgmVol;
					break;
				default:
					break;
			}
			
			// Jumps back to the loop start once playback passes the loop end; this applies only to
			// looping tracks with both points set.
			if(_bgmPlayer.isPlaying && _bgmPlayer.loop && _bgmLoopSt>=0 && _bgmLoopEd>=0 && _bgmPlayer.time >= _bgmLoopEd)
			{
				_bgmPlayer.time = _bgmLoopSt;
			}
		}
	}
	
	public void changeBgmVolume()
	{
		if(_bgmPlayer)
		{
			// Sets the plain music volume without the clip's own volume factor.
			_bgmPlayer.volume = _bgmVolume;
		}
	}

	public void changeSeVolume()
	{
	}
	public void changeVoiceVolume()
	{
	}

	// BGM
	public void playBgm(BGM_ID bgmId, bool is_loop=true)
	{
		// With music off, the track is still loaded and started, then paused, so turning music on
		// later resumes it; this path skips the same-track check.
		if (!isBgmEnabled) {
			AudioClip playSound = this._bgmData[(int)bgmId].clip;
			float playVolume = this._bgmData[(int)bgmId].volume;
			_bgmPlayer.clip = playSound;
			_bgmPlayer.volume = this._bgmVolume * playVolume;
			_bgmPlayer.loop = is_loop;
			_bgmPlayer.pitch = 1.0f;
			_bgmFadeStat = FADE_STAT.NONE;
			_bgmLoopSt = -1.0f;
			_bgmLoopEd = -1.0f;
			_bgmPlayer.Play();
			_cur_bgm_id = bgmId;
			pauseBgm();
			return;
		}
		// A request for the tracked track is ignored even if it is paused.
		if(_cur_bgm_id == bgmId)
			return;
	
		// stopBgm clears the tracked id only if something is playing.
		stopBgm();
		Debug.Log("--->PlayBgm:"+bgmId);

		AudioClip bgmClip = this._bgmData[(int)bgmId].clip;
		float bgmClipVolume = this._bgmData[(int)bgmId].volume;
		_bgmPlayer.clip = bgmClip;
		_bgmPlayer.volume = this._bgmVolume * bgmClipVolume;
		_bgmPlayer.loop = is_loop;
		_bgmPlayer.pitch = 1.0f;
		_bgmFadeStat = FADE_STAT.NONE;
		_bgmLoopSt = -1.0f;
		_bgmLoopEd = -1.0f;
		_bgmPlayer.Play();
		_cur_bgm_id = bgmId;
	}

	public void playBgmAtLoopPoint(BGM_ID bgmId, float st_sec, float ed_sec)
	{
		// With music off, this returns without loading the new track.
		if (!isBgmEnabled) {
			if (_bgmPause) {
				stopBgm();
			}
			return;
		}
		if(_cur_bgm_id == bgmId)
			return;

		stopBgm();
		Debug.Log("--->PlayBgmAtLoopPoint:"+bgmId);

		AudioClip playSound = this._bgmData[(int)bgmId].clip;
		float playVolume = this._bgmData[(int)bgmId].volume;
		_bgmPlayer.clip = playSound;
		_bgmPlayer.volume = this._bgmVolume * playVolume;
		_bgmPlayer.loop = true;
		_bgmFadeStat = FADE_STAT.NONE;
		_bgmPlayer.pitch = 1.0f;
		_bgmLoopSt = st_sec;
		_bgmLoopEd = ed_sec;
		_bgmPlayer.Play();
		_cur_bgm_id = bgmId;
	}

	public void changePitchBgm(float pitch) {
		_bgmPlayer.pitch = pitch;
	}

	public void stopBgm()
	{
		if(_bgmPlayer.isPlaying)
		{
			Debug.Log("--->stopBgm");
			_bgmPlayer.Stop();
			_cur_bgm_id = BGM_ID.NONE;
		}
	}
	
	public void fadeOutBgm()
	{
		if(_bgmPlayer.isPlaying)
		{
			this._bgmFadeStat = FADE_STAT.OUT;
			// Rate comes from the music volume, so a full fade from that level takes FADE_IO_TIME
			// seconds.
			this._bgmFadeVal = this._bgmVolume / FADE_IO_TIME;
		}
	}
	
	public void fadeInBgm()
	{
		if(_bgmPlayer.isPlaying)
		{
			// Fade-in always restarts from silence.
			_bgmPlayer.volume = 0;
			this._bgmFadeStat = FADE_STAT.IN;
			this._bgmFadeVal = this._bgmVolume / FADE_IO_TIME;
		}
	}

	public bool isPlayingBgm() {
		return _bgmPlayer.isPlaying;
	}

	public void pauseBgm() {
		if (isPlayingBgm()) {
			_bgmPlayer.Pause();
			_bgmPause = true;
		}
	}

	public void resumeBgm() {
		// Resumes only a pause made by pauseBgm.
		if (_bgmPause) {
			_bgmPlayer.Play();
			_bgmPause = false;
		}
	}

	public bool isBgmEnabled {
		get {
			// Defaults to 1, so music counts as on until the flag is first saved.
			return PlayerPrefs.GetInt(_bgmEnabled, 1) == 1;
		}
		set {
			if (value == true) {
				PlayerPrefs.SetInt(_bgmEnabled, 1); // ON
				resumeBgm();
			} else {
				PlayerPrefs.SetInt(_bgmEnabled, 0); // OFF
				pauseBgm();
			}
		}
	}

	public bool isSeEnabled {
		get {
			return PlayerPrefs.GetInt(_seEnabled, 1) == 1;
		}
		set {
			if (value == true) {
				PlayerPrefs.SetInt(_seEnabled, 1); // ON
			} else {
				PlayerPrefs.SetInt(_seEnabled, 0); // OFF
				// The effects flag also governs voices, so turning it off stops both pools.
				stopSeAll();
				stopVoiceAll();
			}
		}
	}

	private string _bgmEnabled = "SoundManager_bgm_enabled";
	private string _seEnabled = "SoundManager_se_enabled";

	// SE
	public int playSe(SE_ID sid)
	{
		return playSe(sid, false/*no loop*/);
	}

	public int playSe(SE_ID sid, bool is_loop)
	{
		if (!isSeEnabled) {
			return -1; // No Sound
		}
		// HIT is swapped for HIT_2 half of the time.
		if(sid == SE_ID.HIT)
		{
			if(Random.value > 0.5f)
				sid = SE_ID.HIT_2;
		}
		AudioClip playSound = this._seData[(int)sid].clip;
		float playVolume = this._seData[(int)sid].volume;
		
		int playChennelId = -1;
		// The first idle channel gets the clip. If a busy channel met earlier is the same clip at
		// time 0, it started this frame, so the search stops and -1 is returned instead of
		// stacking a duplicate. -1 is also returned when every channel is busy.
		for(int i = 0; i < SE_CHANNEL_MAX; ++i)
		{
			AudioSource ch = _seChannel[i];
			if(ch.isPlaying)
			{
				if(ch.clip == playSound && ch.time == 0.0f)
					break;
			}
			else
			{
				_seChannel[i].clip = playSound;
				_seChannel[i].volume = this._seVolume * playVolume;
				_seChannel[i].loop = is_loop;
				_seChannel[i].Play();
				playChennelId = i;
				break;
			}
		}
		return playChennelId;
	}
	
	public void stopSe(int channel_id)
	{
		// Out-of-range ids, including the -1 failure value, are ignored through isPlayingSe.
		if(isPlayingSe(channel_id))
		{
			_seChannel[channel_id].Stop();
		}
	}

	public void stopSeAll()
	{
		for(int i = 0; i < SE_CHANNEL_MAX; ++i)
		{
			if(isPlayingSe(i))
			{
				_seChannel[i].Stop();
			}
		}
	}
	
	public bool isPlayingSe(int channel_id)
	{
		if(channel_id >= 0 && channel_id < SE_CHANNEL_MAX)
		{
			return _seChannel[channel_id].isPlaying;
		}
		return false;
	}

	// Voice
	public int playVoice(VOICE_ID vid)
	{
		// Voices follow the effects flag; there is no separate voice flag.
		if (!isSeEnabled) { 
			return -1; // No Sound
		}
		AudioClip playSound = this._voiceData[(int)vid].clip;
		float playVolume = this._voiceData[(int)vid].volume;
		
		int playChennelId = -1;
		// Plays on the first idle voice channel and returns its index; -1 when every channel is busy.
		for(int i = 0; i < VOICE_CHANNEL_MAX; ++i)
		{
			if(_voiceChannel[i].isPlaying) continue;
			_voiceChannel[i].clip = playSound;
			_voiceChannel[i].volume = this._voiceVolume * playVolume;
			_voiceChannel[i].loop = false;
			_voiceChannel[i].Play();
			playChennelId = i;
			break;
		}
		return playChennelId;
	}
	
	public void stopVoice(int channel_id)
	{
		if(isPlayingVoice(channel_id))
		{
			_voiceChannel[channel_id].Stop();
		}
	}
	
	public void stopVoiceAll()
	{
		for(int i = 0; i < VOICE_CHANNEL_MAX; ++i)
		{
			if(isPlayingVoice(i))
			{
				_voiceChannel[i].Stop();
			}
		}
	}
	
	public bool isPlayingVoice(int channel_id)
	{
		if(channel_id >= 0 && channel_id < VOICE_CHANNEL_MAX)
		{
			return _voiceChannel[channel_id].isPlaying;
		}
		return false;
	}

	
	public static SoundManager GetInstance() 
	{
		// Same lookup as the scene loader: a cached live instance, else a scene search, else null.
		if (Instance)
		{
			return Instance;
		}
		
		SoundManager instance = (SoundManager)FindObjectOfType(typeof(SoundManager));
		if (instance != null)
		{
			Instance = instance;
		}
		
		return Instance;
	}
}
