/*
 * Keeps an atlas's sprite and animation tables, builds name-keyed lookups from them, and drives an
 * LHMeshMerge2D component added to the same GameObject. Awake builds the lookups and then creates
 * the merger. isEnabled, setChild and onUpdate forward to that merger, so they need Awake to have
 * run. The editing methods replace sprite entries, rewrite each animation's uniqueIds by matching
 * sprite names, and add, change or remove animations, re-sorting the animation array by name after
 * each add or change.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class LHSpriteAtlas : MonoBehaviour
{
	public bool isEnabled
	{
		get{
			// meshMerger is assigned in Awake, so this property needs Awake to have run.
			return meshMerger.isEnabled;
		}
		set{
			meshMerger.isEnabled = value;
		}
	}

	public string atlasName;
	public Material useMaterial;
	public Sprite[] spriteDatas;
	public Anim[] animDatas;
 	
	public Dictionary<string,Anim> searchAnimIds;
	public Dictionary<string,int> searchTexNames;
	public LHMeshMerge2D meshMerger;
	public int mergeNum = 0;
	public bool autoUpdate;
	public bool isSort = false;
	public bool dontUseSortedList = false;


	[Serializable]
	public class Sprite
	{
		public string spriteName;
		public string dirName; // ローカライズ用
		public Rect outerUVs;
		public Vector2 texSize;

		// keyframe offのときの比較用 使用中はこれでTexの比較
		public string uniqueId;
    }
    
    [Serializable]
    public class Anim
    {
        public string animName;
        public int totalFrame;
        public string[] spriteNames;
        public string[] uniqueIds;
        public int[] frames;
    }

    /// ///////////////////////////////////////////////////////////////////////////////////////////// メソッド
    /// initialize
	public void Awake()
	{
		createSearchData();
		gameObject.AddComponent(typeof(LHMeshMerge2D));
		meshMerger = gameObject.GetComponent<LHMeshMerge2D>();
	}	
	
	///Child
	public void setChild(LHMeshChild2D inChild)
	{
		// The child gets its back-reference to this atlas before the merger takes it.
		inChild.atlas = this;
		meshMerger.setChild(inChild);
	}
	
	/// update  送られてきたフレーム数で更新
	public void onUpdate(int inFrame)
	{
		// Frame updates are forwarded only when autoUpdate is off.
		if( !autoUpdate ) {
			meshMerger.OnUpdate(inFrame);
		}
	}	
		
	/// 画像名をキーにした検索用Arrayを作成
	public void createSearchData()
	{	
		//Image
		searchTexNames = new Dictionary<string, int>();
		for(int i=0;i<spriteDatas.Length;i++) {
			// Dictionary.Add throws ArgumentException if two sprites share a name; the stored
			// value is the sprite's index in spriteDatas at the time of this call.
			searchTexNames.Add( spriteDatas[i].spriteName , i );
		}
		
		//Anim
		searchAnimIds = new Dictionary<string, Anim>();
		for(int i=0;i<animDatas.Length;i++) {
			searchAnimIds.Add(animDatas[i].animName,animDatas[i] );
		}
	}
	
	/// //////////////////////// 登録プロパティの編集

	///画像の登録
	public void setData(int index, string inDirName, string inSpriteName, Rect inUVRect, Texture2D inTex, string inUniqueId)
	{
		// A fresh Sprite replaces the slot, so with a null inTex its texSize stays (0, 0); index
		// must already exist in spriteDatas.
		spriteDatas[index] = new Sprite();
		spriteDatas[index].spriteName = inSpriteName;
		spriteDatas[index].dirName = inDirName;
		spriteDatas[index].outerUVs = inUVRect;
		if(inTex != null)
			spriteDatas[index].texSize = new Vector2(inTex.width, inTex.height);
		
		spriteDatas[index].uniqueId = inUniqueId;
	}	
	
	///画像順にソート
	public void sortSprites()
	{
		IComparer comp = new spriteStringSortClass();
		Array.Sort(spriteDatas,comp);
	}
	
	///再構築
	public void rebuildAnimData()
	{
		foreach(Anim datum in animDatas)
		{
			for(int i=0; i<datum.spriteNames.Length; i++)
			{
				bool isFound = false;
				for(int j=0;j<spriteDatas.Length;j++)
				{
					// For each frame's sprite name, the first sprite with an equal name supplies
					// the unique id; with no match the id becomes null. uniqueIds must be at least
					// as long as spriteNames.
					if(datum.spriteNames[i].CompareTo(spriteDatas[j].spriteName) == 0)
					{
						datum.uniqueIds[i] = spriteDatas[j].uniqueId;
						isFound = true;
						break;
					}
				}
				if(isFound == false)
				{
					datum.uniqueIds[i] = null;
				}
			}
		}
	}
	
	///指定偉出した画像がこのアトラスに含まれているか
	public bool isSetTexture( string inTexName )
	{
		bool isSet = false;
		
		foreach(Sprite data in spriteDatas)
		{
			if(data.spriteName == inTexName)
			{
				isSet = true;
				break;
			}
		}
		
		return isSet;
	}
	
	/// //////////////////////// apm関連のプロパティ編集
	///アニメーションデータの作成
	public void createAnim(string inAnimName, string[] inSpriteNames, string[] inUniqueId, int[] inFrames)
	{
		Anim anim = new Anim();
		anim.animName = inAnimName;
		anim.spriteNames = inSpriteNames;
		anim.uniqueIds = inUniqueId;
		anim.frames = inFrames;
		anim.totalFrame = LHAtlasHelper.GetAnimTotalFrame(inFrames);

		ArrayList array;
		// The array is copied into an ArrayList, grown by one, and turned back into a new Anim
		// array, so two animations become three before sorting.
		if(animDatas == null) array = new ArrayList();
		else array = new ArrayList(animDatas);
		array.Add(anim);
		animDatas = (Anim[])array.ToArray(typeof(Anim));
		
		//sort
		IComparer comp = new animStringSortClass();
		Array.Sort(animDatas,comp);
	}
	
	///アニメーションデータの除去
	public void removeAnim(int index)
	{
		ArrayList array = new ArrayList(animDatas);
		array.RemoveAt(index);
		if(array.Count <= 0)	{
			// Removing the last animation leaves animDatas null rather than an empty array.
			animDatas = null;
		}else{
			animDatas = (Anim[])array.ToArray(typeof(Anim));
		}
	}	
	
	public void updateAnim(int index, string inAnimName, string[] inSpriteNames, string[] inUniqueId, int[] inFrames)
	{
		animDatas[index].animName = inAnimName;
		animDatas[index].spriteNames = inSpriteNames;
		animDatas[index].uniqueIds = inUniqueId;
		animDatas[index].frames = inFrames;
		animDatas[index].totalFrame = LHAtlasHelper.GetAnimTotalFrame(inFrames);
		
		//sort
		IComparer comp = new animStringSortClass();
		// Sorting by name can move the edited entry, so index need not point to it afterwards.
		Array.Sort(animDatas,comp);
    }

    public class spriteStringSortClass : IComparer
    {
        int IComparer.Compare(System.Object x, System.Object y)
        {
            Sprite left = (Sprite)x;
            Sprite right = (Sprite)y;
            int result = 1;   //大小のみ確認する

            // Compares character codes over the right name's length: if left runs out first the
            // result is -1, otherwise the first differing pair gives their difference, e.g. "b"
            // against "a" gives 1.
            for (int i = 0; i < right.spriteName.Length; i++)
            {
                if (left.spriteName.Length < i + 1)
                    return -1;

                if (left.spriteName[i] == right.spriteName[i])
                    continue;

                result = left.spriteName[i] - right.spriteName[i];
                break;
            }
            return result;
        }
    }

    public class animStringSortClass : IComparer
    {
        int IComparer.Compare(System.Object x, System.Object y)
        {
            Anim left = (Anim)x;
            Anim right = (Anim)y;
            int result = 1;   //大小のみ確認する

            // Same ordering as the sprite comparer, applied to animation names.
            for (int i = 0; i < right.animName.Length; i++)
            {
                if (left.animName.Length < i + 1)
                    return -1;

                if (left.animName[i] == right.animName[i])
                    continue;

                result = left.animName[i] - right.animName[i];
                break;
            }
            return result;
        }  
    }
}
