/*
 * Loads a bitmap font and turns strings into quad geometry for it. Init picks a resource name,
 * Load reads the XML description from Resources, and ParseXMLNode creates a material for the
 * linked texture page and stores each glyph's size and texture coordinates by character code.
 * SaveString fills caller-supplied arrays with six vertices and six UVs per character that has a
 * glyph, laid out left to right on one line. Characters without a glyph are skipped in both
 * arrays. The material made here is destroyed in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlFont : MonoBehaviour
{
    //----------------------------------------------------------------------------------------------------
    // Constants... ---------------------------------------------------------------------------------------
    //----------------------------------------------------------------------------------------------------

    //----------------------------------------------------------------------------------------------------
    // Private Constants... -------------------------------------------------------------------------------
    //----------------------------------------------------------------------------------------------------

    //----------------------------------------------------------------------------------------------------
    // Public Enumerators... ------------------------------------------------------------------------------
    //----------------------------------------------------------------------------------------------------

    //----------------------------------------------------------------------------------------------------
    // Private Enumerators... -----------------------------------------------------------------------------
    //----------------------------------------------------------------------------------------------------

    //----------------------------------------------------------------------------------------------------
    // Public Structures... -------------------------------------------------------------------------------
    //----------------------------------------------------------------------------------------------------

    //----------------------------------------------------------------------------------------------------
    // Private Structures... ------------------------------------------------------------------------------
    //----------------------------------------------------------------------------------------------------

    private struct FontCharacter
    {
        /// <summary>
        /// Six (u, v) pairs in the corner order SaveStringVertices writes: top-left, top-right,
        /// bottom-left, bottom-right, bottom-left, top-right; v counts from the top of the page.
        /// </summary>
        public float[] uvs;
        /// <summary>
        /// Glyph size in texture pixels; SaveStringVertices multiplies it by m_fPixelScale.
        /// </summary>
        public int width;
        public int height;
    }


    //----------------------------------------------------------------------------------------------------
    // Public Static Functions... -------------------------------------------------------------------------
    //----------------------------------------------------------------------------------------------------

    public static GlFont Create(string name)
    {
        // Fonts are shared by GameObject name: an existing object's GlFont is returned, and Init's
        // guard then keeps it from loading twice.
        GameObject gameObject = null;
        gameObject = GameObject.Find(name);
        if (gameObject != null)
        {
            return (GlFont)gameObject.GetComponent(typeof(GlFont));
        }

        gameObject = new GameObject(name);
        GlFont glFont = (GlFont)gameObject.AddComponent(typeof(GlFont));
        return glFont;
    }

    //----------------------------------------------------------------------------------------------------
    // Private Static Functions... ------------------------------------------------------------------------
    //----------------------------------------------------------------------------------------------------

    //----------------------------------------------------------------------------------------------------
    // Private Variables... -------------------------------------------------------------------------------
    //----------------------------------------------------------------------------------------------------

    private string m_name;
    /// <summary>
    /// Created in ParseXMLNode and destroyed in OnDestroy, because a material created at runtime is
    /// not freed with its GameObject.
    /// </summary>
    public Material m_material;
    /// <summary>
    /// A code listed twice in the XML keeps its last entry.
    /// </summary>
    private Dictionary<uint, FontCharacter> m_characterMap = new Dictionary<uint, FontCharacter>();
    /// <summary>
    /// Tallest glyph height in texture pixels, without m_fPixelScale applied.
    /// </summary>
    private int m_height;
    /// <summary>
    /// Extra gap added after each glyph by SaveStringVertices, without m_fPixelScale applied; it
    /// stays 0 when the XML has no spacing attribute.
    /// </summary>
    private int m_spacing;
    /// <summary>
    /// Copied from GfxManager once in Init; later changes there do not reach this font.
    /// </summary>
    public float m_fPixelScale;

    private bool m_bInitialized = false;

    //----------------------------------------------------------------------------------------------------
    // Public Functions... --------------------------------------------------------------------------------
    //----------------------------------------------------------------------------------------------------

    void OnDestroy()
    {
        if (m_material != null)
        {
            Destroy(m_material);
        }
    }

    public void Init(string fontId)
    {
        // Repeat calls return at once, so a font shared through Create loads only once.
        if (m_bInitialized) { return; }

        m_height = 0;
        m_spacing = 0;

        string filename = fontId;

        // Known ids map to fixed file names; any other id is used directly, so "big" loads
        // "fonts/big".
        if (fontId == "classic")
        {
            filename = "font_classic";
        }
        else if (fontId == "medium")
        {
            filename = "font_medium";
        }
        else if (fontId == "medium_black")
        {
            filename = "font_medium_black";
        }

        Load("fonts/" + filename);

        m_fPixelScale = GfxManager.m_pixelScale;
        m_bInitialized = true;
    }

    public virtual void Release()
    {
        // Destroying the GameObject also triggers OnDestroy, which frees the material.
        Destroy(gameObject);
    }

    //----------------------------------------------------------------------------------------------------
    // Private Functions... -------------------------------------------------------------------------------
    //----------------------------------------------------------------------------------------------------


    private void Load(string filename)
    {
        m_height = 0;
        // For a missing asset Resources.Load returns null, and reading its text on the next line
        // throws.
        TextAsset textAsset = Resources.Load(filename, typeof(TextAsset)) as TextAsset;

        XMLNode root = XMLParser.Parse(textAsset.text);

        ParseXMLNode(root);
    }

    private void ParseXMLNode(XMLNode node)
    {
        XMLNode font = node.GetNode("GLFont>0");

        // The page texture is looked up under fonts/ by the linkedFile attribute of the "GLFont>0"
        // node.
        string fileName = font.GetValue("@linkedFile");
        fileName = "fonts/" + fileName;
        m_material = new Material(Shader.Find("2D Art for iPhone"));
        // The texture must be loaded before the glyph loop, which divides by its width and height.
        m_material.mainTexture = (Texture)Resources.Load(fileName, typeof(Texture));

        if (font.GetValue("@spacing") != null)
        {
            m_spacing = System.Convert.ToInt32(font.GetValue("@spacing"));
        }

        XMLNodeList characters = node.GetNodeList("GLFont>0>characters>0>char");

        foreach (XMLNode character in characters)
        {
            string code = character.GetValue("@code");
            string x = character.GetValue("@x");
            string y = character.GetValue("@y");
            string width = character.GetValue("@width");
            string height = character.GetValue("@height");

            // Convert.ToInt32 returns 0 for a missing (null) attribute and throws FormatException
            // on non-numeric text.
            uint charCode = (uint)System.Convert.ToInt32(code);
            Rect rect = new Rect(System.Convert.ToInt32(x), System.Convert.ToInt32(y), System.Convert.ToInt32(width), System.Convert.ToInt32(height));

            int pageWidth = m_material.mainTexture.width;
            int pageHeight = m_material.mainTexture.height;

            // Converts the pixel rectangle to 0-1 texture coordinates. Example: x = 10 and width =
            // 20 on a 256-wide page give u = 0.0391 and u2 = 0.1172.
            float u = rect.x / pageWidth;
            float v = rect.y / pageHeight;
            float u2 = (rect.x + rect.width) / pageWidth;
            float v2 = (rect.y + rect.height) / pageHeight;

            // Half a texel; moving each edge inward by it (u 0.0410 and u2 0.1152 in the example)
            // keeps filtering from picking up neighbouring glyphs on the page.
            float hpw = 1.0f / ((float)pageWidth * 2.0f);
            float hph = 1.0f / ((float)pageHeight * 2.0f);

            u += hpw;
            v += hph;
            u2 -= hpw;
            v2 -= hph;

            FontCharacter fontCharacter;

            fontCharacter = new FontCharacter();
            fontCharacter.uvs = new float[12];
            fontCharacter.uvs[0] = u;
            fontCharacter.uvs[1] = v;
            fontCharacter.uvs[2] = u2;
            fontCharacter.uvs[3] = v;
            fontCharacter.uvs[4] = u;
            fontCharacter.uvs[5] = v2;
            fontCharacter.uvs[6] = u2;
            fontCharacter.uvs[7] = v2;
            fontCharacter.uvs[8] = u;
            fontCharacter.uvs[9] = v2;
            fontCharacter.uvs[10] = u2;
            fontCharacter.uvs[11] = v;

            fontCharacter.width = (int)rect.width;
            fontCharacter.height = (int)rect.height;

            m_characterMap[charCode] = fontCharacter;

            // Init and Load both reset m_height to 0, so it ends as the tallest glyph of this
            // file.
            if (rect.height > m_height)
            {
                m_height = (int)rect.height;
            }
        }
    }

    //----------------------------------------------------------------------------------------------------
    // Get / Set Functions... -----------------------------------------------------------------------------
    //----------------------------------------------------------------------------------------------------
    public int GetCharWidth(char character)
    {
        // Returns 0 for characters with no glyph, so GetStringWidth skips them just as
        // SaveStringVertices does.
        uint key = (uint)character;
        if (!m_characterMap.ContainsKey(key))
        {
            return 0;
        }

        return m_characterMap[(uint)character].width;
    }

    public int GetCharHeight(char character)
    {
        // Unlike GetCharWidth this has no lookup check, so a character with no glyph throws
        // KeyNotFoundException.
        return m_characterMap[(uint)character].height;
    }

    public int GetStringWidth(string text)
    {
        // Sums raw glyph widths only, adding neither m_spacing nor m_fPixelScale. For "ab" with
        // widths 10 and 12, scale 2 and spacing 1, it returns 22 while the built geometry spans
        // 45.
        int width = 0;
        for (int i = 0; i < text.Length; i++)
        {
            width += GetCharWidth(text[i]);
        }
        return width;
    }

    public int GetHeight()
    {
        return m_height;
    }

    private void SaveStringUVs(string text, Vector2[] uvs)
    {
        int index = 0;
        for (int i = 0; i < text.Length; i++)
        {
            // index advances only for characters with a glyph, six entries each, in step with
            // SaveStringVertices.
            uint key = (uint)text[i];
            if (m_characterMap.ContainsKey(key))
            {
                FontCharacter fontCharacter = m_characterMap[key];

                for (int j = 0; j < 6; j++)
                {
                    uvs[index].x = fontCharacter.uvs[(j * 2)];
                    // Flips v because it was measured from the top of the page, while Unity
                    // texture coordinates start at the bottom.
                    uvs[index].y = 1.0f - fontCharacter.uvs[(j * 2) + 1];
                    index += 1;
                }
            }
        }
    }

    private void SaveStringVertices(string text, Vector3[] vertices)
    {
        // The first glyph's top-left corner sits at the origin and y never changes, so the text is
        // a single line extending toward +x with glyphs hanging below y = 0.
        float x = 0.0f;
        float y = 0.0f;

        int index = 0;
        for (int i = 0; i < text.Length; i++)
        {
            uint key = (uint)text[i];
            if (m_characterMap.ContainsKey(key))
            {
                FontCharacter fontCharacter = m_characterMap[key];
                float fWidth = fontCharacter.width * m_fPixelScale;
                float fHeight = fontCharacter.height * m_fPixelScale;

                float right = x + fWidth;
                float bottom = y - fHeight;

                // Two triangles per glyph, (top-left, top-right, bottom-left) and (bottom-right,
                // bottom-left, top-right), in the same order as the stored UVs.
                vertices[index].x = x;
                vertices[index].y = y;
                vertices[index].z = 0.0f;
                index += 1;

                vertices[index].x = right;
                vertices[index].y = y;
                vertices[index].z = 0.0f;
                index += 1;

                vertices[index].x = x;
                vertices[index].y = bottom;
                vertices[index].z = 0.0f;
                index += 1;

                vertices[index].x = right;
                vertices[index].y = bottom;
                vertices[index].z = 0.0f;
                index += 1;

                vertices[index].x = x;
                vertices[index].y = bottom;
                vertices[index].z = 0.0f;
                index += 1;

                vertices[index].x = right;
                vertices[index].y = y;
                vertices[index].z = 0.0f;
                index += 1;

                // Example: with glyph width 10, scale 2 and spacing 1, this glyph spans x 0 to 20
                // and the next starts at 21.
                x += fWidth + m_spacing;
            }
        }
    }

    public void SaveString(string text, Vector3[] vertices, Vector2[] uvs)
    {
        // Both arrays need at least six entries per character that has a glyph; with smaller
        // arrays the writes throw IndexOutOfRangeException.
        SaveStringVertices(text, vertices);
        SaveStringUVs(text, uvs);
    }
}
