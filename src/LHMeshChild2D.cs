/*
 * Holds one textured quad's state and turns it into four vertices, UVs and colors for a merged
 * mesh. Setters only store values and raise change flags. OnUpdate first advances a frame-based
 * sprite animation, then rebuilds just the flagged parts in a fixed order: local corners, then
 * corners plus position, then UVs, then colors. Corners come as top-left, bottom-left, top-right,
 * bottom-right, and the UVs follow the same order. The atlas property supplies sprite UV rects,
 * animation tables and the mesh merger, and must be assigned before the first OnUpdate, since
 * building UVs reads it.
 */
using UnityEngine;

[System.Serializable]
public class LHMeshChild2D{
	/// <summary>
	/// Defaults for the shorter constructors: no rotation, unit scale, full UV rect, white and a
	/// centered pivot.
	/// </summary>
	private float _initRotate = 0f;
	private Vector2 _initScale = new Vector2(1f, 1f);
	private Rect _initUVs = new Rect(0f, 0f, 1f, 1f);
	private Color _initColor = Color.white;
	private PivotPoint _initPivot = PivotPoint.MIDDLE_CENTER;

	public LHMeshChild2D(string inSpriteName, Vector3 inPosition, Vector2 inSize){
		_initialize(inSpriteName, inPosition, inSize, _initScale, _initUVs, _initColor, _initPivot);
	}
	
	public LHMeshChild2D(string inSpriteName, Vector3 inPosition, Vector2 inSize, Rect inUVRect, Color inColor, PivotPoint inPivot){
		_initialize(inSpriteName, inPosition, inSize, _initScale, inUVRect, inColor, inPivot);
	}

	public LHMeshChild2D(string inSpriteName, Vector3 inPosition, Vector2 inSize, Vector2 inScale, Rect inUVRect, Color inColor, PivotPoint inPivot){
		_initialize(inSpriteName, inPosition, inSize, inScale, inUVRect, inColor, inPivot);
	}

	private string _spriteName {get; set;}
	private Vector3 _position {get; set;}
	private Vector2 _size {get; set;}
	private float _rotate {get; set;}
	private Vector2 _scale {get; set;}
	private Color _color {get; set;}
	private PivotPoint _pivot {get; set;}
	private Rect _innerUVs {get; set;}
	private float _progress {get; set;}
	private string _animName {get; set;}
	private int _animFrame {get; set;}
	private int _animTotalFrame {get; set;}
	private bool _isAnimation {get; set;}
	private bool _isAnimRepeat {get; set;}
	private bool _onDestroy {get; set;}
	private Vector3[] _vertices {get; set;}
	private Vector3[] _figure {get; set;}
	private Vector2[] _uvs {get; set;}
	private Rect _outerUVs {get; set;}
	private Color[] _cols {get; set;}

	/// <summary>
	/// Besides sprite and animation lookups, this gives access to the LHMeshMerge2D that owns the
	/// child, for removal.
	/// </summary>
	public LHSpriteAtlas atlas {get; set;}

	private void _initialize(string inSpriteName, Vector3 inPosition, Vector2 inSize, Vector2 inScale, Rect inUVRect, Color inColor, PivotPoint inPivot){
		_spriteName = inSpriteName;
		
		// These four-element arrays are created once and overwritten in place on each rebuild, so
		// a reference obtained from vertices, uvs or cols keeps showing later updates.
		_figure     = new Vector3[4];
		_vertices   = new Vector3[4];
		_uvs        = new Vector2[4];
		_cols       = new Color[4];
		
		// Stays at the full 0..1 rect until _setOuterUVs finds the sprite name in the atlas.
		_outerUVs   = new Rect(0, 0, 1, 1); // Spriteを入れるときにでいい
		_progress   = 1f;

		//アニメーション
		_animName      = null;
		_animFrame     = 0;
		_animTotalFrame= 0;
		_isAnimation   = false;
		_isAnimRepeat  = false;
		
		_position   = inPosition;
		_size       = inSize;
		_rotate     = _initRotate;
		_scale      = inScale;
		_innerUVs   = inUVRect;
		_color      = inColor;
		_pivot      = inPivot;
		
		// depth is kept apart from position.z and is the z written into the local corners when
		// they are built.
		depth       = inPosition.z;
		
		// Every flag starts raised so the first OnUpdate fills every array.
		isChangedTrans  = true;
		isChangedFigure = true;
		isChangedUVs    = true;
		isChangedColor  = true;
	}
	
	public bool isChangedTrans  {get; set;}
	public bool isChangedFigure {get; set;}
	public bool isChangedUVs    {get; set;}
	public bool isChangedColor  {get; set;}
	public float depth		    {get; set;}

	public string spriteName {
		get{return _spriteName;}
		set{_setSprite(value);}
	}

	/// <summary>
	/// depth座標以外を適用し、autoUpdateがfalseの時はUpdate()で反映
	/// </summary>
	public Vector3 position {
		get{return _position;}
		set{
			_position = value;
			isChangedTrans = true;
		}
	}

	/// <summary>
	/// Spriteのサイズ、描画はposition, rotate, scaleに影響される
	/// </summary>
	public Vector2 size {
		get{return _size;}
		set{
			_size = value;
			// A change to the local corners must also raise isChangedTrans, because _vertices are
			// refreshed from _figure only in _setTranslation.
			isChangedFigure = true;
			isChangedTrans = true;
		}
	}

	/// <summary>
	/// 回転角は 0 ~ 359
	/// </summary>
	public float rotate {
		get{return _rotate;}
		set{	
			_rotate = value;
			isChangedFigure = true;
			isChangedTrans = true;
		}
	}

	public Vector2 scale {
		get{return _scale;}
		set{
			_scale = value;
			isChangedFigure = true;
			isChangedTrans = true;
		}
	}

	public Color color {
		get{return _color;}
		set{
			_color = value;
			isChangedColor = true;
		}
	}
	
	public PivotPoint pivot {
	    get{return _pivot;}	
	    set{
	        _pivot = value;
	        isChangedUVs = true;
	        isChangedFigure = true;
	        isChangedTrans = true;
	    }
	}
	
	public Rect innerUVs {
		get{return _innerUVs;}
		set{
			_innerUVs = value;
			isChangedUVs = true;
		}
	}
	
	public float progress {
		get{return _progress;}
		set{_updateProgress(value);}
	}

	/// <summary>
	/// フレーム数を取得
	/// </summary>
	/// <value>The length of the anim.</value>
	public int animTotalFrame {
		get{return _animTotalFrame;}
	}

	public Vector3[] vertices {
		get{return _vertices;}
	}

	public Vector2[] uvs {
		get{return _uvs;}
	}

	public Rect outerUVs {
		get{return _outerUVs;}
	}
	
	public Color[] cols {
		get{return _cols;}
	}

	// チャイルドの中心の座標を取得
	public Vector2 getCenterPos(){
		// Offsets position from the pivot to the quad's center using size and scale only, so
		// rotation and progress do not move it. Example: UPPER_LEFT, position (10,20), size (4,6),
		// scale 1 gives (12,17).
		Vector2 retVec = (Vector2) position;
		switch(pivot){
		case PivotPoint.UPPER_LEFT:
			retVec += new Vector2(size.x * scale.x / 2, -size.y * scale.y / 2);
			break;
		case PivotPoint.UPPER_CENTER:
			retVec += new Vector2(0, -size.y * scale.y / 2);
			break;
		case PivotPoint.UPPER_RIGHT:
			retVec += new Vector2(-size.x * scale.x / 2, -size.y * scale.y / 2);
			break;
		case PivotPoint.MIDDLE_LEFT:
			retVec += new Vector2(size.x * scale.x / 2, 0);
			break;
		case PivotPoint.MIDDLE_CENTER:
			retVec += new Vector2(0, 0);
			break;
		case PivotPoint.MIDDLE_RIGHT:
			retVec += new Vector2(-size.x * scale.x / 2, 0);
			break;
		case PivotPoint.UNDER_LEFT:
			retVec += new Vector2(size.x * scale.x / 2, size.y * scale.y / 2);
			break;
		case PivotPoint.UNDER_CENTER:
			retVec += new Vector2(0, size.y * scale.y / 2);
			break;
		case PivotPoint.UNDER_RIGHT:
			retVec += new Vector2(-size.x * scale.x / 2, size.y * scale.y / 2);
			break;
		}
		return retVec;
	}

	public void OnUpdate(int inFrame){
		if(_isAnimation){
			// A non-repeating animation ends once the counter reaches the total length. It is then
			// either queued for removal from the merger or left showing its last sprite. The early
			// return skips this frame's geometry rebuild.
			if(!_isAnimRepeat && animTotalFrame <= _animFrame){
				if(_onDestroy){
					// Removal is deferred because this runs inside the merger's foreach over its
					// children ArrayList, which throws if the list changes mid-loop.
					atlas.meshMerger.reserveRemove(this);
				}else{
					_isAnimation = false;
				}
				return;
			}else{
				// Example: frames {2,2} give a total of 4. Counters 0–1 show sprite 0 and 2–3 show
				// sprite 1. When repeating, counter 5 wraps to 1, giving sprite 0.
				int animId = LHAtlasHelper.GetAnimId(atlas.searchAnimIds[_animName].frames, _animFrame, animTotalFrame);
				spriteName = atlas.searchAnimIds[_animName].spriteNames[animId];
				// The sprite is chosen from the counter before it advances, so counter 0 is shown
				// on the first update.
				_animFrame += inFrame;
			}
		}
		// _setVertices must run before _setTranslation, since translation adds position to the
		// freshly built _figure.
		if(isChangedFigure){_setVertices();}
		if(isChangedTrans) {_setTranslation();}
		if(isChangedUVs)   {_setUVs();}
		if(isChangedColor) {_setColor();}
	}
	
	#region public メソッド

	#region アニメーション用のメソッド

	public void setAnim(string inAnimName){
		// One argument means repeat forever and never destroy.
		setAnim(inAnimName, true, false);
	}

	public void setAnim(string inAnimName, bool isRepeat){
		// With two arguments, destroy is on, which takes effect only when isRepeat is false.
		setAnim(inAnimName, isRepeat, true);
	}

	public void setAnim(string inAnimName, bool isRepeat, bool isDestroy){
		// Without an atlas or a known animation name the call does nothing and the previous
		// animation state is kept.
		if(atlas == null) return;				//エラー対応
		if(!atlas.searchAnimIds.ContainsKey(inAnimName)) return; // エラー対応
		
		// The total is cached here; OnUpdate and updateAnim reuse it instead of summing again.
		_animTotalFrame = LHAtlasHelper.GetAnimTotalFrame(atlas.searchAnimIds[inAnimName].frames);
		_animName = inAnimName;
		_animFrame = 0;
		
		_isAnimRepeat = isRepeat;
		_isAnimation = true;
		_onDestroy = isDestroy;
	}

	/// <summary>
	/// フレームを現在フレームに戻して、アニメーター中心部
	/// </summary>
	public void updateAnim(string inAnimName){
		_animName = inAnimName;		
		// Switches the name while keeping _animFrame and the cached _animTotalFrame from the last
		// setAnim, so the new frame list is indexed against that total.
		int animId = LHAtlasHelper.GetAnimId(atlas.searchAnimIds[_animName].frames, _animFrame, animTotalFrame);
		spriteName = atlas.searchAnimIds[_animName].spriteNames[animId];
	}

	/// <summary>
	/// アニメーションを再生する
	/// </summary>
	public void playAnim(){
		// Resumes from the current counter. After killAnim the name is null, so nothing resumes.
		if(_animName != null) _isAnimation = true;
	}

	/// <summary>
	/// アニメーションを停止する
	/// </summary>
	public void stopAnim(){
		_isAnimation = false;
	}

	public void killAnim(){
		_animName = null;
		_animFrame = 0;
		_isAnimRepeat = false;
		_isAnimation = false;
	}

	#endregion

	/// <summary>
	/// 子を削除
	/// </summary>
	public void remove(){
		if(atlas == null) return;
		// Removes at once, unlike the deferred reserveRemove used at the end of an animation.
		atlas.meshMerger.removeChild(this);
	}
	#endregion

	#region 非Public メソッド

	public enum PivotPoint {
		UPPER_LEFT,
		UPPER_CENTER,
		UPPER_RIGHT,
		MIDDLE_LEFT,
		MIDDLE_CENTER,
		MIDDLE_RIGHT,
		UNDER_LEFT,
		UNDER_CENTER,
		UNDER_RIGHT
	};

	private void _updateProgress(float inProgress){
		//progressのフィルタリング
		if(inProgress < 0f) inProgress = 0f;
		if(1f < inProgress) inProgress = 1f;
		
		_progress = inProgress;
		
		//uvsの変更
		innerUVs = new Rect(0f, 0f, inProgress, 1f);

		// Vertices更新のフラグをON
		isChangedFigure = true;
		isChangedTrans = true;
	}

	private void _setSprite(string inSpriteName){
		// An unchanged name causes no UV rebuild. A null name keeps the old sprite but still flags
		// the UVs.
		if(_spriteName == inSpriteName) return;
		
		if(inSpriteName != null){
			_spriteName = inSpriteName;
		}
		
		isChangedUVs = true;
	}
	
	private void _setVertices(){
		// currentPos becomes the top-left corner relative to the pivot, which sits at local
		// origin.
		Vector2 currentPos = Vector3.zero;
		
		//回転、縁の中心がずれる
		if(rotate == 0f){
			//回転がない状態
			switch(pivot){
			case PivotPoint.UPPER_LEFT:
				break;
			case PivotPoint.UPPER_CENTER:
				currentPos += new Vector2(-size.x * scale.x / 2, 0);
				break;
			case PivotPoint.UPPER_RIGHT:
				currentPos += new Vector2(-size.x * scale.x, 0);
				break;
			case PivotPoint.MIDDLE_LEFT:
				currentPos += new Vector2(0, size.y * scale.y / 2);
				break;
			case PivotPoint.MIDDLE_CENTER:
				currentPos += new Vector2(-size.x * scale.x / 2, size.y * scale.y / 2);
				break;
			case PivotPoint.MIDDLE_RIGHT:
				currentPos += new Vector2(-size.x * scale.x, size.y * scale.y / 2);
				break;
			case PivotPoint.UNDER_LEFT:
				currentPos += new Vector2(0, size.y * scale.y);
				break;
			case PivotPoint.UNDER_CENTER:
				currentPos += new Vector2(-size.x * scale.x / 2, size.y * scale.y);
				break;
			case PivotPoint.UNDER_RIGHT:
				currentPos += new Vector2(-size.x * scale.x, size.y * scale.y);
				break;
			}
			
			// Example: MIDDLE_CENTER, size (4,2), scale 1 gives currentPos (-2,1) and corners
			// (-2,1), (-2,-1), (2,1), (2,-1).
			_figure[0] = new Vector3(currentPos.x, currentPos.y, depth);
			_figure[1] = new Vector3(currentPos.x, currentPos.y - size.y * scale.y, depth);
			_figure[2] = new Vector3(currentPos.x + size.x * scale.x * _progress, currentPos.y, depth);
			_figure[3] = new Vector3(currentPos.x + size.x * scale.x * _progress, currentPos.y - size.y * scale.y, depth);					
		}else{
			//回転がある状態はやっかいだ
			switch(pivot){
			case PivotPoint.UPPER_LEFT:
				break;
			case PivotPoint.UPPER_CENTER:
				currentPos += new Vector2(-size.x / 2, 0);
				break;
			case PivotPoint.UPPER_RIGHT:
				currentPos += new Vector2(-size.x, 0);
				break;
			case PivotPoint.MIDDLE_LEFT:
				currentPos += new Vector2(0, size.y / 2);
				break;
			case PivotPoint.MIDDLE_CENTER:
				currentPos += new Vector2(-size.x / 2, size.y / 2);
				break;
			case PivotPoint.MIDDLE_RIGHT:
				currentPos += new Vector2(-size.x, size.y / 2);
				break;
			case PivotPoint.UNDER_LEFT:
				currentPos += new Vector2(0, size.y);
				break;
			case PivotPoint.UNDER_CENTER:
				currentPos += new Vector2(-size.x / 2, size.y);
				break;
			case PivotPoint.UNDER_RIGHT:
				currentPos += new Vector2(-size.x, size.y);
				break;
			}			
			
			// The offsets above use unscaled size because the TRS matrix below scales first and
			// then rotates about the pivot. At angle 0 this yields the same corners as the
			// unrotated branch.
			Vector3[] tmpFigure = new Vector3[4];
			tmpFigure[0] = new Vector3(currentPos.x, currentPos.y, depth);
			tmpFigure[1] = new Vector3(currentPos.x, currentPos.y - size.y, depth);
			tmpFigure[2] = new Vector3(currentPos.x + size.x * _progress, currentPos.y, depth);
			tmpFigure[3] = new Vector3(currentPos.x + size.x * _progress, currentPos.y - size.y, depth);
			
			Quaternion tmpAngle = Quaternion.identity;
			tmpAngle.eulerAngles = new Vector3(0, 0, rotate);
			
			// The rotation is around z and the z scale is 1, so depth stays unchanged.
			_figure[0] = Matrix4x4.TRS(Vector3.zero, tmpAngle, new Vector3(scale.x, scale.y, 1)).MultiplyPoint3x4(tmpFigure[0]);
			_figure[1] = Matrix4x4.TRS(Vector3.zero, tmpAngle, new Vector3(scale.x, scale.y, 1)).MultiplyPoint3x4(tmpFigure[1]);
			_figure[2] = Matrix4x4.TRS(Vector3.zero, tmpAngle, new Vector3(scale.x, scale.y, 1)).MultiplyPoint3x4(tmpFigure[2]);
			_figure[3] = Matrix4x4.TRS(Vector3.zero, tmpAngle, new Vector3(scale.x, scale.y, 1)).MultiplyPoint3x4(tmpFigure[3]);
		}

		// Figure更新が済んだのでOFFにする
		isChangedFigure = false;
	}
	
	
	//ずれ対応
	private void _setTranslation(){
		// z is left at 0 here, so each vertex keeps the depth that was in _figure when it was
		// built.
		Vector3	retPos = new Vector3(position.x, position.y);
		
		_vertices[0] = _figure[0] + retPos;
		_vertices[1] = _figure[1] + retPos;
		_vertices[2] = _figure[2] + retPos;
		_vertices[3] = _figure[3] + retPos;
		
		// position.z reaches depth only here, after the corners were built, so a z change lands in
		// the vertices on the next figure rebuild.
		depth = position.z;

		isChangedTrans = false;
	}
	
	private void _setUVs(){
		_setOuterUVs ();
		
		// Maps the inner rect into the sprite's atlas rect. Example: outer (0.5,0,0.25,0.5) with
		// inner (0,0,1,1) gives (0.5,0.5), (0.5,0), (0.75,0.5), (0.75,0).
		_uvs[0] = new Vector2(outerUVs.x + outerUVs.width * (innerUVs.x), outerUVs.y + outerUVs.height * (innerUVs.y + innerUVs.height));
		_uvs[1] = new Vector2(outerUVs.x + outerUVs.width * (innerUVs.x), outerUVs.y + outerUVs.height * (innerUVs.y));
		_uvs[2] = new Vector2(outerUVs.x + outerUVs.width * (innerUVs.x + innerUVs.width), outerUVs.y + outerUVs.height * (innerUVs.y + innerUVs.height));
		_uvs[3] = new Vector2(outerUVs.x + outerUVs.width * (innerUVs.x + innerUVs.width), outerUVs.y + outerUVs.height * (innerUVs.y));
		
		isChangedUVs = false;
	}
	
	private void _setColor(){
		_cols[0] = color;
		_cols[1] = color;
		_cols[2] = color;
		_cols[3] = color;
		
		isChangedColor = false;
	}

	private void _setOuterUVs(){
		// An unknown sprite name leaves the previous outer rect in place.
		if(!atlas.searchTexNames.ContainsKey(_spriteName)) return;
		
		int spriteId = atlas.searchTexNames[_spriteName];
		_outerUVs = atlas.spriteDatas[spriteId].outerUVs;
	}
	#endregion
}
