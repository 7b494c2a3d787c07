/*
 * Plays a short frame animation wherever the left mouse button goes down, and plays a click sound
 * effect with it. Awake fills a fixed pool of inactive copies of the tapEffect prefab under a
 * shared "Effects" object. Update first advances each active copy by elapsed time and hides it
 * once the total time runs out. It then answers a new press by reusing pool slots in round-robin
 * order. IsEffect turns the response to new presses on or off, and effects already showing still
 * finish.
 */
using UnityEngine;

public class TapPointManager : MonoBehaviour
{
	static private TapPointManager Instance;
	private Transform _effectObject;
	public PackedSpriteManager tapEffect;
	public int tapEffectNum = 5;
	public float effectAnimPerTime = 0.1f;
	public int effectAnimNum = 4;
	/// <summary>
	/// Awake overwrites this with effectAnimNum * effectAnimPerTime, which is 4 * 0.1 = 0.4 seconds
	/// with the defaults.
	/// </summary>
	public float effectTotalTime = 0.0f;
	
	private EffectData[] _tapEffects;
	/// <summary>
	/// Counts taps without wrapping and is taken modulo the pool size. With 5 slots the sixth tap
	/// reuses slot 0, restarting it even if it is still playing.
	/// </summary>
	private int _currEffectId = 0;

	private bool isEffect = true;

	public class EffectData
	{
		public PackedSpriteManager effect;
		public float effectTime;
		public bool isEffect;

		public EffectData(PackedSpriteManager effect)
		{
			this.effect = effect;
			this.effectTime = 0.0f;
			this.isEffect = false;
		}
		
		public void Active(Vector3 position)
		{
			effect.transform.position = position;
			effect.gameObject.SetActive(true);
			effect.SetAnim(0, 0);
			effectTime = 0.0f;
			isEffect = true;
		}
	}

	void Awake()
	{
		GameObject go = GameObject.Find("Effects");
		if(go == null)
		{
			go = new GameObject("Effects");
			// The container is kept across scene loads only when this code creates it; an existing
			// "Effects" object is used as found.
			DontDestroyOnLoad(go);
		}

		_effectObject = go.transform;
		_tapEffects = new EffectData[tapEffectNum];
		_currEffectId = 0;

		for(int i = 0; i < tapEffectNum; i++)
		{
			PackedSpriteManager obj = Instantiate(tapEffect) as PackedSpriteManager;
			obj.transform.parent = _effectObject;
			obj.gameObject.SetActive(false);
			_tapEffects[i] = new EffectData(obj);
		}
		
		effectTotalTime = effectAnimNum * effectAnimPerTime;
	}

	void Update()
	{
		for(int i = 0; i < tapEffectNum; ++i)
		{
			if(_tapEffects[i].isEffect)
			{
				float t = _tapEffects[i].effectTime + Time.deltaTime;
				
				if(effectTotalTime > t)
				{
					// The frame index is t / effectAnimPerTime truncated: with 0.1 per frame, t =
					// 0.25 shows frame 2. Because t stays below the total time, the index stays
					// below effectAnimNum.
					_tapEffects[i].effect.SetAnim(0, (int)(t / effectAnimPerTime));
					_tapEffects[i].effectTime = t;
				}
				else
				{
					_tapEffects[i].effect.gameObject.SetActive(false);
					_tapEffects[i].isEffect = false;
				}
			}
		}

		if(isEffect)
		{
			if(Input.GetMouseButtonDown(0))
			{
				int tapEffId = _currEffectId % tapEffectNum;
				_tapEffects[tapEffId].Active((Vector3)Helper.FormatScreenSize(Input.mousePosition));
				_currEffectId++;
			
				// tap point se
				SoundManager.GetInstance().playSe(SoundManager.SE_ID.CLICK);
			}
		}
	}

	public void IsEffect(bool enabled)
	{
		isEffect = enabled;
	}

	static public TapPointManager GetInstance()
	{
		// The first manager found in the scene is cached; if none exists, null is returned and the
		// search runs again on the next call.
		if(Instance == null)
		{
			TapPointManager instance = (TapPointManager)FindObjectOfType(typeof(TapPointManager));
			if(instance != null) 
			{
				Instance = instance;
			}
		}
		
		return Instance;
	}
}
