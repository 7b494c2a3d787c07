/*
 * Holds a sprite name, position and size; CreateChild builds an LHMeshChild2D from them.
 */
using UnityEngine;

[System.Serializable]
public class TDUIAtlasData
{
	public LHMeshChild2D child;
	public string spriteName;
	public Vector3 position;
	public Vector2 size;

    public virtual void CreateChild()
    {
        child = new LHMeshChild2D(spriteName, position, size);
    }
}
