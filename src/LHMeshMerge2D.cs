/*
 * Packs many LHMeshChild2D quads into one Mesh on the GameObject that also carries the
 * LHSpriteAtlas whose settings Awake copies. Capacity is totalChildNum quads times _heapNum, and
 * it grows by one block whenever setChild overflows, rebuilding the mesh. Each OnUpdate, driven by
 * Update when autoUpdate is set or called from outside, updates every child, applies queued
 * removals, then copies each child's four vertices, UVs and colors into the mesh. The copy order
 * follows depth when sorting is on, and unused slots are zeroed. Nothing is drawn until isEnabled
 * is set true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LHMeshMerge2D : MonoBehaviour{
	#region メンバ変数
	public int totalChildNum;
	public Material material;
	public bool  autoUpdate;
	public bool  isSort;
	public bool  dontUseSortedList;
	#endregion

	/// <summary>
	/// Comparer for ArrayList.Sort when sorting is on and the SortedList is turned off.
	/// </summary>
	public class depthSortClass : IComparer{
		int IComparer.Compare( System.Object x, System.Object y ) {
			LHMeshChild2D _x = (LHMeshChild2D)x;
			LHMeshChild2D _y = (LHMeshChild2D)y;
			// Larger depth sorts first.
			return _y.depth.CompareTo(_x.depth);
		}
	}

	#region プロパティ
	/// <summary>
	/// Awake sets this false; while it stays false OnUpdate does no work.
	/// </summary>
	public bool isEnabled
	{
	    get;
	    set;
	}
	public int childrenNum{
		get{return _children.Count;}
	}

	public int heapNum{
		get{return _heapNum;}
	}

	Mesh      _mesh     {get; set;}
	Material  _material {get; set;}
	ArrayList _children {get; set;}
	ArrayList _removeChildren {get; set;}
	int       _heapNum {get; set;}
	SortedList<float, LHMeshChild2D> _sortObjects		   {get; set;}
	IComparer						 _comparer			   {get; set;}
	#endregion

	#region Public メソッド
	public void Awake(){
		// SpriteAtlasからパラメータを引き継ぐ
		LHSpriteAtlas _spriteAtlas   = gameObject.GetComponent<LHSpriteAtlas>();
		this.totalChildNum           = _spriteAtlas.mergeNum;
		this.material                = _spriteAtlas.useMaterial;
		this.autoUpdate              = _spriteAtlas.autoUpdate;
	    this.isSort                  = _spriteAtlas.isSort;
	    this.dontUseSortedList       = _spriteAtlas.dontUseSortedList;
		        
		// 描画
		isEnabled     = false;		

		// 配置数は1からスタート
		_heapNum      = 1;

		_initializeMesh();

		gameObject.AddComponent(typeof(MeshRenderer));
		MeshRenderer meshRenderer = gameObject.GetComponent<MeshRenderer>();
		meshRenderer.material     = this.material;

		// Childレイヤーを取得
		_children     = new ArrayList();

		// 削除予約用のリスト
		_removeChildren = new ArrayList();
		
		// Both sort modes put larger depth first: the SortedList is keyed by -depth, and the
		// comparer compares in reverse.
		if(isSort){
			if(!dontUseSortedList){
				_sortObjects = new SortedList<float, LHMeshChild2D>();
			}else{
				_comparer	 = new depthSortClass();
			}
		}
	}

	public void Update(){
		if(autoUpdate){
		    OnUpdate(1);
		}
	}

	public void OnUpdate(int inFrame){

		if(!isEnabled){
			// While disabled the mesh reference is dropped; the first update after enabling builds
			// it again.
			_mesh = null;
			return;
		}
		// Rebuilds the mesh the first time OnUpdate runs after isEnabled turns true again.
		if(_mesh == null){_initializeMesh();}

		foreach(LHMeshChild2D child in _children){
			child.OnUpdate(inFrame);
		}
		// Queued removals are applied only after the children loop, because removing from an
		// ArrayList during its foreach throws.
		foreach(LHMeshChild2D child in _removeChildren){
			removeChild(child);
		}
		_removeChildren.Clear();
		_mergeMesh();
	}

	public void _initializeMesh(){
		MeshFilter _meshFilter = gameObject.GetComponent<MeshFilter>();
		if(_meshFilter == null){
			gameObject.AddComponent(typeof(MeshFilter));
		}

		_meshFilter = gameObject.GetComponent<MeshFilter>();
		// The previous mesh is destroyed so a rebuild on growth does not leave the old one behind.
		if(_meshFilter.sharedMesh != null){Destroy(_meshFilter.sharedMesh);}
		_mesh = new Mesh();
		_meshFilter.mesh = _mesh;

		// Example: totalChildNum 10 and _heapNum 2 give 80 vertices, UVs and colors, and 120
		// triangle indices.
		_mesh.vertices  = new Vector3[totalChildNum * 4 * _heapNum];
		_mesh.uv        = new Vector2[totalChildNum * 4 * _heapNum];
		_mesh.colors    = new Color[totalChildNum * 4 * _heapNum];
		_mesh.triangles = new int[totalChildNum * 6 * _heapNum];
	}

	public void setChild(LHMeshChild2D inChild){
		// Example: with totalChildNum 10 and _heapNum 1, the 11th child raises _heapNum to 2 and
		// rebuilds an empty mesh with 20 slots.
		if(_children.Count + 1 > totalChildNum * _heapNum){
			_heapNum ++;
			Debug.LogWarning("Add HeapNum: " + (totalChildNum * (_heapNum -1)) + "->" + (totalChildNum * _heapNum));
			_initializeMesh();
		}
		
		_children.Add(inChild);
	}

	public void reserveRemove(LHMeshChild2D inChild){
		_removeChildren.Add(inChild);
	}

	public void removeChild(LHMeshChild2D inChild){
		_children.Remove(inChild);
	}
	#endregion

	#region 非Public メソッド
	private void _mergeMesh(){
		// Unity's Mesh array getters return copies, so the edits below are written back to the
		// mesh afterwards.
		Vector3[] vertex = _mesh.vertices;
		Vector2[] uv     = _mesh.uv;
		Color[] colors   = _mesh.colors;
		int[] tris       = _mesh.triangles;
		
		int childIndex = 0;
		
		//ソートあり
		if(isSort){
			if(!dontUseSortedList){
				_sortObjects.Clear();
				// sortedに格納
				foreach(LHMeshChild2D child in _children){
					// SortedList rejects duplicate keys, so a tied depth is raised by 1 until
					// unique. Example: two children at depth 5 make the second 6, sorted first.
					// The raised value stays on the child until _setTranslation resets depth from
					// position.z.
					while(_sortObjects.ContainsKey(-child.depth)){child.depth++;}
					_sortObjects.Add(-child.depth, child);
				}
				// Valuesはdepthでソートされた値
				foreach(LHMeshChild2D child in _sortObjects.Values){
					for(int i = 0; i < 4; i++){
						vertex[childIndex * 4 + i] = child.vertices[i];
						uv[childIndex * 4 + i]     = child.uvs[i];
						colors[childIndex * 4 + i] = child.cols[i];
					}
					
					_setIndex(tris, childIndex);
					
					childIndex ++;
				}
			}else{
				// depthが近い順に並び変える
				_children.Sort(_comparer);
				foreach(LHMeshChild2D child in _children){
					for(int i = 0; i < 4; i++){
						vertex[childIndex * 4 + i] = child.vertices[i];
						uv[childIndex * 4 + i]     = child.uvs[i];
						colors[childIndex * 4 + i] = child.cols[i];
					}
					_setIndex(tris, childIndex);
					
					childIndex ++;
				}
			}
		}else{
			//ソートなし
			
			//マージ
			foreach(LHMeshChild2D child in _children){
				for(int i = 0; i < 4; i++){
					vertex[childIndex * 4 + i] = child.vertices[i];
					uv[childIndex * 4 + i]     = child.uvs[i];
					colors[childIndex * 4 + i] = child.cols[i];
				}
				
				_setIndex(tris, childIndex);
				
				childIndex ++;
			}
		}
		
		//余ってる部分の処理
		for(int index = _children.Count; index < totalChildNum * _heapNum; index++){
			for(int j = 0; j < 4; j++){
				vertex[index * 4 + j] = Vector3.zero;
				uv[index * 4 + j]     = Vector2.zero;
				colors[index * 4 + j] = Color.clear;
			}
			for(int j = 0; j < 6; j++){
				tris[index * 6 + j]   = 0;
			}
		}
		
		_mesh.vertices  = vertex;
		_mesh.uv        = uv;
		_mesh.colors    = colors;
		_mesh.triangles = tris;
		
		_mesh.RecalculateBounds();
	}
	
	/// <summary>
	/// Two triangles per quad over corners 0-2-1 and 1-2-3, matching the corner order built by each
	/// child; both wind clockwise as seen by the camera, so both face it.
	/// </summary>
	private void _setIndex(int[] inTris, int inChildIndex){
		// Example: child 2 uses indices 8, 10, 9, 9, 10, 11.
		inTris[inChildIndex * 6]     = inChildIndex * 4;
		inTris[inChildIndex * 6 + 1] = inChildIndex * 4 + 2;
		inTris[inChildIndex * 6 + 2] = inChildIndex * 4 + 1;
		inTris[inChildIndex * 6 + 3] = inChildIndex * 4 + 1;
		inTris[inChildIndex * 6 + 4] = inChildIndex * 4 + 2;
		inTris[inChildIndex * 6 + 5] = inChildIndex * 4 + 3;
	}
	#endregion
}
