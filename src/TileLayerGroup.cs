/*
 * Manages one block of a tile map drawn as a mesh, named by its group coordinates and textured
 * from a tileset atlas. Animated tiles registered for the block advance on each Update. When a
 * tile changes frame, its four entries in the shared UV buffer are recomputed and the buffer is
 * applied to one of two meshes, alternating which mesh the MeshFilter shows. Init, SetTileset,
 * SetMesh, SetMeshFilter and SetUVBuffer must all run before Update or UpdateAnimTile, which use
 * the stored objects.
 */
using UnityEngine;
using System.Collections.Generic;

public class TileLayerGroup
{
    private Mesh m_Mesh;
    private Mesh m_secondMesh;
    private MeshFilter m_meshfilter;

    /// <summary>
    /// -1 until Init, so IsOfGroup matches no non-negative coordinates before then.
    /// </summary>
    int m_groupX = -1;
    int m_groupY = -1;

    private TiledTileset m_Tileset;

    private Game m_game;

    private int m_texWidth;
    private int m_texHeight;
    private int m_tileWidth;
    private int m_tileHeight;
    private Vector2 m_borderSize;

	/// <summary>
	/// Picks which of the two meshes ChangeUV writes next; it flips on every call.
	/// </summary>
	private bool ping = false;

    /// <summary>
    /// Four UV entries per tile, starting at an anim tile's vertex index times 4; the array is
    /// shared by reference through SetUVBuffer.
    /// </summary>
    public Vector2[] m_uv;

    private List<AnimTile> m_animTiles = new List<AnimTile>();

    public TileLayerGroup()
    {
    }

    public void Init(int x, int y, int texWidth, int texHeight, int tileWidth, int tileHeight, Vector2 borderSize)
    {
        m_groupX = x;
        m_groupY = y;

        m_texWidth = texWidth;
        m_texHeight = texHeight;
        m_tileWidth = tileWidth;
        m_tileHeight = tileHeight;

        m_game = Game.GetGame();

        m_borderSize = borderSize;
    }

    public bool IsOfGroup(int x, int y)
    {
        if(m_groupX==x && m_groupY==y) return true;

        return false;
    }

    public void AddAnimTile(AnimTile animTile)
    {
        m_animTiles.Add(animTile);
    }

    /// <summary>
    /// Changes only the first anim tile with this vertex index. If the new tile is animated, its
    /// frames are reloaded from the tileset properties; otherwise the tile is removed, and the
    /// break stops the loop before it reads the shifted list.
    /// </summary>
    public void UpdateAnimTile(int vertextId, int tile)
    {
        for (int i = 0; i < m_animTiles.Count; i++)
        {
            AnimTile animTile = m_animTiles[i];
            if (animTile.m_vertexIdx == vertextId)
            {
                if(m_Tileset.IsAnimatedTile(tile))
                {
                    animTile.Reset();

                    TileProperties prop = m_Tileset.GetTileProperties(tile);

                    int frames = prop.mFrames;
                    int offset = prop.mOffset;
                    int duration = prop.mDuration;
                    int mode = prop.mAnimMode;
                    animTile.SetupFrames(tile, frames, offset, duration, mode);
                } else
                {
                    m_animTiles.RemoveAt(i);
                }
                break;
            }
        }
    }

    public void SetMesh(Mesh mesh, Mesh mesh2)
    {
        m_Mesh = mesh;
        m_secondMesh = mesh2;
    }

    public void SetMeshFilter(MeshFilter m)
    {
        m_meshfilter = m;
    }

    public Mesh GetSecondMesh()
    {
        return m_secondMesh;
    }

    public Mesh GetMesh()
    {
        return m_Mesh;
    }

    /// <summary>
    /// Writes the UVs to the mesh not used on the last call and gives that mesh to the filter, so
    /// consecutive calls alternate between the two meshes.
    /// </summary>
    public void ChangeUV(Vector2[] uv)
    {
        ping = !ping;

        if(!ping)
        {
            m_Mesh.uv = uv;

            m_meshfilter.mesh = m_Mesh;
        }
        else
        {
            m_secondMesh.uv = uv;

            m_meshfilter.mesh = m_secondMesh;
        }
    }

    public void SetTileset(TiledTileset tileset)
    {
        m_Tileset = tileset;
    }

    /// <summary>
    /// Calls ChangeUV once for each tile that changed frame, so two changes in one Update flip ping
    /// twice and end on the same mesh.
    /// </summary>
    public void Update()
    {
        if(m_animTiles.Count==0) return;

        for (int i = 0; i < m_animTiles.Count; i++)
        {
            AnimTile animTile = m_animTiles[i];
            int tilesheetIndex = 0;
            if (animTile.Update(ref tilesheetIndex))
            {
                int idx = animTile.m_vertexIdx;

                int xidx;
                float tileX, tileY, tileEndX, tileEndY;

                // Hi-res cells hold twice the tile size plus a border on each side. With texWidth
                // 1024, tileWidth 16 and border 1, a cell is 34 pixels wide and 30 fit per row, so
                // index 35 is column 5, row 1: tileX = 5*34+1 = 171 and tileEndX = 203.
                if (!m_game.IsLowRes())
                {
                    xidx = (int)((float)m_texWidth / ((m_tileWidth * 2) + m_borderSize.x * 2));

                    tileX = Mathf.Floor(tilesheetIndex % xidx) * ((m_tileWidth * 2) + m_borderSize.x*2) + m_borderSize.x;
                    tileY = Mathf.Floor(tilesheetIndex / xidx) * ((m_tileHeight * 2) + m_borderSize.y * 2) + m_borderSize.y;

                    tileEndX = tileX + (m_tileWidth * 2);
                    tileEndY = tileY + (m_tileHeight * 2);
                }
                else
                {


                    xidx = (int)((float)m_texWidth / (m_tileWidth + m_borderSize.x * 2));

                    tileX = Mathf.Floor(tilesheetIndex % xidx) * (m_tileWidth + m_borderSize.x*2) + m_borderSize.x;
                    tileY = Mathf.Floor(tilesheetIndex / xidx) * (m_tileHeight + m_borderSize.y * 2) + m_borderSize.y;

                    tileEndX = tileX + m_tileWidth;
                    tileEndY = tileY + m_tileHeight;
                }

                // The inset is applied after tileEnd is set, so left and top move in 0.125 pixel
                // and right and bottom 0.25: 171..203 becomes 171.125..202.75.
                float hack = 0.125f;
                float hacky = 0.125f;

                tileX += hack;
                tileY += hacky;
                tileEndX -= hack * 2;
                tileEndY -= hacky * 2;

                // Per tile the order is top-left, top-right, bottom-left, bottom-right; v is
                // flipped because pixel rows count down from the top while UV v counts up.
                m_uv[idx * 4].x = tileX / m_texWidth;
                m_uv[idx * 4].y = 1f - tileY / m_texHeight;
                m_uv[idx * 4 + 1].x = tileEndX / m_texWidth;
                m_uv[idx * 4 + 1].y = 1f - tileY / m_texHeight;
                m_uv[idx * 4 + 2].x = tileX / m_texWidth;
                m_uv[idx * 4 + 2].y = 1.0f - tileEndY / m_texHeight;
                m_uv[idx * 4 + 3].x = tileEndX / m_texWidth;
                m_uv[idx * 4 + 3].y = 1.0f - tileEndY / m_texHeight;

                ChangeUV(m_uv);
            }
        }
    }

    /// <summary>
    /// Advances every anim tile and recomputes the UVs of those that changed frame, with the same
    /// math as Update. It then assigns the buffer to the first mesh only, without switching meshes
    /// or touching ping.
    /// </summary>
    public void SetTile(int nX, int nY, int nTileIndex)
    {
        for (int i = 0; i < m_animTiles.Count; i++)
        {
            AnimTile animTile = m_animTiles[i];
            int tilesheetIndex = 0;
            if (animTile.Update(ref tilesheetIndex))
            {
                int idx = animTile.m_vertexIdx;

                int xidx;
                float tileX, tileY, tileEndX, tileEndY;

                if (!Game.GetGame().IsLowRes())
                {
                    xidx = (int)((float)m_texWidth / ((m_tileWidth * 2) + m_borderSize.x * 2));

                    tileX = Mathf.Floor(tilesheetIndex % xidx) * ((m_tileWidth * 2) + m_borderSize.x * 2) + m_borderSize.x;
                    tileY = Mathf.Floor(tilesheetIndex / xidx) * ((m_tileHeight * 2) + m_borderSize.y * 2) + m_borderSize.y;

                    tileEndX = tileX + (m_tileWidth * 2);
                    tileEndY = tileY + (m_tileHeight * 2);
                }
                else
                {


                    xidx = (int)((float)m_texWidth / (m_tileWidth + m_borderSize.x * 2));

                    tileX = Mathf.Floor(tilesheetIndex % xidx) * (m_tileWidth + m_borderSize.x * 2) + m_borderSize.x;
                    tileY = Mathf.Floor(tilesheetIndex / xidx) * (m_tileHeight + m_borderSize.y * 2) + m_borderSize.y;

                    tileEndX = tileX + m_tileWidth;
                    tileEndY = tileY + m_tileHeight;
                }

                float hack = 0.125f;
                float hacky = 0.125f;

                tileX += hack;
                tileY += hacky;
                tileEndX -= hack * 2;
                tileEndY -= hacky * 2;

                m_uv[idx * 4].x = tileX / m_texWidth;
                m_uv[idx * 4].y = 1f - tileY / m_texHeight;
                m_uv[idx * 4 + 1].x = tileEndX / m_texWidth;
                m_uv[idx * 4 + 1].y = 1f - tileY / m_texHeight;
                m_uv[idx * 4 + 2].x = tileX / m_texWidth;
                m_uv[idx * 4 + 2].y = 1.0f - tileEndY / m_texHeight;
                m_uv[idx * 4 + 3].x = tileEndX / m_texWidth;
                m_uv[idx * 4 + 3].y = 1.0f - tileEndY / m_texHeight;
            }

        }

        m_Mesh.uv = m_uv;
    }

    public void SetUVBuffer(Vector2[] uvBuffer)
    {
        m_uv = uvBuffer;
    }
}
