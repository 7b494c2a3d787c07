// Stand-in for the EZ GUI / SpriteManager 2 sprite classes (SpriteRoot, SpriteBase,
// AutoSpriteBase, PackedSprite, SimpleSprite, SpriteText). The kit is not served by a registry and
// nothing is drawn headless: sprites and texts hold what is written to them (colour, size, anchor,
// UVs, texture, text, current animation and frame); an animation runs half a second of game time
// and its complete delegate fires on a later frame.
using UnityEngine;

public abstract class SpriteRoot : MonoBehaviour
{
	public enum ANCHOR_METHOD
	{
		UPPER_LEFT, UPPER_CENTER, UPPER_RIGHT,
		MIDDLE_LEFT, MIDDLE_CENTER, MIDDLE_RIGHT,
		BOTTOM_LEFT, BOTTOM_CENTER, BOTTOM_RIGHT,
		TEXTURE_OFFSET
	}

	public ANCHOR_METHOD anchor = ANCHOR_METHOD.MIDDLE_CENTER;
	public Color color = Color.white;
	public float width = 64;
	public float height = 64;
	/// <summary>Texture pixels per UV unit: the texture's size.</summary>
	public Vector2 pixelsPerUV = new Vector2(64, 64);
	[SerializeField] private Rect uvRect = new Rect(0, 0, 1, 1);
	public Texture2D texture;

	public virtual void Awake()
	{
		if (GetComponent(typeof(MeshFilter)) == null) gameObject.AddComponent<MeshFilter>();
		if (GetComponent(typeof(MeshRenderer)) == null) gameObject.AddComponent<MeshRenderer>();
	}

	/// <summary>The pixel size of the shown part of the texture.</summary>
	public Vector2 ImageSize { get { return new Vector2(uvRect.width * pixelsPerUV.x, uvRect.height * pixelsPerUV.y); } }

	public virtual void SetColor(Color c) { color = c; }
	public void SetSize(float w, float h) { width = w; height = h; }
	public void SetTexture(Texture2D tex)
	{
		texture = tex;
		if (tex != null) pixelsPerUV = new Vector2(tex.width, tex.height);
	}
	public void SetUVs(Rect uvs) { uvRect = uvs; }
	public Rect GetUVs() { return uvRect; }
}

public class SpriteBase : SpriteRoot
{
	public delegate void AnimCompleteDelegate(SpriteBase sprite);

	public const float AnimLength = 0.5f;
	[SerializeField] private string animName;
	[SerializeField] private int animIndex = -1;
	[SerializeField] private int animFrame;
	private bool animPlaying;
	private float animEnd;
	private AnimCompleteDelegate animComplete;

	/// <summary>The animation shown: its name (or index) and frame.</summary>
	public string CurrentAnim { get { return animIndex < 0 && animName == null ? null : (animName ?? "#" + animIndex) + ":" + animFrame; } }

	protected void StartAnim(string name, int index, int frame)
	{
		animName = name;
		animIndex = index;
		animFrame = frame;
		animPlaying = true;
		animEnd = Time.time + AnimLength;
	}

	public void PauseAnim() { animPlaying = false; }
	public void SetAnimCompleteDelegate(AnimCompleteDelegate del) { animComplete = del; }

	public virtual void Update()
	{
		if (!animPlaying || Time.time < animEnd) return;
		animPlaying = false;
		if (animComplete != null) animComplete(this);
	}
}

public class AutoSpriteBase : SpriteBase
{
	public void PlayAnim(int index) { StartAnim(null, index, 0); }
	public void PlayAnim(int index, int frame) { StartAnim(null, index, frame); }
	public void PlayAnim(string name, int frame) { StartAnim(name, -1, frame); }
}

public class PackedSprite : AutoSpriteBase { }

public class SimpleSprite : SpriteRoot { }

public class SpriteText : MonoBehaviour
{
	public string text = "";
	public Color color = Color.white;
	public float characterSize = 32;
	public float maxWidth;
	public bool multiline = true;

	public string Text { get { return text; } set { text = value ?? ""; } }
	public Color Color { get { return color; } set { SetColor(value); } }
	public void SetColor(Color c) { color = c; }
	public void SetCharacterSize(float size) { characterSize = size; }
}
