/*
 * Builds one tile layer of a Tiled map from its XML node and draws it as batched meshes. Parse
 * reads the layer size and tileset, optionally fills the collision handler from a colour-coded
 * image, and loads the atlas texture. It then decodes the base64 tile data, zlib-compressed or
 * not, into mTiles and mTileFlags, stored bottom row first. Unless the layer is Anim_Ebene, which
 * only spawns objects, CreateTileGroups cuts the grid into 30×30-tile groups and CreateGroup
 * builds one quad mesh per non-empty group. SetTile later rewrites one quad's UVs in place,
 * relying on CreateGroup's quad order, and Update forwards each frame to the groups.
 */
using System;
using System.IO;
using ComponentAce.Compression.Libs.zlib;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TiledLayer : MonoBehaviour {
    /// <summary>
    /// Bit values tested against a cell's mTileFlags entry, which holds the upper 16 bits of the
    /// raw tile value; for example raw 0x00020007 gives flags 2, a vertical flip.
    /// </summary>
    private const int FLIP_NONE		= 0x00;
    private const int FLIP_HORIZONTAL	= 0x01;
    private const int FLIP_VERTICAL	= 0x02;
    /// <summary>
    /// Computed as texture width divided by the unscaled tile width, e.g. 1024 / 32 = 32; Parse
    /// uses it to split a tile number into atlas column and row.
    /// </summary>
    private int m_tilesx;	// tiles in X axis
	private int m_tilesy;	// tiles in Y axis
    /// <summary>
    /// Layer size in tiles, from the node's width and height attributes; mTiles is indexed as x + y
    /// * mLayerSizeX.
    /// </summary>
    private int mLayerSizeX;
    private int mLayerSizeY;
	/// <summary>
	/// Tile number relative to the tileset's first gid for each cell, or -1 for an empty cell; row
	/// 0 is the bottom row of the map, the reverse of the XML order.
	/// </summary>
	private int[] mTiles;
    /// <summary>
    /// Upper 16 bits of each cell's raw value, indexed like mTiles; only the two flip bits are read
    /// when building UVs.
    /// </summary>
    private int[] mTileFlags;
	/// <summary>
	/// Set only when the atlas texture loads; CreateGroup and SetTile read its mainTexture size for
	/// every UV.
	/// </summary>
	private Material mLayerMat;
    /// <summary>
    /// Tiles per mesh group along each axis; SetTile finds a cell's group by dividing by these same
    /// values, so both stay in step.
    /// </summary>
    Vector2 mGroupSize = new Vector2(30.0f, 30.0f);
    /// <summary>
    /// Padding in atlas pixels around each tile, added into every UV offset; it is zero here, so
    /// the border terms drop out.
    /// </summary>
    Vector2 mBorderSize = new Vector2(0.0f, 0.0f);
	private int mTileWidth;
	private int mTileHeight;
    /// <summary>
    /// Layer size in pixels, tiles times tile size.
    /// </summary>
    private int mWidth;
    private int mHeight;
    private TiledTileset mTileset;

	/// <summary>
	/// Atlas size in pixels, or 1024 when the texture could not be loaded.
	/// </summary>
	private int mTextureWidth;
	private int mTextureHeight;
    /// <summary>
    /// One entry per non-empty group, in creation order; OnDestroy, Update and SetTile walk this
    /// list.
    /// </summary>
    private List<TileLayerGroup> m_tiledLayerGroups = new List<TileLayerGroup>();
    private Color lvlcolor;
  

	
	// Use this for initialization
	protected virtual void Awake () {
	}

    /// <summary>
    /// Meshes and materials made with new are not freed with the GameObject, so the group meshes
    /// and the layer material are destroyed here.
    /// </summary>
    void OnDestroy()
    {
        for (int i = 0; i < m_tiledLayerGroups.Count; ++i)
        {
            Destroy(m_tiledLayerGroups[i].GetMesh());
            Destroy(m_tiledLayerGroups[i].GetSecondMesh());
        }

        Destroy(mLayerMat);
    }

	/// <summary>
	/// Must run once after Create, before Update or any tile query, since it allocates mTiles,
	/// mTileFlags and the groups. The order matters: the tileset supplies the tile sizes used to
	/// size the collision handler, the texture size gives m_tilesx used while decoding, and
	/// decoding must finish before CreateTileGroups reads mTiles.
	/// </summary>
	public void Parse( XMLNode node )
	{
        int layerWidth = Convert.ToInt32(node.GetValue("@width"));
        int layerHeight = Convert.ToInt32(node.GetValue("@height"));
        mLayerSizeX = layerWidth;
        mLayerSizeY = layerHeight;
        TiledTileset tileset = GetTileset(node);
        // Null when the layer has no collision property; then the collision image and the per-tile
        // collision calls are both skipped.
        string collisionFile = GetCollisionChar(node);
        mTileset = tileset;

        int firstGidId = tileset.firstGidId; 
        int tileWidth = tileset.tileWidth;
        int tileHeight = tileset.tileHeight;
		mTileWidth = tileWidth;
		mTileHeight = tileHeight;

        mWidth = layerWidth * tileWidth;
        mHeight = layerHeight * tileHeight;

        // load the collision layer
        if (collisionFile != null)
        {
            // The handler is sized in pixels of the layer, while CreateCollisionData below is
            // sized by the collision image's own pixel grid.
            CollisionHandler.Instance.Create(layerWidth * tileWidth, layerHeight * tileHeight);
            string level = "levels/";
            level += collisionFile;
            Texture2D collisionMap = (Texture2D)Resources.Load(level);

            int heightData = collisionMap.height;
            int widthData = collisionMap.width;
            Color[] pixels = collisionMap.GetPixels();

            CollisionHandler.Instance.CreateCollisionData(widthData, heightData);

            int x = 0, y = 0;
            // GetPixels lays rows out from the bottom up, so the row from i / widthData is flipped
            // to count from the top; in a 64-pixel-high image the first pixel row gets y = 63.
            // Only pure red, green or blue pixels set a code; any other colour leaves the cell
            // unset.
            for (int i = 0; i < pixels.Length; ++i)
            {
                x = i % widthData;
                y = i / widthData;
                y = heightData - 1 - y;
                if (pixels[i] == Color.red)
                    CollisionHandler.Instance.SetCollisionData(x, y, 33);
                     
                else if (pixels[i] == Color.green)
                    CollisionHandler.Instance.SetCollisionData(x, y, 34);
                else if (pixels[i] == Color.blue)
                    CollisionHandler.Instance.SetCollisionData(x, y, 36);
                
            }

            collisionMap = null;
        }
				
        Material mat = new Material(Shader.Find("2D Art for iPhone"));

        string filename;
        // The atlas path is levels/, the texture's folder with _small appended on low resolution,
        // then the file name without extension: textureName tiles/forest.png gives
        // levels/tiles/forest or levels/tiles_small/forest.
        if (Game.GetGame().IsLowRes())
            filename = Path.GetDirectoryName(tileset.textureName) + "_small";
        else
            filename = Path.GetDirectoryName(tileset.textureName);
        string path = "levels/" + filename + "/" + Path.GetFileNameWithoutExtension(tileset.textureName);
        mat.mainTexture = (Texture)Resources.Load(path);

        // get default texture sizes
        int texWidth = 1024;
		int texHeight = 1024;

        // If the texture is missing, mLayerMat stays unset and the 1024-pixel defaults feed
        // m_tilesx.
        if (mat.mainTexture != null)
        {
            mLayerMat = mat;
            texWidth = mat.mainTexture.width;
            texHeight = mat.mainTexture.height;
        }
		mTextureWidth = texWidth;
		mTextureHeight = texHeight;
        m_tilesx = texWidth / tileWidth;	// tiles in X axis
		m_tilesy = texHeight / tileHeight;	// tiles in Y axis

        int nWidth = Convert.ToInt32(node.GetValue("@width"));
        string compression = node.GetValue("data>0>@compression");
        int[] tiled;

        string value = node.GetValue("data>0>_text");
        // The data text is base64; with zlib compression it is inflated by writing it through a
        // ZOutputStream that decompresses into bufferStream.
        byte[] decodedByte = Convert.FromBase64String(value);

        if (compression == "zlib")
        {
            MemoryStream bufferStream = new MemoryStream();
            ZOutputStream tmpStream = new ZOutputStream(bufferStream);

            MemoryStream decodedStream = new MemoryStream(decodedByte);
            CopyStream(decodedStream, tmpStream);
            // GetBuffer returns the whole internal array, which can be longer than the bytes
            // written; the decoding loop reads only nTileCount entries from it.
            decodedByte = bufferStream.GetBuffer();
            decodedStream.Close();
            bufferStream.Close();
            tmpStream.Close();
        }

        // create tile values (numbers)
        int nTileCount = mLayerSizeX * mLayerSizeY;
        tiled = new int[nTileCount];
        mTiles = new int[nTileCount];
        mTileFlags = new int[nTileCount];
        // Each tile is four bytes, least significant first: bytes 05 00 02 00 give 0x00020005.
        // Cells past the end of the data stay 0 and so count as empty.
        for (int i = 0; i < nTileCount; i++)
        {
            tiled[i] = 0;
            if ((i + 1) * 4 <= decodedByte.Length)
            {
                tiled[i] |= decodedByte[i * 4 + 3] & 0xFF;
                tiled[i] <<= 8;
                tiled[i] |= decodedByte[i * 4 + 2] & 0xFF;
                tiled[i] <<= 8;
                tiled[i] |= decodedByte[i * 4 + 1] & 0xFF;
                tiled[i] <<= 8;
                tiled[i] |= decodedByte[i * 4] & 0xFF;
            }
        }


        int nIndex = 0;
        foreach (int tile in tiled)
        {
            // The low 16 bits are the gid and the high 16 the flags: 0x00020005 gives gid 5 and
            // flip 2.
            int gid = tile & 0xFFFF;
            int flip = (int)(tile & 0xFFFF0000L);
            flip >>= 16;

            // nPosX and nPosY count rows from the top as in the XML, while index stores them
            // bottom-up; with 40 rows, XML row 0 lands in stored row 39. Collision and object
            // spawning below still use the top-down nPosY.
            int nPosY = nIndex / nWidth;
            int nPosX = nIndex - (nPosY * nWidth);

            int yy = mLayerSizeY - nPosY - 1;
            int index = nPosX + (yy * mLayerSizeX);

            // Every cell starts empty; gid 0, or a raw value of -1, leaves it so.
            mTiles[index] = -1;
            mTileFlags[index] = flip;

            // there is a tile to display (it is not empty)
            if (gid > 0 && tile != -1)
            {
                mTiles[index] = gid - firstGidId;	// tile number
                // Splits the local tile number into atlas row and column: with 32 columns and
                // first gid 1, gid 40 gives local 39, row 1, column 7.
                int tileY = (gid - firstGidId) / m_tilesx;
                int tileX = gid - firstGidId - (tileY * m_tilesx);

                float u1 = (float)tileX * tileWidth;
                float v2 = (float)tileY * tileHeight + tileHeight;

                // On the animation layer the atlas column picks what to spawn at the cell: columns
                // 10, 11 and 12 spawn types 7, 8 and 9, and column 7 in row 0 spawns type 3 and
                // adds its first child's SpriteRenderer to the tint list. Other tiles spawn
                // nothing.
                if (gameObject.name == "Anim_Ebene")
                {
                    switch (tileX)
                    {
                        case 10:
                            BlockDataObjects.instance.SpawnObject(7, 0, (int)nPosX, (int)nPosY);
                            break;

                        case 11:
                            BlockDataObjects.instance.SpawnObject(8, 0, (int)nPosX, (int)nPosY);
                            break;

                        case 12:
                            BlockDataObjects.instance.SpawnObject(9, 0, (int)nPosX, (int)nPosY);
                            break;

                        case 7:
 
                            if(tileY == 0)
                            {

                                BlockDataObjects.instance.RendererToTint.Add(BlockDataObjects.instance.SpawnObject(3, 0, (int)nPosX, (int)nPosY).transform.GetChild(0).GetComponent<SpriteRenderer>());
                            }
                            break;

                        default:
                            break;
                    }
                }

                // Only layers with a collision property register their tile number and the two
                // flip bits with the collision handler, at the top-down cell position.
                if (collisionFile != null)
                {
                    Vector2 v1 = new Vector2(u1, v2);
                    v1.y -= tileHeight;
                    CollisionHandler.Instance.SetCollisionTile((int)nPosX, (int)nPosY, gid - firstGidId);
                    CollisionHandler.Instance.SetCollisionTileFlip((int)nPosX, (int)nPosY, (byte)(flip & 0x03));

                }


            }
            nIndex++;            
        }

        // The animation layer gets no mesh; its tiles only drive the spawning above.
        if (gameObject.name != "Anim_Ebene")
            CreateTileGroups();

        // Mesh coordinates are in texture pixels, so the layer is scaled by the global pixel
        // scale; the owning level sets the final position afterward.
        transform.position = new Vector3(0,0,0);
		float scale = GfxManager.m_pixelScale;
        transform.localScale = new Vector3(scale, scale, scale);
	}

    /// <summary>
    /// Covers the grid with ceil(size / 30) groups per axis; a 100×40 layer gives 4×2 groups, the
    /// last column holding tiles 90 to 99.
    /// </summary>
    private void CreateTileGroups()
    {
        float nGroupsX = mLayerSizeX / mGroupSize.x;
        float nGroupsY = mLayerSizeY / mGroupSize.y;

        int nGroupsXCeil = Mathf.CeilToInt(nGroupsX);
        int nGroupsYCeil = Mathf.CeilToInt(nGroupsY);

        for (int j = 0; j < nGroupsYCeil; j++)
        {
            for (int i = 0; i < nGroupsXCeil; i++)
            {
                CreateGroup(i, j);
            }
        }
    }

	// Update is called once per frame
	public void Update () {
		// Forwards the frame to every group in list order.
		for (int i = 0; i < m_tiledLayerGroups.Count; ++i)
		{
			m_tiledLayerGroups[i].Update();
		}
	}

    /// <summary>
    /// Builds one child GameObject and mesh for the 30×30 block at (groupX, groupY), one quad per
    /// non-empty cell. Cells are gathered with x in the outer loop and y in the inner, and quad i
    /// follows that order; SetTile counts quads the same way to find a cell's quad, so the two
    /// loops must change together. A group with no tiles is destroyed at once and never added to
    /// the list.
    /// </summary>
    void CreateGroup(int groupX, int groupY)
    {
        GameObject layerGO = new GameObject("group_" + groupX + "_" + groupY);
        Transform LayerTM = layerGO.transform;
        LayerTM.transform.parent = transform;
        // The group sits at its first tile's pixel position, e.g. group (1, 0) with 32-pixel tiles
        // at x = 960; the 1.001 y scale stretches it slightly.
        LayerTM.localPosition = new Vector3(groupX * mTileWidth * mGroupSize.x, groupY * mTileHeight * mGroupSize.y);
        LayerTM.localScale = new Vector3(1, 1.001f, 1);
        Quaternion rot = LayerTM.localRotation;
        rot.eulerAngles = new Vector3(0, 0, 0);
        LayerTM.localRotation = rot;
        MeshRenderer LayerMR = layerGO.AddComponent<MeshRenderer>();
        Mesh LayerMesh, SecondLayerMesh;
        MeshFilter filter = layerGO.AddComponent<MeshFilter>();
        // Both names refer to one Mesh object, so the writes below and AnimTile's m_Mesh all touch
        // the same mesh.
        SecondLayerMesh = LayerMesh = filter.sharedMesh = new Mesh();
        LayerMR.sharedMaterial = mLayerMat;

        List<Hashtable> tileList = new List<Hashtable>();
        for (int x = groupX * (int)mGroupSize.x; x < Mathf.Min(mLayerSizeX, groupX * (int)mGroupSize.x + (int)mGroupSize.x); x++)
        {
            for (int y = groupY * (int)mGroupSize.y; y < Mathf.Min(mLayerSizeY, groupY * (int)mGroupSize.y + (int)mGroupSize.y); y++)
            {
                int index = x + y * mLayerSizeX;
                if (mTiles[index] != -1)
                {
                    Hashtable t = new Hashtable();
                    t["x"] = x;
                    t["y"] = y;
                    t["tile"] = mTiles[index];
                    tileList.Add(t);
                }
            }
        }

        if(tileList.Count == 0)
        {
            DestroyImmediate(LayerMesh);
            DestroyImmediate(layerGO);
            return;
        }

        TileLayerGroup tileGroup = new TileLayerGroup();
        
        Vector3[] vertices = new Vector3[4 * tileList.Count];
        int[] triangles = new int[6 * tileList.Count];
        Vector2[] uv = new Vector2[4 * tileList.Count];

        for (int i = 0; i < tileList.Count; i++)
        {
            Hashtable t = tileList[i] as Hashtable;
            int x = (int)t["x"];
            int y = (int)t["y"];

            // Quad position relative to the group origin, in pixels.
            int xTile = x * mTileWidth - (int)(groupX * mTileWidth * mGroupSize.x);
            int yTile = (y * mTileHeight) - (int)(groupY * mTileHeight * mGroupSize.y);

            // repeat bleeding fix
            vertices[i * 4] = new Vector3(0 + xTile - 0.01f, mTileHeight + yTile + 0.01f, 0);
            vertices[i * 4 + 1] = new Vector3(mTileWidth + xTile + 0.01f, mTileHeight + yTile + 0.01f, 0);
            vertices[i * 4 + 2] = new Vector3(0 + xTile - 0.01f, 0 + yTile - 0.01f, 0);
            vertices[i * 4 + 3] = new Vector3(mTileWidth + xTile + 0.01f, 0 + yTile - 0.01f, 0);

            // Vertices run top-left, top-right, bottom-left, bottom-right, each pushed 0.01 pixel
            // outward so neighbouring quads overlap; the two triangles use corners 0-1-2 and
            // 1-3-2.
            triangles[i * 6] = i * 4;
            triangles[i * 6 + 1] = i * 4 + 1;
            triangles[i * 6 + 2] = i * 4 + 2;
            triangles[i * 6 + 3] = i * 4 + 1;
            triangles[i * 6 + 4] = i * 4 + 3;
            triangles[i * 6 + 5] = i * 4 + 2;

            // perfect pixel (whole texture pixels fitting)
            int tilesWidthPP;
            // Atlas cells are twice the tile size at normal resolution and the tile size on low
            // resolution, plus border. Example: a 2048-pixel atlas with 32-pixel tiles holds 32
            // cells per row, so tile 39 is column 7, row 1, giving u 448 to 512 and v 64 to 128 in
            // pixels.
            if (!Game.GetGame().IsLowRes())
               tilesWidthPP = (int)(mLayerMat.mainTexture.width / (mTileWidth * 2 + mBorderSize.x * 2));
            else
               tilesWidthPP = (int)(mLayerMat.mainTexture.width / (mTileWidth + mBorderSize.x * 2));

            float u1PP, u2PP;
            if (!Game.GetGame().IsLowRes())
                u1PP = Mathf.Floor(((int)t["tile"]) % tilesWidthPP) * (mTileWidth * 2 + mBorderSize.x * 2) + mBorderSize.x;
            else
                u1PP = Mathf.Floor(((int)t["tile"]) % tilesWidthPP) * (mTileWidth + mBorderSize.x * 2) + mBorderSize.x;
            float v1PP, v2PP;
            if(!Game.GetGame().IsLowRes())
                v1PP = Mathf.Floor(((int)t["tile"]) / tilesWidthPP) * (mTileHeight * 2 + mBorderSize.y * 2) + mBorderSize.y;
            else
                v1PP = Mathf.Floor(((int)t["tile"]) / tilesWidthPP) * (mTileHeight + mBorderSize.y * 2) + mBorderSize.y;

            if (!Game.GetGame().IsLowRes())
            {
                v2PP = v1PP + mTileHeight * 2;
                u2PP = u1PP + mTileWidth * 2;
            }
            else
            {
                v2PP = v1PP + mTileHeight;
                u2PP = u1PP + mTileWidth;
            }

            // The rectangle is shrunk inward, by 0.125 pixel at the start edge and 0.25 at the
            // end, so sampling stays inside the cell: 448..512 becomes 448.125..511.75.
            float pixelError = 0.125f;
            float pixelErrorYHalf = 0.125f;
            u1PP = u1PP + pixelError;
            v1PP = v1PP + pixelErrorYHalf;
            u2PP -= pixelError * 2.0f;
            v2PP -= pixelErrorYHalf * 2.0f;

            int numTile = (int)t["tile"];

            // Animated tiles are recorded with their cell, group and quad index i so the group can
            // later rewrite that quad's UVs in the shared mesh; frame count, offset, duration and
            // mode come from the tileset's tile properties.
            if (mTileset.IsAnimatedTile(numTile))
            {
                AnimTile animtile = new AnimTile((int)t["x"], (int)t["y"], groupX, groupY, i);
                animtile.m_Mesh = SecondLayerMesh;

                TileProperties tp = mTileset.GetTileProperties(numTile);

                int frames = tp.mFrames;
                int offset = tp.mOffset;
                int duration = tp.mDuration;
                int mode = tp.mAnimMode;

                animtile.SetupFrames(numTile, frames, offset, duration, mode);
                tileGroup.AddAnimTile(animtile);
            }


            // V is measured from the texture's bottom while atlas rows count from the top, hence 1
            // - v / height.
            uv[i * 4] = new Vector2(u1PP / (float)mLayerMat.mainTexture.width, 1.0f - v1PP / (float)mLayerMat.mainTexture.height);
            uv[i * 4 + 1] = new Vector2(u2PP / (float)mLayerMat.mainTexture.width, 1.0f - v1PP / (float)mLayerMat.mainTexture.height);
            uv[i * 4 + 2] = new Vector2(u1PP / (float)mLayerMat.mainTexture.width, 1.0f - v2PP / (float)mLayerMat.mainTexture.height);
            uv[i * 4 + 3] = new Vector2(u2PP / (float)mLayerMat.mainTexture.width, 1.0f - v2PP / (float)mLayerMat.mainTexture.height);

            int index = (int)t["x"] + (int)t["y"] * mLayerSizeX;
            int flip = mTileFlags[index];

            // A vertical flip swaps the top and bottom v values and a horizontal flip swaps the
            // left and right u values; both can apply to one tile.
            if ((flip & FLIP_VERTICAL) == FLIP_VERTICAL)
            {
                uv[i * 4].y = 1.0f - v2PP / (float)mLayerMat.mainTexture.height;
                uv[i * 4 + 1].y = 1.0f - v2PP / (float)mLayerMat.mainTexture.height;
                uv[i * 4 + 2].y = 1.0f - v1PP / (float)mLayerMat.mainTexture.height;
                uv[i * 4 + 3].y = 1.0f - v1PP / (float)mLayerMat.mainTexture.height;
            }
            if ((flip & FLIP_HORIZONTAL) == FLIP_HORIZONTAL)
            {
                uv[i * 4].x = u2PP / (float)mLayerMat.mainTexture.width; uv[i * 4 + 1].x = u1PP / (float)mLayerMat.mainTexture.width; uv[i * 4 + 2].x = u2PP / (float)mLayerMat.mainTexture.width; uv[i * 4 + 3].x = u1PP / (float)mLayerMat.mainTexture.width;
            }
            
        }




        LayerMesh.vertices = vertices;
        LayerMesh.triangles = triangles;
        LayerMesh.uv = uv;

        SecondLayerMesh.vertices = vertices;
        SecondLayerMesh.triangles = triangles;
        SecondLayerMesh.uv = uv;
        SecondLayerMesh.RecalculateNormals();

        LayerMesh.RecalculateNormals();

        // The group keeps the mesh, its filter and the uv array; SetTile later edits that same
        // array through m_uv and hands it back with ChangeUV.
        tileGroup.Init(groupX, groupY, mLayerMat.mainTexture.width, mLayerMat.mainTexture.height, mTileWidth, mTileHeight, mBorderSize);
        tileGroup.SetMesh(LayerMesh, SecondLayerMesh);
        tileGroup.SetTileset(mTileset);

        tileGroup.SetMeshFilter(filter);
        tileGroup.SetUVBuffer(uv);
        m_tiledLayerGroups.Add(tileGroup);


    }

    /// <summary>
    /// Returns the value of the first property named collision, or null if there is none.
    /// </summary>
    string GetCollisionChar(XMLNode node)
    {
        IEnumerator<XMLNode> nodeEnumerator = null;
        nodeEnumerator = node.GetNodeList("properties>0>property").GetEnumerator();
        while (nodeEnumerator.MoveNext())
        {
            XMLNode subnode = nodeEnumerator.Current;

            string strName = subnode.GetValue("@name");

            if (strName == "collision")
            {
                return subnode.GetValue("@value");
            }

        }
        return null;
    }

    /// <summary>
    /// Finds the layer's tileset property and resolves it through TiledManager; returns null if the
    /// property is missing.
    /// </summary>
    TiledTileset GetTileset(XMLNode node)
    {
        string tilesetName = null;
        IEnumerator<XMLNode> nodeEnumerator = null;
        nodeEnumerator = node.GetNodeList("properties>0>property").GetEnumerator();
        while (nodeEnumerator.MoveNext())
        {
            XMLNode subnode = nodeEnumerator.Current;

            string strName = subnode.GetValue("@name");

            if (strName == "tileset")
            {
                tilesetName = subnode.GetValue("@value");
                break;
            }
         
        }
        if (tilesetName == null)
            return null;
        return TiledManager.Instance.GetTileset(tilesetName);
    }

	/// <summary>
	/// Converts an atlas index into column and row using m_tilesx and sets the sprite's lower-left
	/// pixel with a fixed 32-pixel cell, the y adding one cell: index 33 with 32 columns gives (32,
	/// 64). Indices outside the atlas leave the sprite unchanged.
	/// </summary>
	void SetIndex( Sprite tileSprite, int nIndex )
	{
		int tiles_x = m_tilesx;
		int tiles_y = m_tilesy;
		int tiles_total = tiles_x * tiles_y;
		
		if ( nIndex >= 0 && nIndex < tiles_total )
		{
			int nPosY = nIndex / tiles_x;
			int nPosX = nIndex - ( nPosY * tiles_x );
			Vector2 lowerLeft = new Vector2( nPosX * 32, nPosY * 32 + 32 );
			tileSprite.SetLowerLeftPixel( lowerLeft );
		}
	}
	
	/// <summary>
	/// Creates a new GameObject carrying this component; Parse is called on it next.
	/// </summary>
	public static TiledLayer Create( string name)
    {
		GameObject obj = new GameObject(name);
        return (TiledLayer)obj.AddComponent(typeof(TiledLayer));
    }

    /// <summary>
    /// Copies with one Read of up to Length + 1 bytes, writes the count that Read returns, then
    /// flushes the output.
    /// </summary>
    public static void CopyStream(Stream input, Stream output)
    {
        int _Length = (int)input.Length + 1;
        byte[] bytes = new byte[_Length];
        int numBytesToRead = (int)_Length;
        int numBytesRead = 0;
        numBytesRead = input.Read(bytes, 0, numBytesToRead);
        output.Write(bytes, 0, numBytesRead);
        output.Flush();
    }

    public int GetWidth()
    { 
        return mWidth;
    }

    public int GetHeight()
    { 
        return mHeight;
    }

    public int GetGridWidth()
    {
        return mLayerSizeX;
    }

    public int GetGridHeight()
    {
        return mLayerSizeY;
    }

    /// <summary>
    /// Takes y counted from the top, like the XML, and flips it to the stored bottom-up row: with
    /// 40 rows, y = 0 reads stored row 39. Returns -1 for an empty cell.
    /// </summary>
    public int GetTile(int x, int y)
    {
        y = mLayerSizeY - 1 - y; 
        return mTiles[x + y * mLayerSizeX];
    }

    /// <summary>
    /// Changes the tile at a top-down cell by rewriting its quad's UVs in its group. The group
    /// comes from the flipped row and the column divided by the group size; the quad index comes
    /// from counting non-empty cells in CreateGroup's order up to the target. If no group exists or
    /// the cell was empty there is no quad, and the method returns with nothing changed.
    /// </summary>
    public void SetTile(int x, int y, int tile)
    {
        y = mLayerSizeY - 1 - y;

        int dX = (int)Mathf.Floor(x / mGroupSize.x);
        int dY = (int)Mathf.Floor(y / mGroupSize.y);
        int dI = 0;
        TileLayerGroup tiledLayer = null;
        dI = 0;

        for (; dI < m_tiledLayerGroups.Count; dI++)
        {
            if (m_tiledLayerGroups[dI].IsOfGroup(dX, dY))
            {
                tiledLayer = m_tiledLayerGroups[dI];
                break;
            }
        }
        if (tiledLayer == null)
        {
            return;
        }

        int vertexId = 0;

        int dCurrGroupBeginX = dX * (int)mGroupSize.x;
        int dCurrGroupBeginY = dY * (int)mGroupSize.y;

        int dCurrGroupEndX = (int)Mathf.Min(mLayerSizeX, dX * (int)mGroupSize.x + (int)mGroupSize.x);
        int dCurrGroupEndY = (int)Mathf.Min(mLayerSizeY, dY* (int)mGroupSize.y + (int)mGroupSize.y);

        for (int i = dCurrGroupBeginX; i < dCurrGroupEndX; i++)
        {
            for (int j = dCurrGroupBeginY; j < dCurrGroupEndY; j++)
            {
                int index = i + j * mLayerSizeX;
                if (mTiles[index] != -1)
                {

                    if (i == x && j == y)
                    {
                        // perfect pixel (whole texture pixels fitting)
                        int tilesWidthPP;
                        // Same atlas arithmetic as in CreateGroup, using the new tile number.
                        if (!Game.GetGame().IsLowRes())
                            tilesWidthPP = (int)(mLayerMat.mainTexture.width / (mTileWidth * 2 + mBorderSize.x * 2));
                        else
                            tilesWidthPP = (int)(mLayerMat.mainTexture.width / (mTileWidth + mBorderSize.x * 2));

                        float u1PP, u2PP;
                        if (!Game.GetGame().IsLowRes())
                            u1PP = Mathf.Floor(((int)tile) % tilesWidthPP) * (mTileWidth * 2 + mBorderSize.x * 2) + mBorderSize.x;
                        else
                            u1PP = Mathf.Floor(((int)tile) % tilesWidthPP) * (mTileWidth + mBorderSize.x * 2) + mBorderSize.x;
                        float v1PP, v2PP;
                        if (!Game.GetGame().IsLowRes())
                            v1PP = Mathf.Floor(((int)tile) / tilesWidthPP) * (mTileHeight * 2 + mBorderSize.y * 2) + mBorderSize.y;
                        else
                            v1PP = Mathf.Floor(((int)tile) / tilesWidthPP) * (mTileHeight + mBorderSize.y * 2) + mBorderSize.y;

                        if (!Game.GetGame().IsLowRes())
                        {
                            v2PP = v1PP + mTileHeight * 2;
                            u2PP = u1PP + mTileWidth * 2;
                        }
                        else
                        {
                            v2PP = v1PP + mTileHeight;
                            u2PP = u1PP + mTileWidth;
                        }


                        float pixelError = 0.125f;
                        float pixelErrorYHalf = 0.125f;
                        u1PP = u1PP + pixelError;
                        v1PP = v1PP + pixelErrorYHalf;
                        u2PP -= pixelError * 2.0f;
                        v2PP -= pixelErrorYHalf * 2.0f;


                        tiledLayer.m_uv[vertexId * 4] = new Vector2(u1PP / (float)mLayerMat.mainTexture.width, 1.0f - v1PP / (float)mLayerMat.mainTexture.height);
                        tiledLayer.m_uv[vertexId * 4 + 1] = new Vector2(u2PP / (float)mLayerMat.mainTexture.width, 1.0f - v1PP / (float)mLayerMat.mainTexture.height);
                        tiledLayer.m_uv[vertexId * 4 + 2] = new Vector2(u1PP / (float)mLayerMat.mainTexture.width, 1.0f - v2PP / (float)mLayerMat.mainTexture.height);
                        tiledLayer.m_uv[vertexId * 4 + 3] = new Vector2(u2PP / (float)mLayerMat.mainTexture.width, 1.0f - v2PP / (float)mLayerMat.mainTexture.height);
                        // The edited array goes back to the mesh, then the group's animated-tile
                        // record for this quad gets the new tile, and only then is mTiles updated.
                        tiledLayer.ChangeUV(tiledLayer.m_uv);

       
                        UpdateAnimTile(dX, dY, vertexId, tile);      
                       
                        mTiles[index] = tile;
                        return;

                    }
                    ++vertexId;
                }
            }
        }




    }

    /// <summary>
    /// Passes the quad index and new tile to every group matching the given coordinates.
    /// </summary>
    private void UpdateAnimTile(int groupX, int groupY, int vertextId, int tile)
    {


        for (int i = 0; i < m_tiledLayerGroups.Count; i++)
        {
            if (m_tiledLayerGroups[i].IsOfGroup(groupX, groupY))
            {
                m_tiledLayerGroups[i].UpdateAnimTile(vertextId, tile);
            }
        }
    }

    /// <summary>
    /// Atlas width in pixels, or the 1024 fallback.
    /// </summary>
    public int GetTextureWidth()
    {
        return mTextureWidth;
    }

    public int GetTextureHeight()
    {
        return mTextureHeight;
    }
}
