// Stand-in for SpriteManager 2's frame animation data (SPRITE_FRAME, CSpriteFrame, UVAnimation, UVAnimation_Auto, UVAnimation_Multi).
using UnityEngine;

public struct SPRITE_FRAME
{
    public Rect uvs;
    public Vector2 topLeftOffset, bottomRightOffset, scaleFactor;
    public float rotation;
    public int nUserData1;

    public SPRITE_FRAME(float dummy)
    {
        this = default;
        scaleFactor = new Vector2(1, 1);
    }
}

public class CSpriteFrame
{
    public SPRITE_FRAME frame = new SPRITE_FRAME(0);
}

public class UVAnimation
{
    public string name;
    protected SPRITE_FRAME[] frames = new SPRITE_FRAME[0];
    protected int curFrame;

    public void SetAnim(SPRITE_FRAME[] anim) { frames = anim; curFrame = 0; }
    public int GetCurPosition() { return curFrame; }
    public void SetCurrentFrame(int f) { curFrame = f; }
    public SPRITE_FRAME GetCurrentFrame() { return frames.Length == 0 ? new SPRITE_FRAME(0) : frames[curFrame]; }
    public bool StepForward()
    {
        if (curFrame + 1 >= frames.Length) return false;
        curFrame++;
        return true;
    }
}

public class UVAnimation_Auto : UVAnimation
{
    public UVAnimation_Auto Clone()
    {
        UVAnimation_Auto c = new UVAnimation_Auto();
        c.name = name;
        c.SetAnim(frames);
        return c;
    }
}

// A named animation made of clips played in order; loopCycles -1 loops forever, 0 plays once, n repeats n more times.
public class UVAnimation_Multi
{
    public string name;
    public int loopCycles;
    public float framerate = 15;
    public UVAnimation_Auto[] clips = new UVAnimation_Auto[0];
    int curClip, numLoops;

    public UVAnimation_Multi() { }

    public UVAnimation_Multi(UVAnimation_Multi src)
    {
        name = src.name;
        loopCycles = src.loopCycles;
        framerate = src.framerate;
        clips = new UVAnimation_Auto[src.clips.Length];
        for (int i = 0; i < clips.Length; i++) clips[i] = src.clips[i].Clone();
    }

    public void Reset()
    {
        curClip = numLoops = 0;
        foreach (UVAnimation_Auto c in clips) c.SetCurrentFrame(0);
    }

    public int GetCurPosition() { return clips.Length == 0 ? 0 : clips[curClip].GetCurPosition(); }

    public SPRITE_FRAME GetCurrentFrame() { return clips.Length == 0 ? new SPRITE_FRAME(0) : clips[curClip].GetCurrentFrame(); }

    // Advances one frame; false when the animation has ended (no loops left).
    public bool GetNextFrame()
    {
        if (clips.Length == 0) return false;
        // Frames only step forward; SpriteManager 2 animations can also play in reverse or
        // ping-pong, which this stub does not do.
        if (clips[curClip].StepForward()) return true;
        if (curClip + 1 < clips.Length) { curClip++; clips[curClip].SetCurrentFrame(0); return true; }
        if (loopCycles >= 0 && numLoops >= loopCycles) return false;
        numLoops++;
        curClip = 0;
        foreach (UVAnimation_Auto c in clips) c.SetCurrentFrame(0);
        return true;
    }
}
