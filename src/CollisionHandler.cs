/*
 * Singleton that answers pixel-level collision queries. The tile map holds one int per 32×32 tile.
 * Bits 24 to 30 hold a collision type, bits 22 to 23 hold flip flags, and the low 22 bits hold an
 * index into a byte atlas, m_collisionData. GetCollision returns a non-zero type for the whole
 * tile. Otherwise it reads the matching atlas pixel, mirrored by the flip bits. Create must run
 * before tiles are set, and CreateCollisionData must run before the atlas is read.
 */
using UnityEngine;
using System;

public class CollisionHandler 
{
    const int COLL_SHIFT  = 24;
    const int COLL_MASK   = 0x7F000000;
    const int FLIP_SHIFT  = 22;
    const int FLIP_MASK   = 0x00C00000;
    const int TILE_MASK   = 0x003FFFFF;
    const int FLIP_NONE = 0x00;
    const int FLIP_HORIZONTAL = 0x01;
    const int FLIP_VERTICAL = 0x02;
    /// <summary>
    /// These flags are just CollisionType values under other names.
    /// </summary>
    public const int FLAG_JUMPED_ON = (int)CollisionType.Block;
    public const int FLAG_DROWN = (int)CollisionType.Deadly;
	
    public int [,] m_collisionMap;
	
	private byte [,] m_collisionData;
	
	private int m_Width;
	private int m_Height;
	
	public CollisionHandler()
	{
	
	}
	
	private static CollisionHandler instance = null;
	public static CollisionHandler Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new CollisionHandler();
			}
			return instance;
		}
	}
	
	public void Create(int nWidth, int nHeight)
	{
		// Truncates: a width of 100 gives 3 tiles covering 96 pixels.
		int w_div = nWidth / 32;
		int h_div = nHeight / 32;
		
		m_collisionMap = new int[w_div, h_div];
		
		m_Width = nWidth;
		m_Height = nHeight;
	}
	
	public int GetWidth()
	{
		return m_Width;
	}
	
	public int GetHeight()
	{
		return m_Height;
	}
	
	public void SetCollisionTile(int nX, int nY, int nTileData)
	{
		m_collisionMap[nX, nY] = nTileData;
	}
	
	public void SetCollisionTileCollType(int nX, int nY, byte collType)
	{
		// Replaces bits 24 and up while keeping the flip and tile index in the low 24 bits.
		m_collisionMap[nX, nY] = (collType << COLL_SHIFT) | (m_collisionMap[nX, nY] & 0xFFFFFF);
	}
	
	public void SetCollisionTileFlip(int nX, int nY, byte flipType)
	{
		// The mask clears bits 22 to 23 and keeps the type and tile index; flipType is read back
		// as a two-bit value.
		m_collisionMap[nX, nY] = (flipType << FLIP_SHIFT) | (m_collisionMap[nX,nY] & 0x7F3FFFFF);
	}
	
	public void SetCollisionCollType32(int nX, int nY, byte collType)
	{
		// Takes pixel coordinates and converts them to a tile.
		SetCollisionTileCollType(nX / 32, nY / 32, collType);
	}
	
	public int GetCollision(int nX, int nY)
	{
		// Negative coordinates count as no collision.
		if (nX < 0 || nY < 0) return 0;
		
		int tileData = 0;
		
		try	
		{
			// Shifting by 5 divides by 32, so pixel (70, 40) is tile (2, 1). Coordinates past the
			// map are logged and return 0.
			tileData = m_collisionMap[nX >> 5, nY >> 5];
		}
		catch (IndexOutOfRangeException e)
		{
			Debug.Log(e);
			return 0;
		}

		if ((tileData & COLL_MASK) != 0)
		{
			return (tileData >> COLL_SHIFT);
		}
		else
		{
			// The atlas holds 32 tiles per row, so index 65 is column 1, row 2.
			int tile_x = (tileData & TILE_MASK) % 32;
			int tile_y = (tileData & TILE_MASK) / 32;
			int flip = (tileData & FLIP_MASK) >> FLIP_SHIFT;

			if (flip == FLIP_NONE)
    		{
			  // The pixel offset inside the tile is nX & 31. A flipped axis uses 31 minus the
			  // offset, so offset 5 reads 26.
			  return m_collisionData[(tile_x << 5) + (nX & 31), (tile_y << 5) + (nY & 31)];
    		}
    		else if ((flip & FLIP_HORIZONTAL) != 0 && (flip & FLIP_VERTICAL) != 0)
    		{
     		  return m_collisionData[(tile_x << 5) + (31 - (nX & 31)), (tile_y << 5) + (31 - (nY & 31))];
    		}
    		else if ((flip & FLIP_HORIZONTAL) != 0)
    		{
			  return m_collisionData[(tile_x << 5) + (31 - (nX & 31)), (tile_y << 5) + (nY & 31)];
    		}
    		else
    		{
			  return m_collisionData[(tile_x << 5) + (nX & 31), (tile_y << 5) + (31 - (nY & 31))];
    		}

		}
	}
	
	public bool HasCollisionFlag(int nX, int nY, CollisionType nColType)
	{
		// True only when every bit of nColType is set; a zero nColType is always true.
		CollisionType coll = (CollisionType)GetCollision(nX,nY);
		
		if(( coll & nColType) == nColType)
			return true;
			
		return false;
	}
	
	/// <summary>
	/// Takes height first, while the array is indexed [x, y].
	/// </summary>
	public void CreateCollisionData(int texHeight, int texWidth)
	{
		int colDataWidth = texWidth;
		int colDataHeight = texHeight;
		
		m_collisionData = new byte[colDataWidth,colDataHeight];
		
		for (int x = 0; x < (colDataWidth); x++)
		{
			for (int y = 0; y < (colDataHeight); y++)
			{
				m_collisionData[x,y] = 0;
			}
		}
	}
	
	public void SetCollisionData(int x, int y, byte collData)
	{
		m_collisionData[x,y] = collData;
	}
	
	public byte GetCollisionData(int x, int y)
	{
		return m_collisionData[x,y];
	}
	
	
	public void ClearCollision(int nX, int nY)
	{
		// Zeroing makes the tile a pixel lookup into atlas tile 0, unflipped.
		m_collisionMap[nX,nY] = 0;
	}
}
