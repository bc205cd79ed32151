/*
 * One animated map tile. The tileset's tile properties give its frame count, the sheet offset
 * between two frames, the frame duration in ms and the mode (0: the frames loop, the only mode
 * the data uses). TileLayerGroup asks it each update for a new sheet index and rewrites the
 * quad's UVs.
 */
using UnityEngine;

public class AnimTile
{
    public Mesh m_Mesh;
    public int m_vertexIdx;

    private int m_tile;
    private int m_frames = 1;
    private int m_offset = 1;
    private int m_duration = 100;

    private int m_frame;
    // -1 until the first Update, which starts the clock of frame 0.
    private long m_lastChange = -1;

    /// <summary>
    /// x, y are the tile's cell and groupX, groupY its TileLayerGroup; only the quad index is
    /// kept, since the group owns the UVs.
    /// </summary>
    public AnimTile(int x, int y, int groupX, int groupY, int vertexIdx)
    {
        m_vertexIdx = vertexIdx;
    }

    public void SetupFrames(int tile, int frames, int offset, int duration, int mode)
    {
        m_tile = tile;
        m_frames = frames;
        m_offset = offset;
        m_duration = duration;
    }

    public void Reset()
    {
        m_frame = 0;
        m_lastChange = -1;
    }

    /// <summary>
    /// True when the frame changed, with tilesheetIndex = tile + frame * offset: one frame per
    /// duration, looping.
    /// </summary>
    public bool Update(ref int tilesheetIndex)
    {
        if (m_frames <= 1 || m_duration <= 0)
            return false;

        long now = Util.GetSystemTime();
        if (m_lastChange < 0)
        {
            m_lastChange = now;
            return false;
        }
        if (now - m_lastChange < m_duration)
            return false;

        m_lastChange = now;
        m_frame = (m_frame + 1) % m_frames;
        tilesheetIndex = m_tile + m_frame * m_offset;
        return true;
    }
}
