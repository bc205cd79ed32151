/*
 * Reads map data from XML through a lazily created shared TiledManager that holds the current
 * TiledLevel, which must be set through Level before GetTileset is used. TiledTileset.Parse reads
 * a tileset node's sizes and fills a per-tile table of animation settings. IsAnimatedTile and
 * GetTileProperties then answer lookups by tile index.
 */
using System;

using UnityEngine;

public class TiledManager
{
	private TiledLevel managedLevel;

	public TiledManager()
	{
	}

	// Singleton Implementation
	private static TiledManager instance = null;
	public static TiledManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new TiledManager();
			}
			return instance;
		}
	}
	
	public TiledLevel Level
	{
		get { return managedLevel; }
		set { managedLevel = value; }
	}

	public TiledTileset GetTileset(String name)
	{
		return managedLevel.GetTileset(name);
	}

	public string ParseXmlProperty(XMLNode node, string name)
	{
		// Searches the map-level property list and returns the first value whose name matches, or
		// null when none does.
		XMLNodeList propertyNodeList = node.GetNodeList("map>0>properties>0>property");
		foreach(XMLNode propertyNode in propertyNodeList)
		{
			string propertyName = propertyNode.GetValue("@name");
			if(propertyName == name)
			{
				return propertyNode.GetValue("@value");
			}
		}
		return null;
	}
}



/// <summary>
/// Defaults apply when a tile lacks a property: one frame, offset 1, duration 100, mode 0.
/// </summary>
public class TileProperties
{
	public int mAnimMode = 0;
	public int mFrames = 1;
	public int mOffset = 1;
	public int mDuration = 100;
}

public class TiledTileset
{
	public string textureName;
	public int firstGidId;
	public int tileWidth;
	public int tileHeight;
	public TileProperties[] m_TileList;

	public void Parse(XMLNode node)
	{
		firstGidId = Convert.ToInt32(node.GetValue("@firstgid"));
		tileWidth = Convert.ToInt32(node.GetValue("@tilewidth"));
		tileHeight = Convert.ToInt32(node.GetValue("@tileheight"));

		textureName = node.GetValue("image>0>@source");
		
		int textureWidth = Convert.ToInt32(node.GetValue("image>0>@width"));
		int textureHeight = Convert.ToInt32(node.GetValue("image>0>@height"));

		// The table holds one slot per tile on the sheet. Example: a 256 by 128 image with 32 by
		// 32 tiles gives 8 by 4, so 32 slots indexed 0 to 31 by the tile's id.
		int tilesheetWidth = textureWidth / tileWidth;
		int tilesheetHeight = textureHeight / tileHeight;


		XMLNodeList tileNodeList = node.GetNodeList("tile");

		// Without tile nodes m_TileList stays null, which IsAnimatedTile treats as no animated
		// tiles.
		if(tileNodeList == null)
		{
			return;
		}

		//Make tile list for all tiles on image
		m_TileList = new TileProperties[tilesheetWidth * tilesheetHeight ];

		foreach(XMLNode tile in tileNodeList)
		{

			int tileId = Convert.ToInt32(tile.GetValue("@id"));

			string frames = GetXmlProperty(tile, "frames");
			string offset = GetXmlProperty(tile, "offset");
			string duration = GetXmlProperty(tile, "duration");
			string mode = GetXmlProperty(tile, "mode");

			TileProperties tileProp = new TileProperties();

			if(frames != null)
			{
				tileProp.mFrames = Convert.ToInt32(frames);
			}
			if(offset != null)
			{
				tileProp.mOffset = Convert.ToInt32(offset);
			}
			if(duration != null)
			{
				tileProp.mDuration = Convert.ToInt32(duration);
			}
			if(mode != null)
			{
				tileProp.mAnimMode = Convert.ToInt32(mode);
			}
			
			m_TileList[tileId] = tileProp;
		}
	}

	/// <summary>
	/// Any tile that had a tile node counts, even with no properties set.
	/// </summary>
	public bool IsAnimatedTile(int tile)
	{
		if(m_TileList == null)
		{
			return false;
		}

		if(m_TileList[tile] == null)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// No null checks here; call IsAnimatedTile first for the same index.
	/// </summary>
	public TileProperties GetTileProperties(int tile)
	{
		return(m_TileList[tile]);
	}

	private string GetXmlProperty(XMLNode node, string name)
	{
		XMLNodeList propertyNodeList = node.GetNodeList("properties>0>property");
		if(propertyNodeList == null)
		{
			return null;
		}
		foreach(XMLNode propertyNode in propertyNodeList)
		{
			string propertyName = propertyNode.GetValue("@name");
			if(propertyName == name)
			{
				return propertyNode.GetValue("@value");
			}
		}

		return null;
	}

	static public TiledTileset Create()
	{
		return new TiledTileset();
	}
}
