/*
 * Shows tutorial text in a balloon that scales in and out. Show and Hide drive a four-state
 * machine, and UpdateTimed turns the state and its timer into m_ratio, which is applied as the
 * transform's uniform scale. All balloons share the static s_balloonActive flag, and signs read it
 * through IsOtherBalloonActive. Start remaps the text index, builds the font and the wrapped lines
 * in PreloadText, and registers with the level; ReloadText rewrites those lines, reusing strings
 * and adding more as needed.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialSignBalloon : LevelObject
{
    private enum TutorialSignState
    {
        TUTORIAL_HIDDEN,
        TUTORIAL_SHOWING_UP,
        TUTORIAL_SHOWN,
        TUTORIAL_HIDING
    }
    /// <summary>
    /// Tutorial index 4 is remapped to 11 in Start and then reads text 53.
    /// </summary>
    private const int TUTORIAL_TEXTS_OFFSET = 42;
    /// <summary>
    /// Evaluates to 175 and is compared with differences of Util.GetSystemTime.
    /// </summary>
    private const int TUTORIAL_BALLOON_EFFECT_TIME = 350/2;
    private const int TUTORIAL_TEXT_LEFT_MARGIN = 30;
    private const int TUTORIAL_TEXT_RIGHT_MARGIN = 30;
    private const int TUTORIAL_TEXT_TOP_MARGIN = 40;
    private const int TUTORIAL_TEXT_LINE_HEIGHT = 40;
    private const int TUTORIAL_BALLOON_TIP_HEIGHT = 30;
    private const int TUTORIAL_TEXT_MAX_LINES = 4;

    private long m_timerStart;
    private float m_ratio;
    private int m_textIndex;
    private TutorialSignState m_tutorialSignState;

    List<GlFontString> m_text = new List<GlFontString>();
    GlFont m_font;

    /// <summary>
    /// Shared by every balloon: Show sets it, and Hide and each Start clear it; signs read it
    /// before opening.
    /// </summary>
    public static bool s_balloonActive = false;
    // Use this for initialization
    protected override void Start()
    {
        base.Start();
		s_balloonActive = false;
        StartAnimation("Tutorial_text");
        m_textIndex = GetCorrectTextId(m_textIndex);
        PreloadText();
        Game.GetGame().GetCurrentLevel().AddBalloonSign(this);
    }

    // Update is called once per frame
    protected override void UpdateTimed(int delta)
    {
        if (m_tutorialSignState == TutorialSignState.TUTORIAL_HIDDEN)
        {
            m_ratio = 0;
        }
        else
        {
            base.UpdateTimed(delta);

            if (m_tutorialSignState == TutorialSignState.TUTORIAL_SHOWING_UP)
            {
                if ((Util.GetSystemTime() - m_timerStart) > TUTORIAL_BALLOON_EFFECT_TIME)
                {
                    m_tutorialSignState = TutorialSignState.TUTORIAL_SHOWN;
                }

                // This is float division: 100 elapsed gives about 0.57. The ratio is still
                // computed on the frame the state turns to shown, and it is capped at 1.
                float showingTime = (Util.GetSystemTime() - m_timerStart);
                m_ratio = showingTime / TUTORIAL_BALLOON_EFFECT_TIME;
                m_ratio = Mathf.Min(1,m_ratio);
            }
            else if (m_tutorialSignState == TutorialSignState.TUTORIAL_HIDING)
            {
                if ((Util.GetSystemTime() - m_timerStart) > TUTORIAL_BALLOON_EFFECT_TIME)
                {
                    m_tutorialSignState = TutorialSignState.TUTORIAL_HIDDEN;
                }

                float hidingTime = (Util.GetSystemTime() - m_timerStart);
                // Shrinks from 1: 70 elapsed gives 0.6, and past 175 the ratio is held at 0.
                m_ratio = 1 - hidingTime / TUTORIAL_BALLOON_EFFECT_TIME;
                m_ratio = Mathf.Max(0,m_ratio);
            }
            else
            {
                m_ratio = 1;
            }
        }
        transform.localScale = new Vector3(m_ratio,m_ratio,m_ratio);
    }

    public void Show()
    {
        // Reopening during the hide restarts the timer, so the scale drops back to 0 and grows
        // again rather than reversing from its current size.
        if (m_tutorialSignState == TutorialSignState.TUTORIAL_HIDDEN ||
            m_tutorialSignState == TutorialSignState.TUTORIAL_HIDING)
        {
            m_tutorialSignState = TutorialSignState.TUTORIAL_SHOWING_UP;
            s_balloonActive = true;
            m_timerStart = Util.GetSystemTime();
        }
    }

    public void Hide()
    {
        if (m_tutorialSignState == TutorialSignState.TUTORIAL_SHOWN ||
            m_tutorialSignState == TutorialSignState.TUTORIAL_SHOWING_UP)
        {
			// Clears the shared flag no matter which balloon raised it.
			s_balloonActive = false;
            m_tutorialSignState = TutorialSignState.TUTORIAL_HIDING;
            m_timerStart = Util.GetSystemTime();
        }
    }

    public bool IsShown()
    {
        // True while growing or fully open; false while hidden or shrinking.
        return (m_tutorialSignState != TutorialSignState.TUTORIAL_HIDDEN &&
                m_tutorialSignState != TutorialSignState.TUTORIAL_HIDING);
    }

    public void ReloadText()
    {
        // Every string is blanked first, because only as many strings as there are new lines get
        // rewritten; surplus lines from a longer earlier text stay empty.
        for (int i = 0; i < m_text.Count; i++)
        {
            m_text[i].SetText(string.Empty);
        }

        int textIdToLoad = m_textIndex;

        //wrap the text using whitespace delimiters
        WrappedText wrappedText = new WrappedText();
        wrappedText.SetEndLineDelimiters(new Dictionary<char, int>());
        // The wrap width is the collision box width less both 30-unit margins; a width of 360
        // gives 300.
        List<string> lines = wrappedText.WrapText(Texts.GetTexts().Get(textIdToLoad+TUTORIAL_TEXTS_OFFSET), m_font, (int)((m_collisionBox.width - TUTORIAL_TEXT_LEFT_MARGIN - TUTORIAL_TEXT_RIGHT_MARGIN)));
        for (int i = 0; i < lines.Count; i++)
        {
            if (i < m_text.Count)
            {
                GlFontString fs = m_text[i];
                fs.SetText(lines[i]);
            }
            else
            {
                GlFontString fs = GlFontString.Create();
                fs.Init(m_font);
                fs.SetText(lines[i]);
                fs.transform.parent = transform;
                fs.transform.position = new Vector3(-150 * m_pixelScale, -i * TUTORIAL_TEXT_LINE_HEIGHT * m_pixelScale + 180 * m_pixelScale ,-1);

                m_text.Add(fs);
            }
        }
    }

    public void PreloadText()
    {
        // Builds the font kept in m_font for ReloadText, then one string per wrapped line at the
        // same offsets ReloadText uses, but at depth -0.5 instead of -1.
        m_text.Clear();
        GlFont font = GlFont.Create("medium_black");
        font.Init("font_medium_black");
        font.transform.parent = transform;
        m_font = font;

        int textIdToLoad = m_textIndex;

        //wrap the text using whitespace delimiters
        WrappedText wrappedText = new WrappedText();
        wrappedText.SetEndLineDelimiters(new Dictionary<char, int>());
        List<string> lines = wrappedText.WrapText(Texts.GetTexts().Get(textIdToLoad+TUTORIAL_TEXTS_OFFSET), font, (int)((m_collisionBox.width - TUTORIAL_TEXT_LEFT_MARGIN - TUTORIAL_TEXT_RIGHT_MARGIN)));
        for (int i = 0; i < lines.Count; i++)
        {
            GlFontString fs = GlFontString.Create();
            fs.Init(font);
            fs.SetText(lines[i]);
            fs.transform.parent = transform;
            fs.transform.position = new Vector3(-150*m_pixelScale, -i * TUTORIAL_TEXT_LINE_HEIGHT * m_pixelScale + 180 * m_pixelScale ,-0.5f);

            m_text.Add(fs);
        }
    }

    public void SetTextIndex(int textIndex)
    {
        m_textIndex = textIndex;
    }

    /// <summary>
    /// Only the listed ids are mapped, some of them swapped in pairs such as 16 and 18; any other
    /// id, say 3, is returned unchanged. For example, 5 gives 4 and 4 gives 11.
    /// </summary>
    private int GetCorrectTextId(int id)
    {
        int returnedId = id;
        switch (id)
        {
            case 5:
                returnedId = 4;
                break;
            case 6:
                returnedId = 12;
                break;
            case 18:
                returnedId = 16;
                break;
            case 16:
                returnedId = 18;
                break;
            case 12:
                returnedId = 8;
                break;
            case 9:
                returnedId = 5;
                break;
            case 10:
                returnedId = 6;
                break;
            case 11:
                returnedId = 7;
                break;
            case 14:
                returnedId = 10;
                break;
            case 4:
                returnedId = 11;
                break;
            case 7:
                returnedId = 13;
                break;
        }
        return returnedId;
    }

    /// <summary>
    /// Reports the shared flag, so it is also true while this balloon itself is open.
    /// </summary>
    public static bool IsOtherBalloonActive()
    {
        return s_balloonActive;
    }
}
