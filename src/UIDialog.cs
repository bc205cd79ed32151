/*
 * Builds a dialog from an XML layout loaded from Resources, creating images, text displays,
 * scrollable columns and labels under one "DisplayList" child object. It also forwards touch
 * events to the controls registered in its touch container, and subclasses receive the results
 * through the On* hooks. Every element is named "<dialog object name>_<element name>", and the
 * Get* lookups rely on that name through GameObject.Find. Init must run before UpdateTimed because
 * it creates the fade sprite, and Load must run before CreateButton because buttons look up their
 * images by name. FadeIn and FadeOut reset a millisecond timer, and UpdateTimed then ramps the
 * fade sprite's alpha over FADE_TIME.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIDialog : MonoBehaviour
{
    /// <summary>
    /// Length of a fade in milliseconds; UpdateTimed divides the timer by it to get alpha.
    /// </summary>
    private const int FADE_TIME = 700;
    /// <summary>
    /// Controls that receive every touch event; filled by CreateButton and CreateTextView, and
    /// emptied again by Init.
    /// </summary>
    protected List<UIObject> m_touchContainer = new List<UIObject>();
    private string m_filename;
    private float m_alpha;
    protected float m_timer;
    private bool m_fadeInStarted;
    private bool m_fadeOutStarted;
    private bool m_fadeFinished;
    private Sprite m_oFadeSprite;
    private GameObject m_oDisplayList;

    /// <summary>
    /// The GameObject's name becomes the prefix of every element id, so two dialogs with the same
    /// name would resolve each other's elements in GameObject.Find.
    /// </summary>
    public static UIDialog Create(string name)
    {
        GameObject oNewObject = new GameObject(name);
        UIDialog oNewDialog = (UIDialog)oNewObject.AddComponent(typeof(UIDialog));

        return oNewDialog;
    }

    public virtual void Release()
    {
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Resets the fade state and builds the fade sprite from the fade texture, anchored at its
    /// upper-left corner and parented to this dialog so Release destroys it too.
    /// </summary>
    public virtual void Init(UIScreen oScreen)
    {
        m_touchContainer = new List<UIObject>();
        m_alpha = 0.0f;
        m_timer = 0.0f;
        m_fadeInStarted = false;
        m_fadeOutStarted = false;
        m_fadeFinished = false;

        Material m = new Material(Shader.Find("2D Art for iPhone"));
        m.mainTexture = (Texture) Resources.Load("common_interface/fade", typeof(Texture));
        int textureWidth = m.mainTexture.width;
        int textureHeight = m.mainTexture.height;

        m_oFadeSprite = Sprite.Create("DialogFader", new Vector3(-1.0f, 1.0f, -1.9f));
        m_oFadeSprite.Setup(4f, 2f, new Vector2(0.0f, (float)textureHeight), new Vector2((float)textureWidth, (float)textureHeight), m);
        m_oFadeSprite.SetAnchor(SpriteRoot.ANCHOR_METHOD.UPPER_LEFT);
        m_oFadeSprite.transform.parent = transform;
    }

    /// <summary>
    /// Deactivating first matters because Destroy only takes effect at the end of the frame, while
    /// GameObject.Find skips inactive objects, so the old elements stop resolving at once.
    /// </summary>
    public void ClearDisplayList()
    {
        if(m_oDisplayList != null)
        {
            m_oDisplayList.SetActive(false);
        }
        Destroy(m_oDisplayList);
    }

    /// <summary>
    /// Each element is parented under a fresh display list, which lets ClearDisplayList remove them
    /// all with one Destroy.
    /// </summary>
    public void Load(string dialogFile)
    {
        m_oDisplayList = new GameObject("DisplayList");
        m_oDisplayList.transform.parent = transform;
        m_filename = dialogFile;
        TextAsset dialogText = (TextAsset)Resources.Load(UserInterface.ResourcesPathPrefix() + dialogFile, typeof(TextAsset));
        XMLNode xmlDialog = XMLParser.Parse(dialogText.text);

        XMLNodeList imgNodes = xmlDialog.GetNodeList("objects>0>image");
        int imageObjectCounter = 0;
        foreach(XMLNode imageObject in imgNodes)
        {
            string id = this.gameObject.name + "_" + imageObject.GetValue("@name");

            // Resolves the image path relative to the dialog file's folder. For dialog
            // "menus/main/dialog" and file "../img/bg.png", the path becomes "img/bg" with offset
            // 1, the loop takes only "menus/", and the result is "menus/img/bg". Without the "..",
            // dFile would be "menus/main/".
            char[] seps = new []{'/'};
            string[] directories = m_filename.Split(seps);
            string dFile = string.Empty;
            string path = imageObject.GetValue("@file");
            // Drops the last four characters, e.g. a ".png" extension, because Resources paths
            // have no extension.
            path = path.Substring(0, path.Length - 4);
            int normalizeOffset = 0;
            if(path.Substring(0, 2) == "..")
            {
                path = path.Substring(3, path.Length - 3);
                normalizeOffset = 1;
            }

            for(int i = 0; i < (directories.Length - (1 + normalizeOffset)); i++)
            {
                dFile += directories[i];
                dFile += "/";
            }
            int x = Convert.ToInt32(imageObject.GetValue("@x"));
            // Layout y grows downward while scene y grows upward, so y is negated.
            int y = -Convert.ToInt32(imageObject.GetValue("@y"));

            string visibility = imageObject.GetValue("@visible");
            // Each image is placed slightly nearer the camera than the one before, so images stack
            // in document order: the third image (counter 2) gets z -1.502.
            UIDisplayObject dObj = UIDisplayObject.Create(id, x ,y , -1.5f - imageObjectCounter * 0.001f, UserInterface.ResourcesPathPrefix() + dFile + path, ("common_" + dFile + path));
            dObj.transform.parent = m_oDisplayList.transform;
            if(imageObject.GetValue("@scale") != null)
            {
                // Invariant culture makes "0.5" parse the same under any locale's decimal
                // separator.
                float scale = Convert.ToSingle(imageObject.GetValue("@scale"), System.Globalization.CultureInfo.InvariantCulture);
                dObj.SetScale(scale);
            }
            if(visibility == "false")
            {
                dObj.SetUIVisible(false);
            }
            imageObjectCounter++;
        }
        XMLNodeList tdNodes = xmlDialog.GetNodeList("objects>0>text-display");
        // Text displays, columns and labels are optional, hence the null checks on their lists.
        if(tdNodes != null)
        {
            foreach(XMLNode tdObject in tdNodes)
            {
                string id = this.gameObject.name + "_" + tdObject.GetValue("@name");

                int x = Convert.ToInt32(tdObject.GetValue("@x"));
                int y = -Convert.ToInt32(tdObject.GetValue("@y"));

                int width = Convert.ToInt32(tdObject.GetValue("@w"));
                int height = Convert.ToInt32(tdObject.GetValue("@h"));
                string tid = tdObject.GetValue("@tid");
                UITextDisplay dObj = UITextDisplay.Create(id, x ,y , 0.0f, tid, width, height);
                dObj.transform.parent = m_oDisplayList.transform;
            }
        }
        XMLNodeList collumNodes = xmlDialog.GetNodeList("objects>0>collumn");
        if(collumNodes != null)
        {
            foreach(XMLNode collumObject in collumNodes)
            {
                string id = this.gameObject.name + "_" + collumObject.GetValue("@name");
                int x = Convert.ToInt32(collumObject.GetValue("@x"));
                int y = -Convert.ToInt32(collumObject.GetValue("@y"));

                int width = Convert.ToInt32(collumObject.GetValue("@w"));
                int height = Convert.ToInt32(collumObject.GetValue("@h"));
                string font = collumObject.GetValue("@font");

                // Each column gets its own font instance, parented under the display list so a
                // reload destroys it along with the column.
                GlFont collumFont = GlFont.Create("ColumnFont");      
                collumFont.Init(font);
                collumFont.transform.parent = m_oDisplayList.transform;

                UIScrollableColumn dObj = UIScrollableColumn.Create(id, collumFont, x , y, 0.0f, width, height);
                dObj.transform.parent = m_oDisplayList.transform;
            }
        }

        XMLNodeList labelNodes = xmlDialog.GetNodeList("objects>0>label");
        if(labelNodes != null)
        {
            foreach(XMLNode labelObject in labelNodes)
            {
                string id = this.gameObject.name + "_" + labelObject.GetValue("@name");
                Debug.Log("LABEL: " + id);
                int x = Convert.ToInt32(labelObject.GetValue("@x"));
                int y = Convert.ToInt32(labelObject.GetValue("@y"));

                string text               = labelObject.GetValue("@text");
                string font               = labelObject.GetValue("@font");
                string labelVisibility    = labelObject.GetValue("visible");

                string maxWidthString     = labelObject.GetValue("max-width");

                // -1 is passed when no max width is given.
                int maxWidth = -1;
                if(maxWidthString != string.Empty)
                {
                    maxWidth = Convert.ToInt32(maxWidthString);
                }


                GlFont labelFont = GlFont.Create("LabelFont");
                labelFont.Init(font);
                labelFont.transform.parent = m_oDisplayList.transform;
                
                OLD_UILabel label = OLD_UILabel.Create(id);
                label.Init(this, labelFont, x, y, text, maxWidth);
                label.transform.parent = m_oDisplayList.transform;

                if( (labelVisibility == string.Empty) == false)
                {
                    if(labelVisibility == "false")
                    {
                        label.SetVisible(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Every event reaches every registered control; each control hit-tests the positions itself.
    /// </summary>
    public virtual void IncomingTouchEvent(TouchEvent touchEvent, Vector2 position, Vector2 lastPosition)
    {
        foreach(UIObject o in m_touchContainer)
        {
            o.IncomingTouchEvent(touchEvent, position, lastPosition);
        }
    }

    /// <summary>
    /// Alpha is computed from the timer before delta is added, so the first frame after FadeIn
    /// draws alpha 1. Halfway, at timer 350, a fade-in gives 0.5 and a fade-out gives 0.5. The
    /// finished flag is set only once the ratio passes the bound, that is after the timer exceeds
    /// 700. The in/out flags stay set afterwards. While alpha is 0 the sprite is hidden rather than
    /// drawn transparent.
    /// </summary>
    public virtual void UpdateTimed(int delta)
    {
        if(m_fadeInStarted)
        {
            m_alpha = 1.0f - ((m_timer) / FADE_TIME);
            if(m_alpha < 0.0f)
            {
                m_alpha = 0.0f;
                m_fadeFinished = true;
            }
        }
        if(m_fadeOutStarted)
        {
            m_alpha = (m_timer / FADE_TIME);
            if(m_alpha > 1.0f)
            {
                m_alpha = 1.0f;
                m_fadeFinished = true;
            }
        }
        m_timer += delta;
        if(m_alpha != 0)
        {
            m_oFadeSprite.gameObject.GetComponent<Renderer>().sharedMaterial.color = new Color(0.5f, 0.5f, 0.5f, m_alpha);
            m_oFadeSprite.Hide(false);
        }else
        {
            m_oFadeSprite.Hide(true);
        }
    }

    /// <summary>
    /// Returns null and logs when no active object with the prefixed name exists.
    /// </summary>
    public UIDisplayObject GetDisplayObject(string name)
    {
        GameObject go = GameObject.Find(this.gameObject.name + "_" + name);
        if(go != null)
        {
            return (UIDisplayObject) go.GetComponent("UIDisplayObject");
        }else
        {
            Debug.Log("ERROR: UIDIalog::GetDisplayObject(). Object " + name);
            return null;
        }
    }

    public GameObject GetObject(string name)
    {
        GameObject go = GameObject.Find(this.gameObject.name + "_" + name);
        if(go != null)
        {
            return go;
        }else
        {
            Debug.Log("ERROR: UIDIalog::GetObject(). Object " + name);
            return null;
        }
    }

    public UITextDisplay GetTextDisplay(string name)
    {

        GameObject go = GameObject.Find(this.gameObject.name + "_" + name);
        if(go != null)
        {
            if(go.GetComponent(typeof(UITextDisplay)) == null)
            {
                Debug.Log("ERROR: no UITextDisplay-Component");
            }
            return (UITextDisplay) go.GetComponent(typeof(UITextDisplay));
        }else
        {
            Debug.Log("ERROR: UIDIalog::GetTextDisplay(). Object " + name);
            return null;
        }
    }

    /// <summary>
    /// Shows the inactive image and hides the active one, so Load must already have created both.
    /// Registering the button in the touch container is what lets it receive events.
    /// </summary>
    public virtual OLD_UIButton CreateButton(int id, string inactiveImageName, string activeImageName, int flags)
    {
        OLD_UIButton button = OLD_UIButton.Create("Button_" + inactiveImageName);
        button.transform.parent = this.transform;

        button.Init(this, id, flags, inactiveImageName, activeImageName);
        m_touchContainer.Add( (UIObject) button );
        
        this.GetDisplayObject(activeImageName).SetUIVisible(false);
        this.GetDisplayObject(inactiveImageName).SetUIVisible(true);
        
        return button;
    }

    public OLD_UIButton CreateButton(int id, string inactiveImageName, string activeImageName)
    {
        return CreateButton(id, inactiveImageName, activeImageName, 0);
    }

    public UITextView CreateTextView(int id, string displayName)
    {
        UITextView tv = UITextView.Create("Textview_" + displayName);
        tv.transform.parent = this.transform;
        tv.Init(this, id, displayName);
        m_touchContainer.Add ( (UIObject) tv );
        return tv;
    }
    
    /// <summary>
    /// Default hooks do nothing; sender is the control's id set in UIObject.Init.
    /// </summary>
    public virtual void OnTouchBegin(int sender)
    {
    }

    public virtual void OnTouchRelease(int sender)
    {
    }

    public virtual void OnTouchExit(int sender)
    {
    }

    public virtual void OnTouchEnter(int sender)
    {
    }

    public virtual void OnTouchMove(int sender)
    {
    }

    /// <summary>
    /// Starts with the overlay fully opaque and clears it over FADE_TIME; FadeOut does the reverse
    /// from 0 to 1.
    /// </summary>
    public void FadeIn()
    {
        m_fadeInStarted = true;
        m_fadeOutStarted = false;
        m_fadeFinished = false;
        m_timer = 0.0f;
        m_alpha = 1.0f;
    }

    public void FadeOut()
    {
        m_fadeInStarted = false;
        m_fadeOutStarted = true;
        m_fadeFinished = false;
        m_timer = 0.0f;
        m_alpha = 0.0f;
    }

    public bool FadeingOut()
    {
        return m_fadeOutStarted;
    }

    public bool FadeingIn()
    {
        return m_fadeInStarted;
    }

    public bool FadeFinished()
    {
        return m_fadeFinished;
    }

    /// <summary>
    /// Rebuilds the elements from the same file; controls already in the touch container are kept.
    /// </summary>
    public void ReloadDialog()
    {
        ClearDisplayList();
        Load(m_filename);
    }
}
