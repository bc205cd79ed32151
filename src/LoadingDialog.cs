/*
 * Animates the loading screen from a single millisecond counter that each UpdateTimed call
 * advances. For the first second, the first loading frame fades in. After that the four loading
 * frames cycle, the three fire frames fade in one after another and then fade out together in a
 * repeating cycle, and a glow object pulses and swings. Init must run first, to fetch the named
 * display objects and hide them.
 */
using System;
using UnityEngine;

public class LoadingDialog : UIDialog
{
    // Attributes

    const int FIRE_FRAMES_NUM = 3;
    const int LOADING_FRAMES_NUM = 4;

    /// <summary>
    /// Filled by name in Init. The loops use the literal counts 3 and 4, so these sizes must stay
    /// equal to them.
    /// </summary>
    UIDisplayObject[] m_fireFrames = new UIDisplayObject[FIRE_FRAMES_NUM];
    UIDisplayObject[] m_loadingFrames = new UIDisplayObject[LOADING_FRAMES_NUM];

    UIDisplayObject m_glow;

    /// <summary>
    /// Milliseconds since Init. It is advanced after drawing, so the first update draws time 0.
    /// </summary>
    int m_timerLD;
    bool m_loadingVisible;

    /// <summary>
    /// All durations are in milliseconds.
    /// </summary>
    int LOADING_APEAR_TIME = 1000;
    int LOADING_FRAME_TIME = 300;
    int FIREBALL_FRAME_TIME = 130;
    int FIREBALL_ANIM_TIME = 6200;
    int FIREBALL_DISAPEAR_TIME = 800;

    // Operations
    public LoadingDialog()
    {
    }
    
    public static LoadingDialog Create()
    {
        GameObject newGOBranch = new GameObject("LoadingDialog");
        return ((LoadingDialog)newGOBranch.AddComponent(typeof(LoadingDialog)));
    }

    public override void Init(UIScreen oScreen)
    {
        base.Init(oScreen);
        
        m_fireFrames[0] = GetDisplayObject("fire_01");
        m_fireFrames[1] = GetDisplayObject("fire_02");
        m_fireFrames[2] = GetDisplayObject("fire_03");
        m_loadingFrames[0] = GetDisplayObject("loading_01");
        m_loadingFrames[1] = GetDisplayObject("loading_02");
        m_loadingFrames[2] = GetDisplayObject("loading_03");
        m_loadingFrames[3] = GetDisplayObject("loading_04");
        m_glow = GetDisplayObject("glow");

        m_timerLD = 0;
        m_loadingVisible = false;
        for (int i = 0; i < 3; ++i)
        {
            m_fireFrames[i].SetUIVisible(false);
        }
        for (int i = 0; i < 4; ++i)
        {
            m_loadingFrames[i].SetUIVisible(false);
        }
        m_glow.SetAlpha(0.0f);
    }

    public override void UpdateTimed(int deltat)
    {
        base.UpdateTimed(deltat);

        if (!m_loadingVisible)
        {
            m_loadingFrames[0].SetUIVisible(true);            
            // Alpha rises linearly; at 500 ms it is 0.5.
            m_loadingFrames[0].SetAlpha((float) m_timerLD / (float) LOADING_APEAR_TIME);

            if (m_timerLD > LOADING_APEAR_TIME)
            {
                m_loadingFrames[0].SetAlpha(1.0f);
                m_loadingVisible = true;
            }
        }
        else
        {
            int timerLS = m_timerLD - LOADING_APEAR_TIME;            
            // Each loading frame shows for 300 ms. Example: 700 ms after the fade-in gives frame
            // 2, and 1200 ms wraps back to frame 0.
            int frame = (timerLS / LOADING_FRAME_TIME) % 4;            
            for (int i = 0; i < 4; ++i)
            {
                m_loadingFrames[i].SetUIVisible(i == frame);
            }
        }

        // fireball
        if (m_loadingVisible)
        {
            // The fire cycle repeats every 6200 ms. Frames 0 to 2 each fade in over 130 ms in
            // turn. From 390 ms all three fade out together over 800 ms, then stay invisible until
            // the cycle restarts. Example: at 200 ms frame 0 is opaque, frame 1 is at 70/130 and
            // frame 2 is at 0.
            int timerFB = (m_timerLD - LOADING_APEAR_TIME) % FIREBALL_ANIM_TIME;
            int activeFrame = timerFB / FIREBALL_FRAME_TIME;
            if (activeFrame >= 3)
            {
                for (int i = 0; i < 3; ++i)
                {
                    m_fireFrames[i].SetUIVisible(true);
                    float a = 1.0f - (float)(timerFB - 3 * FIREBALL_FRAME_TIME) / (float)FIREBALL_DISAPEAR_TIME;
                    if (a < 0.0f)
                    {
                        a = 0.0f;
                    }
                    m_fireFrames[i].SetAlpha(a);
                }
            }
            else
            {
                for (int i = 0; i < 3; ++i)
                {
                    m_fireFrames[i].SetUIVisible(true);
                    if (i <= activeFrame)
                    {
                        float alpha = (float)(timerFB - i * FIREBALL_FRAME_TIME) / (float)FIREBALL_FRAME_TIME;
                        if (alpha > 1.0f)
                        {
                            alpha = 1.0f;
                        }
                        m_fireFrames[i].SetAlpha(alpha);
                    }
                    else
                    {
                        m_fireFrames[i].SetAlpha(0.0f);
                    }
                }
            }
        }

        // glow
        if (m_loadingVisible)
        {
            int timerG = m_timerLD - LOADING_APEAR_TIME;
            
            // The glow's peak alpha ramps up over the first 1300 ms. After that its alpha follows
            // a sine between 0 and that peak, one pulse about every 7.5 s. The angle swings
            // between -76 and 76 on a slower sine of about 24 s.
            float glowAlpha = (float) timerG / 1300.0f;
            if (glowAlpha > 1)
            {
                glowAlpha = 1;
            }
            glowAlpha = (float)((0.5f + 0.5f * Math.Sin(timerG / 1200.0f)) * glowAlpha);
            float glowAngle = (float)(76.0f * Math.Sin(timerG / 3800.9f));
            m_glow.SetAlpha(glowAlpha);
            m_glow.SetAngle(glowAngle);
        }

        m_timerLD += deltat;
    }

    /// <summary>
    /// Returns true unconditionally, so a caller never waits on the animation.
    /// </summary>
    public bool AnimationCompleted()
    {
        return true;
    }
}
