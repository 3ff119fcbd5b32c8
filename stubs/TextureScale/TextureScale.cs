// Stand-in for the TextureScale script (global; threaded bilinear resize that reports through
// OnCompleted). Plain: the engine stand-in keeps no pixels, so the result is a texture of the new
// size.
using System;
using UnityEngine;

public static class TextureScale
{
    public static Action<Texture2D> OnCompleted;

    public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
    {
        Texture2D scaled = new Texture2D(newWidth, newHeight);
        if (OnCompleted != null) OnCompleted(scaled);
    }
}
