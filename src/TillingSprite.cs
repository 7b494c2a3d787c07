/*
 * Replaces a PackedSprite's mesh with a grid of quads that repeat the sprite's texture region
 * across its width and height instead of stretching it. Create works out the tile grid from the
 * sprite size and the image size. It then builds vertices, triangles, UVs and colors into one new
 * mesh on the MeshFilter, cutting the last column and row short and trimming their UVs to match.
 * Awake caches the components and Start builds the mesh once. UpdateSize resizes the sprite and
 * rebuilds, and SetColor reapplies the sprite color to a mesh that Create already made.
 */
using UnityEngine;

public class TillingSprite : MonoBehaviour
{
	PackedSprite sprite;
	MeshFilter meshFilter;

	Vector2 baseSize;
	Vector2 texSize;
	int tillingX;
	int tillingY;
	Vector2 remainSize;

	int tillingNum;
	Rect uvRect;
	Mesh tillingMesh;

	/// <summary>
	/// Scales the tile size in mesh units: 2.0 makes each tile twice as large, so fewer tiles cover
	/// the same sprite size.
	/// </summary>
	public float verticeRate = 1.0f;
	void Awake()
	{
		sprite = GetComponent<PackedSprite>();
		meshFilter = GetComponent<MeshFilter>();
	}

	void Start()
	{
		Create();
	}

	public void Create()
	{
		if(sprite == null)
		{
			sprite = GetComponent<PackedSprite>();
		}

		if(meshFilter == null)
		{
			meshFilter = GetComponent<MeshFilter>();
		}

		// The UV region is inset by one texel on every side, matching the two pixels taken off
		// ImageSize in CalcTillingRate, so tiles sample only the inner texels.
		float edge = 1.0f;
		// Inverting pixels per UV gives the UV size of one pixel on each axis.
		Vector2 uvPerPixel = new Vector2(1 / sprite.pixelsPerUV.x, 1 / sprite.pixelsPerUV.y);
		uvRect = new Rect(	sprite.GetUVs().x + uvPerPixel.x * edge,
							sprite.GetUVs().y + uvPerPixel.y * edge,
							sprite.GetUVs().width - uvPerPixel.x * edge * 2,
							sprite.GetUVs().height - uvPerPixel.y * edge * 2);

		CalcTillingRate();

		// The mesh of an earlier call is destroyed, so resizing does not pile up meshes.
		if(tillingMesh != null)
		{
			Destroy(tillingMesh);
		}
		Mesh mesh = tillingMesh = new Mesh();
		mesh.vertices = GetVertices();
		mesh.triangles = GetTriangles();
		mesh.uv = GetUVs();
		meshFilter.sharedMesh = mesh;
		meshFilter.sharedMesh.RecalculateBounds();
		SetColor();
	}

	public void SetColor()
	{
		meshFilter.sharedMesh.colors = GetColors();
	}

	public void UpdateSize(Vector2 spriteSize)
	{
		// A mesh exists only after Create has run, so UpdateSize does nothing before Start.
		if(this.meshFilter.sharedMesh == null)
		{
			return;
		}

		sprite.SetSize(spriteSize.x, spriteSize.y);
		Create();
	}

	/// <summary>
	/// Example: width 250 with tile width 100 gives 2 whole columns plus a remainder of 50, so 3
	/// columns with a 50-wide last one. Width 200 leaves no remainder, so there are 2 columns and
	/// remainSize becomes a full 100 for the last one. The int cast treats a remainder under one
	/// unit as none.
	/// </summary>
	void CalcTillingRate()
	{
		baseSize = new Vector2(sprite.width, sprite.height);
		texSize = new Vector2(sprite.ImageSize.x - 2.0f, sprite.ImageSize.y - 2.0f) * verticeRate;

		tillingX = (int)(baseSize.x / texSize.x);
		tillingY = (int)(baseSize.y / texSize.y);

		remainSize = new Vector2(baseSize.x % texSize.x, baseSize.y % texSize.y);
		if((int)remainSize.x != 0)
		{
			tillingX += 1;
		}
		else
		{
			remainSize.x = texSize.x;
		}

		if((int)remainSize.y != 0)
		{
			tillingY += 1;
		}
		else
		{
			remainSize.y = texSize.y;
		}

		tillingNum = tillingX * tillingY;
	}

	/// <summary>
	/// Each tile adds four vertices in the order top-left, bottom-left, top-right, bottom-right,
	/// stored row-major at (ty * tillingX + tx) * 4. The grid starts at the origin and grows right
	/// and downward (negative y).
	/// </summary>
	Vector3[] GetVertices()
	{
		Vector3[] vertices = new Vector3[tillingNum * 4];

		for(int ty = 0; ty < tillingY; ++ty)
		{
			for(int tx = 0; tx < tillingX; ++tx)
			{
				Vector2 topLeft = new Vector2(texSize.x * tx, -texSize.y * ty);
				Vector2 size = new Vector2(texSize.x, -texSize.y);

				if(ty == tillingY - 1)
				{
					size.y = -remainSize.y;
				}
				
				if(tx == tillingX - 1)
				{
					size.x = remainSize.x;
				}
				
				vertices[(ty * tillingX + tx) * 4] = new Vector3(topLeft.x, topLeft.y);
				vertices[(ty * tillingX + tx) * 4 + 1] = new Vector3(topLeft.x, topLeft.y + size.y);
				vertices[(ty * tillingX + tx) * 4 + 2] = new Vector3(topLeft.x + size.x, topLeft.y);
				vertices[(ty * tillingX + tx) * 4 + 3] = new Vector3(topLeft.x + size.x, topLeft.y + size.y);
			}
		}

		// The grid is built from the upper-left corner, so this offset moves the chosen anchor
		// point of the full sprite size to the local origin. Anchors not listed leave the offset
		// at zero.
		Vector3 offset = Vector3.zero;
		float halfHandleWidth = 0.5f;
		switch(sprite.anchor)
		{
		case SpriteRoot.ANCHOR_METHOD.UPPER_LEFT:
			offset = new Vector3(0, 0);
			break;
		case SpriteRoot.ANCHOR_METHOD.UPPER_CENTER:
			offset = new Vector3(-baseSize.x * halfHandleWidth, 0);
			break;
		case SpriteRoot.ANCHOR_METHOD.UPPER_RIGHT:
			offset = new Vector3(-baseSize.x, 0);
			break;
		case SpriteRoot.ANCHOR_METHOD.MIDDLE_LEFT:
			offset = new Vector3(0, baseSize.y * halfHandleWidth);
			break;
		case SpriteRoot.ANCHOR_METHOD.MIDDLE_CENTER:
		case SpriteRoot.ANCHOR_METHOD.TEXTURE_OFFSET:
			offset = new Vector3(-baseSize.x * halfHandleWidth, baseSize.y * halfHandleWidth);
			break;
		case SpriteRoot.ANCHOR_METHOD.MIDDLE_RIGHT:
			offset = new Vector3(-baseSize.x, baseSize.y * halfHandleWidth);
			break;
		case SpriteRoot.ANCHOR_METHOD.BOTTOM_LEFT:
			offset = new Vector3(0, baseSize.y);
			break;
		case SpriteRoot.ANCHOR_METHOD.BOTTOM_CENTER:
			offset = new Vector3(-baseSize.x * halfHandleWidth, baseSize.y);
			break;
		case SpriteRoot.ANCHOR_METHOD.BOTTOM_RIGHT:
			offset = new Vector3(-baseSize.x, baseSize.y);
			break;
		}

		int verticesLength = vertices.Length;
		for(int i = 0; i < verticesLength; ++i)
		{
			vertices[i] += offset;
		}

		return vertices;
	}

	int[] GetTriangles()
	{
		// Two triangles per quad, (0,1,2) and (1,3,2) relative to the tile's first vertex,
		// matching the vertex order of GetVertices.
		int[] triangles = new int[tillingNum * 6];

		for(int i = 0; i < tillingNum; ++i)
		{
			triangles[i * 6] = i * 4;
			triangles[i * 6 + 1] = i * 4 + 1;
			triangles[i * 6 + 2] = i * 4 + 2;

			triangles[i * 6 + 3] = i * 4 + 1;
			triangles[i * 6 + 4] = i * 4 + 3;
			triangles[i * 6 + 5] = i * 4 + 2;
		}

		return triangles;
	}

	Vector2[] GetUVs()
	{
		Vector2[] uvs = new Vector2[tillingNum * 4];

		for(int ty = 0; ty < tillingY; ++ty)
		{
			for(int tx = 0; tx < tillingX; ++tx)
			{
				// Every tile samples from the top-left of uvRect. In the last row or column the UV
				// size shrinks by remain/tex: a 50-wide remainder of a 100-wide tile uses half the
				// UV width, so the texture is cropped rather than squeezed.
				Vector2 uvSize = new Vector2(uvRect.width, uvRect.height);
				if(ty == tillingY - 1)
				{
					uvSize.y *= remainSize.y / texSize.y;
				}
				if(tx == tillingX - 1)
				{
					uvSize.x *= remainSize.x / texSize.x;
				}

				// UV y grows upward, so top vertices use the top of uvRect and bottom vertices
				// subtract uvSize.y from it.
				uvs[(ty * tillingX + tx) * 4]		= new Vector2(uvRect.x, uvRect.y + uvRect.height);
				uvs[(ty * tillingX + tx) * 4 + 1]	= new Vector2(uvRect.x, uvRect.y + uvRect.height - uvSize.y);
				uvs[(ty * tillingX + tx) * 4 + 2]	= new Vector2(uvRect.x + uvSize.x, uvRect.y + uvRect.height);
				uvs[(ty * tillingX + tx) * 4 + 3]	= new Vector2(uvRect.x + uvSize.x, uvRect.y + uvRect.height - uvSize.y);
			}
		}

		return uvs;
	}

	Color[] GetColors()
	{
		// All vertices of every tile get the same sprite color.
		Color color = sprite.color;
		Color[] colors = new Color[tillingNum * 4];

		for(int i = 0; i < tillingNum * 4; ++i)
		{
			colors[i] = color;
		}

		return colors;
	}
}
