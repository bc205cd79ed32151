/*
 * Static helpers: an overlap test for two rects and the game time in milliseconds.
 */
using UnityEngine;

public class Util
{
    public static bool RectsIntersect(Rect rect1, Rect rect2)
    {
        // The comparisons are strict, so rects that only share an edge do not intersect.
        if (rect1.xMax > rect2.xMin &&
            rect1.xMin < rect2.xMax &&
            rect1.yMax > rect2.yMin &&
            rect1.yMin < rect2.yMax)
        {
            return true;
        }
        return false;
    }

    public static long GetSystemTime()
    {
        // Time.time is the scaled game time in seconds, so 2.5 s gives 2500.
        long nTime = (long)(Time.time * 1000.0f);
        return nTime;
    }
}
