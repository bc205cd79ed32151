using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A vertical list of text lines inside a window that is m_nHeight tall. m_dy is the scroll offset,
/// which is 0 or negative.
/// </summary>
public class UIScrollableColumn : MonoBehaviour
{
    public int m_nX;
    public int m_nY;
    public int m_nWidth;
    public int m_nHeight;
    
    public float m_fXPos;
    public float m_fYPos;
    public float m_fZPos;

    public float m_fWidth;
    public float m_fHeight;
    
    private int m_dy;
    private int m_totalHeight;
    private int m_spacing;
    private List<GlFontString> m_items = new List<GlFontString>();
    private GlFont m_font;

    private int m_activeItemIndex;
    private float m_activeR;
    private float m_activeG;
    private float m_activeB;
    private float m_activeA;

    private bool m_scrollEnabled;

    public static UIScrollableColumn Create(string name, GlFont oFont, int nX, int nY, float fZ, int nWidth, int nHeight)
    {
        GameObject oNewObject = new GameObject(name);
        UIScrollableColumn oNewColumn = (UIScrollableColumn) oNewObject.AddComponent(typeof(UIScrollableColumn));
        oNewColumn.m_nX = nX;
        oNewColumn.m_nY = nY;
        oNewColumn.m_nWidth = nWidth;
        oNewColumn.m_nHeight = nHeight;
        oNewColumn.Init(oFont);

        return oNewColumn;
    }

    public void Init(GlFont oFont)
    {
        m_dy = 0;
        m_font = oFont;
        m_spacing = 1;
        m_totalHeight = 0;
        m_scrollEnabled = false;
        m_activeItemIndex = -1;
    }

    /// <summary>
    /// Only lines that overlap the window are positioned and shown. Line i sits at
    /// i*(height+spacing)+m_dy.
    /// </summary>
    private void Update()
    {
        int windowTop = 0;
        int windowBottom = windowTop + m_nHeight;
        
        int itemHeight = m_font.GetHeight();
        int itemY = 0;
        for(int i = 0; i < m_items.Count; i++)
        {
            GlFontString fontString = m_items[i];
            Vector2 itemPosition = new Vector2(m_nX, itemY + m_dy);
            int offsetItemY = (int)itemPosition.y;
            // Partially visible lines count as visible: a line from -5 to 10 with height 15 is
            // shown.
            if(offsetItemY + itemHeight > windowTop && offsetItemY < windowBottom)
            {
                itemPosition.y -= m_nY;
                fontString.SetPosition(itemPosition);
                fontString.SetVisible(true);
                if(i == m_activeItemIndex)
                {
                    m_items[i].SetColor(m_activeR, m_activeG, m_activeB, m_activeA);
                }else
                {
                    m_items[i].SetColor(1.0f, 1.0f, 1.0f, 1.0f);
                }
            }else
            {
                fontString.SetVisible(false);
            }
            itemY += itemHeight + m_spacing;
        }
    }
    
    public void SetSpacing(int spacing)
    {
        m_spacing = spacing;
    }
    public GlFont GetFont()
    {
        return m_font;
    }

    /// <summary>
    /// Each append resets the scroll to the top. The total height is n lines plus n-1 gaps; for 3
    /// lines of height 20 with spacing 1 it is 62.
    /// </summary>
    public void Append(string item)
    {
        Debug.Log("Collum APPEND: " + item);
        GlFontString newItem = GlFontString.Create();
        newItem.Init(m_font);
        newItem.SetText(item);
        newItem.transform.parent = transform;
        m_items.Add(newItem);
        int itemCount = m_items.Count;
        m_totalHeight = itemCount * m_font.GetHeight();
        if(itemCount > 1)
        {
            m_totalHeight += (itemCount - 1) * m_spacing;
        }
        // Scrolling stays off while everything fits in the window.
        m_scrollEnabled = (m_totalHeight > m_nHeight);
        m_dy = 0;
        Scroll(0);
    }

    /// <summary>
    /// The item objects are destroyed, and m_dy and the active index are left as they are.
    /// </summary>
    public void Clear()
    {
        foreach(GlFontString item in m_items)
        {
            Destroy(item.gameObject);
        }
        m_items.Clear();
        m_scrollEnabled = false;
    }

    ///**
    // * Move Scrollable colum by difference.
    // * The scrollable colum has to be shown at least half of its size.
    // */
    public void Scroll(int dy)
    {
        // When scrolling is off, requests are ignored and m_dy stays as it is.
        if(m_scrollEnabled == false)
        {
            return;
        }
        
        m_dy += dy;
        if(m_dy > 0)
        {
            m_dy = 0;
        }else if(m_dy < -(m_totalHeight - (m_nHeight / 2)))
        {
            // The lower bound keeps half a window filled by the list. For total
            // 62 and height 100, m_dy is clamped to -12.
            m_dy = -(m_totalHeight - (m_nHeight / 2));
        }
    }

    /**
     * @return Index of the Tab
     */
    public int GetOption(int tapY)
    {
        // Tap y is moved into column space by adding m_nY.
        tapY -= -m_nY; //revert this scrollable column to global space
        Debug.Log("Tapooffset: " + tapY);
        int height = m_font.GetHeight();
        int tip = m_dy;
        int index = 0;
        for(int i = 0; i < m_items.Count; i++)
        {
            // Each slot includes its trailing gap, so a tap on the gap selects the line above it.
            // Taps above the first line or below the last return -1.
            if(tapY >= tip && tapY < tip + height + m_spacing)
            {
                Debug.Log("TAPINDEX: " + index);
                return index;
            }
            tip += height + m_spacing;
            index++;
        }
        return -1;
    }

    ///**
    //* Store the active item and its color. The active item is drawn
    //* in the defined color, all others are drawn white.
    //* 
    //* itemIndex: -1 means nothin is set active
    //*/
    public void SetActiveItem(int itemIndex, float r, float g, float b, float a)
    {
        m_activeItemIndex = itemIndex;
        m_activeR = r;
        m_activeG = g;
        m_activeB = b;
        m_activeA = a;
    }
}
