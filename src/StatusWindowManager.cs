/*
 * Fills one unit's status window with a background label animation, a skill name for a level and a
 * row of attack stars. setData builds the star list that setColorEnabled walks, so it must run
 * first. allFilter sets the alpha of every child sprite and text while keeping their colour.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class StatusWindowManager   : MonoBehaviour {
	private	MonsterData _monsterData;
	public PackedSpriteManager backLabel;
	public SpriteText skillNameText;
	public PackedSpriteManager bigStar;
	public PackedSpriteManager smallStar;
	/// <summary>
	/// SelectIconManager uses this as the window's local position under a sub button.
	/// </summary>
	public Vector3 statusWindowPos = new Vector3();
	public Transform atkStarObject;
	public float starInitWidth;
	public float bigStarSpaceWidth;
	public float smallStarSpaceWidth;
	private	ArrayList _stars;
	/// <summary>
	/// Passes -1 as the window type, so the current background label is kept.
	/// </summary>
	public void setData (MonsterData inMonsterData, int inLevel)
	{
		this.setData(inMonsterData, inLevel, -1);
	}

	public void setData (MonsterData inMonsterData, int inLevel, int inWindowType)
	{
		if (inWindowType >= 0) {
			this.backLabel.SetAnim(inWindowType, 0);
			LHDebug.Log (" inLevel=" + inLevel + " inWindowType=" + inWindowType);
		}
		this._monsterData = inMonsterData;
		this.skillNameText.Text = inMonsterData.skillDispName(inLevel);
		this._setAtkStar(inLevel);
	}

	public void allFilter (float inAlpha)
	{
		var srs = this.gameObject.GetComponentsInChildren(typeof(SpriteRoot));
		foreach (SpriteRoot sr in srs) {
			sr.SetColor(new Color(sr.color.r, sr.color.g, sr.color.b, inAlpha));
		}
		var sts = this.gameObject.GetComponentsInChildren(typeof(SpriteText));
		foreach (SpriteText st in sts) {
			st.SetColor(new Color(st.color.r, st.color.g, st.color.b, inAlpha));
		}
	}
	public void setColorEnabled () {
		foreach (PackedSpriteManager sprite in this._stars) {
			sprite.SetColor(Color.white);			
		}
	}
	/// <summary>
	/// The first argument picks the label type, and the second picks its animation frame.
	/// </summary>
	public void changeLabel (int inWindowType, int inAnimId)
	{
		this.backLabel.SetAnim(inWindowType, inAnimId);
	}

	/// <summary>
	/// atkStarNum packs two counts: the tens digit gives big stars and the units digit gives small
	/// stars. For example, 23 gives two big stars on row y 13 and three small stars on row y 2,
	/// each row starting at starInitWidth.
	/// </summary>
	private	void _setAtkStar (int inLevel)
	{
		this._stars = new ArrayList();
		var bigStarNum = this._monsterData.atkStarNum(inLevel) / 10;
		var smallStarNum = this._monsterData.atkStarNum(inLevel) % 10;
		var bigStarX = this.starInitWidth;
		var smallStarX = this.starInitWidth;
		for (int i = 0; i < bigStarNum; i ++) {
			var sprite = (PackedSpriteManager)GameObject.Instantiate(this.bigStar);
			sprite.transform.parent = this.atkStarObject;
			sprite.transform.localPosition = new Vector3(bigStarX, 13, -1);
			this._stars.Add(sprite);
			bigStarX += this.bigStarSpaceWidth;
		}
		for (int i = 0; i < smallStarNum; i ++) {
			var sprite = (PackedSpriteManager)GameObject.Instantiate(this.smallStar);
			sprite.transform.parent = this.atkStarObject;
			sprite.transform.localPosition = new Vector3(smallStarX, 2, -1);
			this._stars.Add(sprite);
			smallStarX += this.smallStarSpaceWidth;
		}
	}
}
