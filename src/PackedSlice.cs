/*
 * Builds a nine-slice mesh for a PackedSprite, so the texture band of each border stays fixed
 * while the middle stretches to the sprite's drawn width and height. The mesh is a 4x4 grid of 16
 * vertices joined into nine quads, laid out from a top-left origin with y running downward and
 * then shifted to match the sprite's anchor. Init must run first, from Start or by hand, because
 * every other public method edits the mesh it assigns to the MeshFilter. Border sizes come from
 * topLeft and bottomRight in pixels. They are shrunk when the sprite is drawn smaller than its
 * atlas region, and then multiplied by verticeRate.
 */
using UnityEngine;

public class PackedSlice : MonoBehaviour
{
	/// <summary>
	/// Supplies the drawn size, anchor, color, atlas UV rect and pixelsPerUV that every mesh
	/// rebuild reads.
	/// </summary>
	private PackedSprite 		sprite;

	/// <summary>
	/// Border sizes in pixels: topLeft.x is the left border width and topLeft.y the top border
	/// height, while bottomRight.x and bottomRight.y are the right and bottom borders.
	/// </summary>
	public Vector2 				topLeft;
	public Vector2 				bottomRight;
	/// <summary>
	/// Scaled copies used only for vertex positions; GetUVs reads the unscaled topLeft and
	/// bottomRight, so each border samples the same texture band whatever its drawn size.
	/// </summary>
	private Vector2				scaledTopLeft;
	private Vector2				scaledBottomRight;
	
	private MeshFilter 	 		meshFilter;
	/// <summary>
	/// Assigned only in Init, so SetSlicedSize and ChangeSlicedSize keep reusing the UV rect
	/// captured then.
	/// </summary>
	private Rect				uvRect;
	/// <summary>
	/// Set at the end of Init; only ChangeColor checks it.
	/// </summary>
	private bool 				isCreated = false;

	/// <summary>
	/// Extra factor applied to the clamped border scale; 1 leaves the borders at their clamped
	/// size.
	/// </summary>
	public float				verticeRate = 1f;

	void Awake () 
	{				
		sprite = GetComponent<PackedSprite>();
		meshFilter = GetComponent<MeshFilter>();
	}
	
	void Start () 
	{
		Init();
	}

	public void Init()
	{
		// Repeats the Awake lookups so Init also works when called before this component's Awake
		// has run.
		if(sprite == null)	sprite = GetComponent<PackedSprite>();
		if(meshFilter == null)	meshFilter = GetComponent<MeshFilter>();
		// Read before SetScaledSize because the clamp there divides by the atlas region size taken
		// from uvRect.
		uvRect = sprite.GetUVs();

		SetScaledSize();

		// Vertices are assigned before triangles because Unity rejects triangle indices that point
		// past the current vertex count.
		Mesh mesh = new Mesh();
		mesh.vertices = GetVertices();
		mesh.triangles = GetTriangles();
		mesh.uv = GetUVs();

		// Later calls edit this same sharedMesh in place rather than building a new one.
		meshFilter.sharedMesh = mesh;
		meshFilter.sharedMesh.RecalculateBounds();

		// Runs after the mesh is assigned because it writes sharedMesh.colors, whose 16 entries
		// must match the 16 vertices.
		SetColor();

		isCreated = true;
	}

	/// <summary>
	/// Recomputes only the vertex positions after the sprite's width or height has changed;
	/// triangles, UVs and colors stay as they are. It needs the mesh created by Init.
	/// </summary>
	public void SetSlicedSize()
	{
		SetScaledSize();
		meshFilter.sharedMesh.vertices = GetVertices();
		meshFilter.sharedMesh.RecalculateBounds();
	}
	
	/// <summary>
	/// Sets the sprite size first so SetScaledSize and GetVertices read the new width and height;
	/// it does nothing while no mesh exists.
	/// </summary>
	public void ChangeSlicedSize(Vector2 spriteSize)
	{
		if(meshFilter.sharedMesh == null)
			return;
		sprite.SetSize(spriteSize.x, spriteSize.y);
		SetScaledSize();
		meshFilter.sharedMesh.vertices = GetVertices();
		meshFilter.sharedMesh.RecalculateBounds();
	}

	public void SetColor()
	{
		meshFilter.sharedMesh.colors = GetColors();
	}
	
	/// <summary>
	/// Stores the color on the sprite as well, so a later Init or SetColor keeps it; before Init it
	/// returns without changing anything.
	/// </summary>
	public void ChangeColor(Color spriteColor)
	{
		if(!isCreated)
			return;
		sprite.color = spriteColor;
		meshFilter.sharedMesh.colors = GetColors();
	}

	// +-------------------------------------------+
	// | GET INFOMATION FROM PackedSprite every Setting Changed
	// +-------------------------------------------+
	private void SetScaledSize()
	{
		// Clamps the fixed border so it never exceeds the drawn size. Example: atlas region 100 px
		// wide drawn at 50 px gives a scale of 0.5, halving the borders. When both axes shrink the
		// smaller ratio wins.
		Vector2 spriteSize = new Vector2(sprite.width, sprite.height);
		// un-cut区域不能超过贴图本来的大小
		float unCutScale = 1f;
		// A width of zero or less skips the clamp on that axis.
		if(0 < spriteSize.x)
		{
			if(spriteSize.x < sprite.ImageSize.x*uvRect.width)
			{
				unCutScale = spriteSize.x / (sprite.ImageSize.x*uvRect.width);
			}
		}
		if(0 < spriteSize.y)
		{
			if(spriteSize.y < sprite.ImageSize.y*uvRect.height)
			{
				// One uniform factor is used for both axes, so the borders keep their proportions.
				unCutScale = Mathf.Min(unCutScale, spriteSize.y / (sprite.ImageSize.y*uvRect.height));
			}
		}
		
		// Applied after the clamp, so a rate above 1 can enlarge the borders past the clamped
		// size.
		unCutScale *= verticeRate;
		scaledTopLeft = topLeft*unCutScale;
		scaledBottomRight = bottomRight*unCutScale;
	}
	// +-----------------------------------------------+

	// +-----------------------------------------------+
	// | NOTE: the sliced area's UV are must between
	// | 		uvRect.x ~ uvRect.x+uvRect.width  -- (*) 
	// | 		uvRect.y ~ uvRect.y+uvRect.height -- (*) 
	// | NOTE: the un-sliced area's UV must == the PackedSprite in atlas 
	// +-----------------------------------------------+
	private Vector3[] GetVertices()
	{
		// Column x values are 0, left border, width minus right border and width; row y values are
		// 0, minus top border, minus height plus bottom border, and minus height. Example: 200x100
		// with 20 px borders gives columns 0, 20, 180, 200 and rows 0, -20, -80, -100. Indices 0-3
		// hold the top-left corner block, 4-7 the bottom-left, 8-11 the top-right and 12-15 the
		// bottom-right.
		Vector2 spriteSize = new Vector2(sprite.width, sprite.height);
		Vector3[] vertices = new Vector3[]{new Vector3(0, 0),
										   new Vector3(0, -scaledTopLeft.y),
										   new Vector3(scaledTopLeft.x, 0),
										   new Vector3(scaledTopLeft.x, -scaledTopLeft.y),

										   new Vector3(0, -spriteSize.y+scaledBottomRight.y),
										   new Vector3(0, -spriteSize.y),
										   new Vector3(scaledTopLeft.x, -spriteSize.y+scaledBottomRight.y),
										   new Vector3(scaledTopLeft.x, -spriteSize.y),

										   new Vector3(spriteSize.x-scaledBottomRight.x, 0),
										   new Vector3(spriteSize.x-scaledBottomRight.x, 0-scaledTopLeft.y),
										   new Vector3(spriteSize.x, 0),
										   new Vector3(spriteSize.x, 0 - scaledTopLeft.y),

										   new Vector3(spriteSize.x-scaledBottomRight.x, -spriteSize.y+scaledBottomRight.y),
										   new Vector3(spriteSize.x-scaledBottomRight.x, -spriteSize.y),
										   new Vector3(spriteSize.x, -spriteSize.y+scaledBottomRight.y),
										   new Vector3(spriteSize.x, -spriteSize.y)
										  };
		// Moves the chosen anchor point to the local origin. Example: MIDDLE_CENTER on a 200x100
		// sprite adds (-100, 50), so the grid spans x -100..100 and y 50..-50.
		Vector3 offset = Vector3.zero;
		float halfRate = 0.5f;
		switch(sprite.anchor)
		{
		case SpriteRoot.ANCHOR_METHOD.UPPER_LEFT:
			offset = new Vector3(0, 						0);	
			break;
		case SpriteRoot.ANCHOR_METHOD.UPPER_CENTER:
			offset = new Vector3(-spriteSize.x*halfRate,	0);	
			break;
		case SpriteRoot.ANCHOR_METHOD.UPPER_RIGHT:	
			offset = new Vector3(-spriteSize.x, 			0);	
			break;
		case SpriteRoot.ANCHOR_METHOD.MIDDLE_LEFT:
			offset = new Vector3(		 0,  spriteSize.y*halfRate);	
			break;
		case SpriteRoot.ANCHOR_METHOD.MIDDLE_CENTER:
		// TEXTURE_OFFSET is placed like MIDDLE_CENTER; any anchor value not listed leaves the
		// offset at zero, which is the UPPER_LEFT placement.
		case SpriteRoot.ANCHOR_METHOD.TEXTURE_OFFSET:
			offset = new Vector3(-spriteSize.x*halfRate, spriteSize.y*halfRate);	
			break;
		case SpriteRoot.ANCHOR_METHOD.MIDDLE_RIGHT:	
			offset = new Vector3(-spriteSize.x, 		 spriteSize.y*halfRate);	
			break;
		case SpriteRoot.ANCHOR_METHOD.BOTTOM_LEFT:
			offset = new Vector3(		 0,  spriteSize.y);	
			break;
		case SpriteRoot.ANCHOR_METHOD.BOTTOM_CENTER:
			offset = new Vector3(-spriteSize.x*halfRate, spriteSize.y);	
			break;
		case SpriteRoot.ANCHOR_METHOD.BOTTOM_RIGHT:	
			offset = new Vector3(-spriteSize.x, 		 spriteSize.y);	
			break;
		}

		int verticesLength = vertices.Length;
		for(int i = 0; i < verticesLength; ++i)
			vertices[i] += offset;
		return vertices;
	}

	/// <summary>
	/// Nine quads of two triangles each, so 54 indices. Each quad pairs its top two grid vertices
	/// with its bottom two, using the indices laid out in GetVertices; both triangles of a quad
	/// wind clockwise as seen by the camera, so both face it.
	/// </summary>
	private int[] GetTriangles()
	{
		// Quads run down the left column, then the middle column, then the right; the fifth quad,
		// over vertices 3, 9, 6 and 12, is the stretched centre.
		int[] triangles = new int[]{  0,  2,  1,  1,  2 , 3,
									  1,  3,  4,  4,  3,  6,
									  4,  6,  5,  5,  6,  7,
									  2,  8,  3,  3,  8,  9,
									  3,  9,  6,  6,  9, 12,
									  6, 12,  7,  7, 12, 13,
									  8, 10,  9,  9, 10, 11,
									  9, 11, 12, 12, 11, 14,
									 12, 14, 13, 13, 14, 15
									};
		return triangles;
	}

	private Vector2[] GetUVs()
	{
		// Converts border pixels into UV units per axis. Example: with pixelsPerUV.x of 512, a 32
		// px left border spans 0.0625 in u.
		Vector2 pixelsPerUV = sprite.pixelsPerUV;
		// Each entry matches the vertex at the same index. Mesh y grows downward while v grows
		// upward, so top rows start from uvRect.y plus height and subtract the top border, and
		// bottom rows start from uvRect.y and add the bottom border.
		Vector2[] uvs = new Vector2[]{new Vector2(uvRect.x, uvRect.y + uvRect.height),
									  new Vector2(uvRect.x, uvRect.y + uvRect.height)						+ new Vector2(0f, -topLeft.y/pixelsPerUV.y),
									  new Vector2(uvRect.x, uvRect.y + uvRect.height)						+ new Vector2(topLeft.x/pixelsPerUV.x, 0f),
									  new Vector2(uvRect.x, uvRect.y + uvRect.height)						+ new Vector2(topLeft.x/pixelsPerUV.x, -topLeft.y/pixelsPerUV.y),

									  new Vector2(uvRect.x, uvRect.y)										+ new Vector2(0f, bottomRight.y/pixelsPerUV.y),
									  new Vector2(uvRect.x, uvRect.y),
									  new Vector2(uvRect.x, uvRect.y) 										+ new Vector2(topLeft.x/pixelsPerUV.x, bottomRight.y/pixelsPerUV.y),
									  new Vector2(uvRect.x, uvRect.y) 										+ new Vector2(topLeft.x/pixelsPerUV.x, 0f),

									  new Vector2(uvRect.x + uvRect.width, uvRect.y + uvRect.height)		+ new Vector2(-bottomRight.x/pixelsPerUV.x, 0f),
									  new Vector2(uvRect.x + uvRect.width, uvRect.y + uvRect.height)		+ new Vector2(-bottomRight.x/pixelsPerUV.x, -topLeft.y/pixelsPerUV.y),
									  new Vector2(uvRect.x + uvRect.width, uvRect.y + uvRect.height),
									  new Vector2(uvRect.x + uvRect.width, uvRect.y + uvRect.height) 		+ new Vector2(0f, -topLeft.y/pixelsPerUV.y),

									  new Vector2(uvRect.x + uvRect.width, uvRect.y)						+ new Vector2(-bottomRight.x/pixelsPerUV.x, bottomRight.y/pixelsPerUV.y),
        							  new Vector2(uvRect.x + uvRect.width, uvRect.y) 						+ new Vector2(-bottomRight.x/pixelsPerUV.x, 0f),
									  new Vector2(uvRect.x + uvRect.width, uvRect.y) 						+ new Vector2(0f, bottomRight.y/pixelsPerUV.y),
									  new Vector2(uvRect.x + uvRect.width, uvRect.y)
									 };

		return uvs;
	}
	
	private Color[] GetColors()
	{
		Color color = sprite.color;
		// Sixteen entries, one per vertex, all set to the sprite color, so the slice is tinted
		// evenly.
		Color[] colors = new Color[16];
		for(int i = 0; i < 16; ++i)
			colors[i] = color;
		return colors;
	}
}
