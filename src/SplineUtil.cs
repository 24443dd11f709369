/*
 * Helpers that bring spline indices and positions back into range: ClampIndex pins an index to
 * 0..len-1, WrapIndex wraps it around len, and WrapPosition folds a float position by the given
 * BaseSpline.SplineWrapMode. All methods are static and share no state.
 */
using UnityEngine;

/// <summary>
/// Helper methods for Spline calculations.
/// </summary>
public class SplineUtil {

    /// <summary>
    /// Clamps the index.
    /// </summary>
    /// <returns>The index.</returns>
   public static int ClampIndex(int idx, int len)
    {
        if (idx < 0)
        {
            idx = 0;
        }
        else if (idx > len - 1)
        {
            idx = len - 1;
        }

        return idx;
    }

    /// <summary>
    /// Wraps the index.
    /// </summary>
    /// <returns>The index.</returns>   
    public static int WrapIndex(int idx, int len)
    {
        if (idx < 0)
        {
            // C# % keeps the dividend's sign, so idx % len lies in -len+1..0; adding len and
            // taking % again yields 0..len-1, e.g. idx -1 with len 5 gives 4.
            idx = (len + idx % len) % len;
        }
        else if (idx >= len - 1)
        {
            idx %= len;
        }

        return idx;
    }

    /// <summary>
    /// Returns the position wrapped by wrapmode.
    /// </summary>
    /// <param name="wrapmode">Wrapmode.</param>
    /// <param name="pos">Position.</param>
    /// <param name="len">Length.</param>
    public static float WrapPosition(BaseSpline.SplineWrapMode wrapmode,float pos,float len)
    {
        switch (wrapmode)
        {
            case BaseSpline.SplineWrapMode.Loop:
                if (pos < 0) {
                    // Whole lengths are added or removed so the offset within one length stays
                    // intact, e.g. with len 10, pos -3 takes one pass to 7 and pos 25 drops two
                    // passes to 5.
                    int passes = (int)(-pos / len) + 1;
                    pos += passes * len;
                } else if (pos >= len) {
                    int passes = (int)(pos / len);
                    pos -= passes * len;
                }
                break;
            case BaseSpline.SplineWrapMode.PingPong:
                // Odd pass counts mirror the position instead of shifting it: with len 10, pos 13
                // gives passes 1 and 10 - 3 = 7, and pos -3 gives 10 - 7 = 3.
                if (pos < 0) {
                    int passes = (int)(-pos / len) + 1;
                    if (passes % 2 == 0) {
                        pos += passes * len;
                    } else {
                        pos = len - (pos + passes * len);
                    }
                } else if (pos >= len) {
                    int passes = (int)(pos / len);
                    if (passes % 2 == 0) {
                        pos -= passes * len;
                    } else {
                        pos = len - (pos - passes * len);
                    }
                }
                break;
            case BaseSpline.SplineWrapMode.Repeat:
                if (pos < 0) {
                    int passes = (int)(-pos / len) + 1;
                    pos += passes * len;
                } else if (pos >= len) {
                    int passes = (int)(pos / len);
                    pos -= passes * len;
                }
                break;
            // Once only clamps, and keeps len itself as a valid end value.
            case BaseSpline.SplineWrapMode.Once:
                    if (pos < 0) {
                        pos = 0;
                    } else if(pos > len) {
                        pos = len;
                    }
                break;
        }

        return pos;
    }
}
