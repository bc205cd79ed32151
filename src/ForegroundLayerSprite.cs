using System;
using System.Collections.Generic;
using UnityEngine;

public class ForegroundLayerSprite : MonoBehaviour
{
    // unique properties and related functions
    // the number of sprites to be instantiated on screen
    private const int SPRITES_HORIZONTAL = 6;
    private const int SPRITES_VERTICAL = 4;
    // the size of the single sprite of the foreground layer sprites
    private const int SPRITES_SIZE = 256;
    /// <summary>
    /// Logical positions live in the wrap range 0..1536 by 0..1024; the on-screen offset of
    /// -86,-512 is applied only when placing sprites.
    /// </summary>
    private Vector2[] m_aSpritePos;
    private Vector2 m_scrollVelocity = new Vector2();
    private List<AnimSprite> m_sprites = new List<AnimSprite>();

    /// <summary>
    /// Builds a 6 by 4 grid (24 sprites) with a random animation from A to F each, and sets the
    /// scroll direction; call before the first Update, since UpdateTimed indexes m_aSpritePos.
    /// </summary>
    public void Create(string type, Vector2 direction)
    {
        string[] type_a = new string[6] {"A", "B", "C", "D", "E", "F"};
        int color_index = 0;

        // create the sprites of the foreground layer and place them on screen
        int maxSprites = SPRITES_VERTICAL * SPRITES_HORIZONTAL;
        m_aSpritePos = new Vector2[maxSprites];

        int spriteCounter = 0;
        for (int y = 0; y < SPRITES_VERTICAL; y++)
        {
            for (int x = 0; x < SPRITES_HORIZONTAL; x++)
            {   
                AnimSprite sprite = AnimSprite.CreateFromXML(gameObject, "FGSprite" + spriteCounter, "levels/sprites/" + type);
                color_index = UnityEngine.Random.Range(0, type_a.Length);
                sprite.PlayAnim(type_a[color_index]);
                m_sprites.Add(sprite);

                // set the positions of the foreground layer sprites evenly over the entire screen
                m_aSpritePos[spriteCounter].x = SPRITES_SIZE * x - 86;
                m_aSpritePos[spriteCounter].y = SPRITES_SIZE * y - 512;

                spriteCounter++;
            }
        }

        m_scrollVelocity = direction;
        // invert the y velocity (layer should move in the opposite directions of the camera movement)
        m_scrollVelocity.y = m_scrollVelocity.y * (-1);
    }

    private void Start()
    {
        // do nothing...
    }

    private void Update()
    {
        // deltaTime is given in seconds, so we get it into milliseconds
        int deltaTimeMs = (int)(Time.smoothDeltaTime * 1000);
        UpdateTimed(deltaTimeMs);
    }

    private void UpdateTimed(int delta)
    {
        int spriteCounter = 0;
        for (int y = 0; y < SPRITES_VERTICAL; y++)
        {
            for (int x = 0; x < SPRITES_HORIZONTAL; x++)
            {   
                // update the position according to the delta values
                m_aSpritePos[spriteCounter] = m_aSpritePos[spriteCounter] + (m_scrollVelocity * delta * 0.005f);

                // background tiling
                if (m_aSpritePos[spriteCounter].x < 0)
                {
                    m_aSpritePos[spriteCounter].x = m_aSpritePos[spriteCounter].x + (SPRITES_HORIZONTAL * SPRITES_SIZE);
                }
                else if (m_aSpritePos[spriteCounter].x >= SPRITES_HORIZONTAL * SPRITES_SIZE) 
                {
                    m_aSpritePos[spriteCounter].x = m_aSpritePos[spriteCounter].x - (SPRITES_HORIZONTAL * SPRITES_SIZE);
                }
                if (m_aSpritePos[spriteCounter].y < 0)
                {
                    m_aSpritePos[spriteCounter].y = m_aSpritePos[spriteCounter].y + (SPRITES_VERTICAL * SPRITES_SIZE); 
                }
                else if (m_aSpritePos[spriteCounter].y >= SPRITES_VERTICAL * SPRITES_SIZE)
                {
                    m_aSpritePos[spriteCounter].y = m_aSpritePos[spriteCounter].y - (SPRITES_VERTICAL * SPRITES_SIZE);
                }

                // take the position of the sprites to the correct position (screen space coordinates)
                Vector2 temp = m_aSpritePos[spriteCounter];
                // Same offset as in Create, keeping the grid covering the screen from -86,-512.
                temp.x = temp.x - 86;
                temp.y = temp.y - 512;
                m_sprites[spriteCounter].SetPos(temp);

                spriteCounter++;
            }
        }
    }
}
