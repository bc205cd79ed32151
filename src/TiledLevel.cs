/*
 * Base class for a level loaded from a Tiled map stored as an XML text resource. Load instantiates
 * the block-data prefab into BData and then runs Parse. Parse reads the map size, builds the
 * tilesets, and creates a child TiledLayer for every layer except Blocks_Ebene. It also decodes
 * each blockslayer's binary blocks data and asks CreateNewGameObject for each map object.
 * Subclasses fill in the empty hooks for blocks setup, object creation, touch input and bullet
 * hits.
 */
using System;
using System.IO;
using ComponentAce.Compression.Libs.zlib;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class TiledLevel : MonoBehaviour
{
    /// <summary>
    /// 0xFFFF, the largest ushort, marks a cell with no block.
    /// </summary>
    public const ushort BLOCK_NONE = 0xFFFF;

    /// <summary>
    /// Several constants share values (BLOCK_DIAMOND and BLOCK_DIAMOND_BLUE are both 0;
    /// BLOCK_DIAMOND_RED and BLOCK_ITEMBLOCK are both 1), so a value only has meaning together with
    /// the field it is compared against.
    /// </summary>
    public const ushort BLOCK_DIAMOND = 0x00;
    public const ushort BLOCK_DIAMOND_BLUE = 0x00;
    public const ushort BLOCK_DIAMOND_RED = 0x01;

    public const ushort BLOCK_ITEMBLOCK = 0x01;
    public const ushort BLOCK_ITEMBLOCK_DIAMOND = 0x00;
    public const ushort BLOCK_ITEMBLOCK_ITEM = 0x01;

    public const ushort BLOCK_BIG_DIAMOND = 0x02;

    public const ushort BLOCK_WALLBLOCK = 0x03;
    public const ushort BLOCK_WALLBLOCK_NORMAL = 0x00;
    public const ushort BLOCK_WALLBLOCK_DROPS_ROCK = 0x01;
    public const ushort BLOCK_WALLBLOCK_DIAMONDS = 0x02;
    public const ushort BLOCK_WALLBLOCK_INVISIBLE_DIAMONDS = 0x03;
    public const ushort BLOCK_WALLBLOCK_INVISIBLE_WARP = 0x04;

    public const ushort BLOCK_CRUMBLING_BRIDGE1 = 0x04;
    public const ushort BLOCK_CRUMBLING_BRIDGE2 = 0x05;

    public const ushort BLOCK_NAILS = 0x06;

    protected int m_width;
    protected int m_height;
    protected int m_gridWidth;
    protected int m_gridHeight;
    public BlockDataObjects BData;
    /// <summary>
    /// Indexed [x, y] with the width and height from the blocks data; replaced by each blockslayer
    /// that has data.
    /// </summary>
    public ushort[,] m_blocksMap;
    /// <summary>
    /// Placed objects from the blocks data; SetLevelObjects hands each one to BData.
    /// </summary>
    public BlocksLibraryElement[] m_blocksLibrary;

    public struct BlocksLibraryElement
    {
        public ushort BlockType;
        public ushort BlockParam;
        public ushort x;
        public ushort y;
    }

    protected Dictionary<string, TiledTileset> tilesetMap = new Dictionary<string, TiledTileset>();
    protected TiledLayer m_collisionLayer;
    protected TiledLayer m_tileAnimLayer;
    /// <summary>
    /// Slots 0 to 3 for the BG, GP, Anim and FG layers, filled by Parse and read by GetLayer.
    /// </summary>
    private TiledLayer[] m_layers = new TiledLayer[4];
    public Color LevelColor = Color.white;

	protected TiledLevel () {
	}
	
    /// <summary>
    /// The prefab is spawned before parsing so BData exists when blocks and objects are set up. The
    /// resource must be a TextAsset; otherwise data is null and reading its text throws.
    /// </summary>
    public bool Load(string level)
    {
        SpawnBlockdataObj();
        TextAsset data = Resources.Load(level, typeof(TextAsset)) as TextAsset;
        XMLNode rootNode = XMLParser.Parse(data.text);
        Parse(rootNode);
        return true;
    }

	/// <summary>
	/// Sizes are kept in tiles and in pixels; the pixel height is needed below to place each layer.
	/// </summary>
	public virtual void Parse( XMLNode node )
	{

        int mapWidth = Convert.ToInt32(node.GetValue("map>0>@width"));
        int mapHeight = Convert.ToInt32(node.GetValue("map>0>@height"));
        int tileWidth = Convert.ToInt32(node.GetValue("map>0>@tilewidth"));
        int tileHeight = Convert.ToInt32(node.GetValue("map>0>@tileheight"));
        m_gridWidth = mapWidth;
        m_gridHeight = mapHeight;
        m_width = m_gridWidth * tileWidth;
        m_height = m_gridHeight * tileHeight;

		float scale = GfxManager.m_pixelScale;
		
        // load tilesets
        IEnumerator<XMLNode> nodeEnumerator = null;
        nodeEnumerator = node.GetNodeList("map>0>tileset").GetEnumerator();
        while (nodeEnumerator.MoveNext())
        {
            XMLNode subnode = nodeEnumerator.Current;

            string tilesetName = subnode.GetValue("@name");
            
            TiledTileset tileset = TiledTileset.Create();
            tileset.Parse(subnode);
            // Dictionary.Add throws if two tilesets share a name.
            tilesetMap.Add(tilesetName, tileset);
        }


        // load visual layers
        float zoffset = 0.0f;
	    nodeEnumerator = null;
        nodeEnumerator = node.GetNodeList("map>0>layer").GetEnumerator();
        while (nodeEnumerator.MoveNext())
        {
            XMLNode subnode = nodeEnumerator.Current;

            string layerName = subnode.GetValue("@name");

            // Blocks_Ebene gets no TiledLayer.
            if (layerName != "Blocks_Ebene")
            {

                TiledLayer tileLayer = TiledLayer.Create(layerName);
                tileLayer.Parse(subnode);

                // Layer names pick a slot and a z offset: BG slot 0 at z 0, GP 1 at -0.1, Anim 2
                // at -0.12, FG 3 at -0.3. Any other name goes to slot 0, replacing what was there,
                // and keeps the previous layer's z offset.
                int nLayerType = 0;

                if (layerName == "BG_Ebene")
                {
                    nLayerType = 0;
                    zoffset = 0.0f;  
                }
                else if (layerName == "GP_Ebene")
                {
                    nLayerType = 1;
                    zoffset = -0.1f;
                }
                else if (layerName == "Anim_Ebene")
                {
                    nLayerType = 2;
                    zoffset = -0.12f;
                }
                else if (layerName == "FG_Ebene")
                {
                    nLayerType = 3;
                    zoffset = -0.3f;
                }

                // Layer meshes extend upward from their origin, so placing a layer as tall as the
                // map at minus its scaled height puts the map's top edge at y = 0.
                float layerHeight = m_height * scale;
                tileLayer.transform.position = new Vector3(0, -layerHeight, zoffset);
                tileLayer.transform.parent = transform;

                m_layers[nLayerType] = tileLayer;
            }
        }

        // GetLayer casts the enum to a slot index, so LayerType's values must match the slot
        // numbers above; the GP layer doubles as the collision layer.
        m_collisionLayer = GetLayer(LayerType.Layer_GP);
        m_tileAnimLayer = GetLayer(LayerType.Layer_Anim);
        
        
        
        // Load blocks data (lower logic part of levels)
        XMLNodeList blockslayers = node.GetNodeList("map>0>blockslayer");
        if(blockslayers != null)
        {    
            nodeEnumerator = blockslayers.GetEnumerator();
            while (nodeEnumerator.MoveNext())
            {
                XMLNode subnode = nodeEnumerator.Current;
                                
                string blocksval = subnode.GetValue("dataext>0>_text");
                if(blocksval == null)
                    continue;
                    
                // The base64 blocks data is inflated through a ZOutputStream and read
                // little-endian by BinaryReader. The layout is an int32 read into bytesRead, width
                // and height as uint16, then width × height uint16 cells row by row. Another int32
                // and a uint16 element count follow, then four uint16 per element. A 3×2 grid
                // therefore takes 8 + 12 bytes before the second header.
                byte[] decodedByte = Convert.FromBase64String(blocksval);
                    
                MemoryStream bufferStream = new MemoryStream();
                ZOutputStream tmpStream = new ZOutputStream(bufferStream);
                    
                MemoryStream decodedStream = new MemoryStream(decodedByte);
                CopyStream(decodedStream, tmpStream);
                Stream stream = new MemoryStream(bufferStream.GetBuffer());
                    
                BinaryReader br = new BinaryReader(stream);
                // read first addr (int- four bytes)
                int bytesRead = br.ReadInt32();
                    
                // read BTL_GfxWidth
                ushort gridWidth = br.ReadUInt16();
                ushort gridHeight = br.ReadUInt16();
                    
                m_blocksMap = new ushort[gridWidth, gridHeight];

                for (int y = 0; y < gridHeight; ++y)
                {
                   for (int x = 0; x < gridWidth; ++x)
                   {
                       ushort data = br.ReadUInt16();
                       m_blocksMap[x, y] = data;
                    }
                }
                
                bytesRead = br.ReadInt32();
                ushort elementsCount = br.ReadUInt16();
                
                m_blocksLibrary = new BlocksLibraryElement[elementsCount];
                for (int i = 0; i < elementsCount; ++i)
                {
                    m_blocksLibrary[i].BlockType = br.ReadUInt16();
                    m_blocksLibrary[i].BlockParam = br.ReadUInt16();
                    m_blocksLibrary[i].x = br.ReadUInt16();
                    m_blocksLibrary[i].y = br.ReadUInt16();
                }
                
                // Called once per blockslayer with data, after both m_blocksMap and
                // m_blocksLibrary are filled.
                SetupBlocksData(gridWidth, gridHeight);
            }
        }


        // load objects
        XMLNodeList objects = node.GetNodeList("map>0>objectgroup>0>object");
        if (objects != null)
        {
            nodeEnumerator = objects.GetEnumerator();
            while (nodeEnumerator.MoveNext())
            {
                XMLNode subnode = nodeEnumerator.Current;

                string objName = subnode.GetValue("@name");
                string objType = subnode.GetValue("@type");
                GameObject obj = CreateNewGameObject(objName, objType, subnode);

                if (obj != null)
                {
                    obj.transform.parent = transform;
                }

            }
        }
		
	}

    protected void SpawnBlockdataObj()
    {
        GameObject obj = (GameObject)Resources.Load("LevelObjects/BlockDataObjects");
        obj = Instantiate(obj) as GameObject;
        obj.transform.parent = transform;
        obj.transform.localPosition = transform.localPosition;
        BData = obj.GetComponent<BlockDataObjects>();

    }

    /// <summary>
    /// Needs m_blocksLibrary from Parse and BData from Load; each element goes to BData with the
    /// level colour and this level, then everything is tinted once.
    /// </summary>
    protected void SetLevelObjects()
    {

        for (int i = 0; i < m_blocksLibrary.Length; ++i)
        {
            BData.SetUpObject(m_blocksLibrary[i].BlockType, m_blocksLibrary[i].BlockParam, m_blocksLibrary[i].x, m_blocksLibrary[i].y, LevelColor, this);
        }

        BData.TintAll(LevelColor);
    }

/// <summary>
/// Empty hook for subclasses that handle touch input.
/// </summary>
public virtual void IncomingTouchEvent(TouchEvent touchEvent, Vector2 position, Vector2 lastPosition, int nTouchIndex, Vector2 realposition)
    {

    }

    /// <summary>
    /// The base version creates nothing; subclasses return the object for a map object's name and
    /// type.
    /// </summary>
    protected virtual GameObject CreateNewGameObject(string name, string type, XMLNode objNode)
    {
        return null;
    }

    /// <summary>
    /// Maps a level specifier to its tint; unknown specifiers are logged and leave LevelColor as it
    /// was, white by default. It must run before SetLevelObjects, which passes the colour on.
    /// </summary>
    public void SetLevelColor(string levelSpecifier)
    {
        switch (levelSpecifier)
        {
            case "dng_castle_ind_gp":
                LevelColor = (Color)new Color32(221, 119, 68, 255);
                break;
            case "dng_castle_out_gp":
                LevelColor = (Color)new Color32(221, 119, 68, 255);
                break;
            case "dng_cave_gp":
                LevelColor = (Color)new Color32(68, 153, 221, 255);
                break;
            case "dng_cave_red_gp":
                LevelColor = (Color)new Color32(245, 0, 0, 255);
                break;
            case "nat_gras_gp":
                LevelColor = (Color)new Color32(204, 153, 68, 255);
                break;
            case "nat_gras_red_gp":
                LevelColor = (Color)new Color32(238, 119, 68, 255);
                break;
            case "nat_rain_gp":
                LevelColor = (Color)new Color32(238, 119, 68, 255);
                break;
            case "nat_sky_gp":
                LevelColor = (Color)new Color32(204, 153, 68, 255);
                break;
            case "nat_snow_gp":
                LevelColor = (Color)new Color32(119, 119, 119, 255);
                break;
            default:
                Debug.Log(levelSpecifier);
                break;
        
        }
    }

    /// <summary>
    /// The dictionary indexer throws KeyNotFoundException for an unknown name.
    /// </summary>
    public TiledTileset GetTileset(string name)
    {
        return tilesetMap[name];
    }

    /// <summary>
    /// Always adds a GianaLevel and registers it as the manager's current level.
    /// </summary>
    public static TiledLevel Create(string levelName, string className)
    {
        GameObject obj = new GameObject(levelName);
        TiledLevel tLevel = obj.AddComponent<GianaLevel>();
        TiledManager.Instance.Level = tLevel;
        return tLevel;
    }

    /// <summary>
    /// Same single-Read copy as TiledLayer.CopyStream.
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

    /// <summary>
    /// Hook called by Parse after each blockslayer is decoded; width and height are the grid size
    /// in cells.
    /// </summary>
    public virtual void SetupBlocksData(int width, int height)
    {

    }

    /// <summary>
    /// Returns null for a slot no layer was parsed into.
    /// </summary>
    public TiledLayer GetLayer(LayerType layerType)
    {
        return m_layers[(int)layerType];
    }

    public TiledLayer GetCollisionLayer()
    {
        return m_collisionLayer;
    }

    /// <summary>
    /// Empty hook for subclasses.
    /// </summary>
    public virtual void BulletHit(Bullet bullet, Bullet.HitTarget target)
    {

    }
}
