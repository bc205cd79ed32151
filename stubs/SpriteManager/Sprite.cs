// Stand-in for SpriteManager 2's sprite classes (SpriteRoot, SpriteBase, Sprite): a textured quad on a MeshFilter/MeshRenderer with frame animation on the engine clock.
using System.Collections.Generic;
using UnityEngine;

public class SpriteRoot : MonoBehaviour
{
    public enum ANCHOR_METHOD { UPPER_LEFT, UPPER_CENTER, UPPER_RIGHT, MIDDLE_LEFT, MIDDLE_CENTER, MIDDLE_RIGHT, BOTTOM_LEFT, BOTTOM_CENTER, BOTTOM_RIGHT, TEXTURE_OFFSET }

    public float width, height;
    public bool autoResize;
    public ANCHOR_METHOD anchor = ANCHOR_METHOD.UPPER_LEFT;
    public Vector2 lowerLeftPixel, pixelDimensions;
    public Vector3 offset;
    protected Rect uvRect = new Rect(0, 0, 1, 1);
    protected SPRITE_FRAME frameInfo = new SPRITE_FRAME(0);
    protected bool hidden;

    protected void Awake() { EnsureMesh(); }

    protected void EnsureMesh()
    {
        // Every sprite gets its own mesh here; SpriteManager 2 can also batch managed sprites into
        // one SpriteManager mesh, which this stub does not offer.
        if (GetComponent<MeshFilter>() == null) gameObject.AddComponent<MeshFilter>().sharedMesh = new Mesh();
        if (GetComponent<MeshRenderer>() == null) gameObject.AddComponent<MeshRenderer>();
    }

    public void Setup(float w, float h, Vector2 lowerLeft, Vector2 pixelDims, Material material)
    {
        EnsureMesh();
        if (material != null) GetComponent<MeshRenderer>().sharedMaterial = material;
        Setup(w, h, lowerLeft, pixelDims);
    }

    public void Setup(float w, float h, Vector2 lowerLeft, Vector2 pixelDims)
    {
        EnsureMesh();
        width = w;
        height = h;
        pixelDimensions = pixelDims;
        SetLowerLeftPixel(lowerLeft);
    }

    // Pixel coordinates count from the texture's top-left; UVs from its bottom-left.
    public void SetLowerLeftPixel(Vector2 lowerLeft)
    {
        lowerLeftPixel = lowerLeft;
        MeshRenderer r = GetComponent<MeshRenderer>();
        Texture tex = r != null && r.sharedMaterial != null ? r.sharedMaterial.mainTexture : null;
        if (tex != null && tex.width > 0 && tex.height > 0)
            uvRect = new Rect(lowerLeft.x / tex.width, 1f - lowerLeft.y / tex.height, pixelDimensions.x / tex.width, pixelDimensions.y / tex.height);
        UpdateMesh();
    }

    public void SetAnchor(ANCHOR_METHOD a) { anchor = a; UpdateMesh(); }

    public void SetOffset(Vector3 o) { offset = o; UpdateMesh(); }

    public void Hide(bool tf)
    {
        hidden = tf;
        MeshRenderer r = GetComponent<MeshRenderer>();
        if (r != null) r.enabled = !tf;
    }

    public bool IsHidden() { return hidden; }

    public void Delete()
    {
        MeshFilter f = GetComponent<MeshFilter>();
        if (f != null && f.sharedMesh != null) { Destroy(f.sharedMesh); f.sharedMesh = null; }
        Hide(true);
    }

    protected void ApplyFrame(SPRITE_FRAME f)
    {
        frameInfo = f;
        uvRect = f.uvs;
        if (autoResize && anchor == ANCHOR_METHOD.TEXTURE_OFFSET)
        {
            width = f.bottomRightOffset.x * f.scaleFactor.x;
            height = f.bottomRightOffset.y * f.scaleFactor.y;
        }
        UpdateMesh();
    }

    // Writes the quad (upper-left, lower-left, lower-right, upper-right) placed by the anchor, plus the offset.
    protected void UpdateMesh()
    {
        MeshFilter f = GetComponent<MeshFilter>();
        if (f == null || f.sharedMesh == null) return;
        float left, top;
        if (anchor == ANCHOR_METHOD.TEXTURE_OFFSET) { left = frameInfo.topLeftOffset.x; top = frameInfo.topLeftOffset.y; }
        else
        {
            int col = (int)anchor % 3, row = (int)anchor / 3;
            left = -width * col * 0.5f;
            top = height * row * 0.5f;
        }
        left += offset.x;
        top += offset.y;
        f.sharedMesh.vertices = new Vector3[] {
            new Vector3(left, top, offset.z), new Vector3(left, top - height, offset.z),
            new Vector3(left + width, top - height, offset.z), new Vector3(left + width, top, offset.z) };
        f.sharedMesh.uv = new Vector2[] {
            new Vector2(uvRect.xMin, uvRect.yMax), new Vector2(uvRect.xMin, uvRect.yMin),
            new Vector2(uvRect.xMax, uvRect.yMin), new Vector2(uvRect.xMax, uvRect.yMax) };
        f.sharedMesh.triangles = new int[] { 0, 3, 1, 3, 2, 1 };
    }

    protected void CopyRoot(SpriteRoot s)
    {
        width = s.width; height = s.height; autoResize = s.autoResize; anchor = s.anchor;
        lowerLeftPixel = s.lowerLeftPixel; pixelDimensions = s.pixelDimensions; offset = s.offset;
        uvRect = s.uvRect; frameInfo = s.frameInfo;
        EnsureMesh();
        MeshRenderer r = s.GetComponent<MeshRenderer>();
        if (r != null && r.sharedMaterial != null) GetComponent<MeshRenderer>().sharedMaterial = r.sharedMaterial;
        Hide(s.hidden);
        UpdateMesh();
    }
}

public class SpriteBase : SpriteRoot
{
    public delegate void AnimCompleteDelegate(SpriteBase sprite);
    public delegate void AnimFrameDelegate(SpriteBase sprite, int frame);

    protected List<UVAnimation_Multi> animations = new List<UVAnimation_Multi>();
    protected UVAnimation_Multi curAnim;
    protected bool animating;
    float timeSinceLastFrame;
    AnimCompleteDelegate animCompleteDelegate;
    AnimFrameDelegate animFrameDelegate;

    public void AddAnimation(UVAnimation_Multi anim) { animations.Add(anim); }
    public UVAnimation_Multi GetCurAnim() { return curAnim; }
    public void SetAnimCompleteDelegate(AnimCompleteDelegate d) { animCompleteDelegate = d; }
    public void SetAnimFrameDelegate(AnimFrameDelegate d) { animFrameDelegate = d; }

    public void PlayAnim(string name)
    {
        foreach (UVAnimation_Multi a in animations)
            if (a.name == name) { PlayAnim(a); return; }
        Debug.LogWarning("Sprite " + this.name + ": no animation \"" + name + "\"");
    }

    public void PlayAnim(UVAnimation_Multi anim)
    {
        curAnim = anim;
        anim.Reset();
        timeSinceLastFrame = 0;
        animating = true;
        ApplyFrame(anim.GetCurrentFrame());
    }

    // One frame per 1/framerate seconds of engine time; at the end of a non-looping animation the complete delegate runs once.
    protected void Update()
    {
        if (!animating || curAnim == null) return;
        // Each sprite steps its own animation from its Update by Time.deltaTime, whereas
        // SpriteManager 2 steps all playing sprites from a shared animation pump.
        timeSinceLastFrame += Time.deltaTime;
        while (animating && curAnim.framerate > 0)
        {
            float spf = 1f / curAnim.framerate;
            if (timeSinceLastFrame < spf * 0.999f) break;
            timeSinceLastFrame -= spf;
            UVAnimation_Multi anim = curAnim;
            if (anim.GetNextFrame())
            {
                ApplyFrame(anim.GetCurrentFrame());
                if (animFrameDelegate != null) animFrameDelegate(this, anim.GetCurPosition());
            }
            else
            {
                // Here the sprite stays on its last frame and only the complete delegate runs; in
                // SpriteManager 2 the animation's end action can also revert to the static frame,
                // play the default animation, hide, deactivate or destroy the sprite.
                animating = false;
                if (animCompleteDelegate != null) animCompleteDelegate(this);
            }
        }
    }

    protected void CopyAnimations(SpriteBase s)
    {
        animations.Clear();
        foreach (UVAnimation_Multi a in s.animations) animations.Add(new UVAnimation_Multi(a));
        curAnim = null;
        animating = false;
    }
}

public class Sprite : SpriteBase
{
    public static Sprite Create(string name, Vector3 pos)
    {
        GameObject go = new GameObject(name);
        go.transform.position = pos;
        return go.AddComponent<Sprite>();
    }

    public void Copy(Sprite s)
    {
        CopyRoot(s);
        CopyAnimations(s);
    }
}
