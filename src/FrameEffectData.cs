using UnityEngine;
using System.Collections;

/// <summary>
/// One spawned sprite of a frame effect. The constructor builds its mesh, which EffectData puts on
/// the atlas; setData places it and starts its animation, and each update keeps it at its offset
/// from the effect's current position until the animation has played through once (or, for a
/// looping effect, until the effect is removed).
/// </summary>
public class FrameEffectData
{
	private FrameEffect _frameEffect	{get;set;}
	private Vector3 _offset				{get;set;}
	private int _animProgress			{get;set;}

	public LHMeshChild2D effectMesh		{get;set;}
	public bool isEffect				{get;set;}

	// The owner and target fields are not needed by the sprite itself: EffectData works out the
	// positions from them and passes them in.
	public FrameEffectData(FrameEffect fe, CharaFieldData self, CharaFieldData target) {
		_frameEffect = fe;
		// The sprite name is replaced by the animation's first frame on the first mesh update.
		effectMesh = new LHMeshChild2D(fe.animName, Vector3.zero, fe.size);

		_animProgress = 0;
		isEffect = true;
		_frameEffect.addSprite();
	}

	/// <summary>
	/// Needs the mesh on its atlas already, since the animation is looked up there.
	/// </summary>
	public void setData(Vector3 basePos, Vector3 offset) {
		_offset = offset;
		effectMesh.position = basePos + offset;
		effectMesh.setAnim(_frameEffect.animName, _frameEffect.isLoop, false);
	}

	public void update(int frame, Vector3 currPos) {
		if(!isEffect) return;

		// The mesh shows frame 0 up to its last frame over animTotalFrame updates; the update after
		// that ends the sprite. An unknown animation name has 0 frames and ends at once.
		if(!_frameEffect.isLoop && _animProgress >= effectMesh.animTotalFrame) {
			isEffect = false;
			_frameEffect.endSprite();
			return;
		}

		effectMesh.position = currPos + _offset;
		_animProgress += frame;
	}
}
