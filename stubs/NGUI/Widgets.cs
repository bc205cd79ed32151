// Stand-in for NGUI 2.x's widgets (UIWidget, UILabel, UISprite, UISlicedSprite, UIPanel, UIScrollBar, UIFont, UIAtlas); nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
}

public class UILabel : UIWidget
{
    public UIFont font;
    public string text = "";
}

public class UISprite : UIWidget
{
    public UIAtlas atlas;
}

public class UISlicedSprite : UISprite { }

// The alpha the panel gives the widgets under it (nothing is drawn, so it is only kept).
public class UIPanel : MonoBehaviour
{
    public float alpha = 1f;
}

public class UIScrollBar : MonoBehaviour
{
    public delegate void OnScrollBarChange(UIScrollBar sb);
    public OnScrollBarChange onChange;
    public float mScroll;

    public float scrollValue
    {
        get { return mScroll; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (mScroll == v) return;
            mScroll = v;
            if (onChange != null) onChange(this);
        }
    }
}

// A reference font: labels using it draw with its replacement when one is set.
public class UIFont : MonoBehaviour
{
    public UIFont replacement;
}

// A reference atlas forwards to its replacement, as NGUI's does.
public class UIAtlas : MonoBehaviour
{
    public UIAtlas replacement;
    public Material material;

    public Material spriteMaterial
    {
        get
        {
            if (replacement != null) return replacement.spriteMaterial;
            if (material == null) material = new Material(Shader.Find("Unlit/Transparent Colored"));
            return material;
        }
    }
}
