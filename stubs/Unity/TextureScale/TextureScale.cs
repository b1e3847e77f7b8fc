// Stand-in for the TextureScale script (Unity community): rescales a texture in place by bilinear sampling of its pixels.
using UnityEngine;

public static class TextureScale
{
    public static void Bilinear(Texture2D texture, int newWidth, int newHeight)
    {
        Color[] from = texture.GetPixels();
        int sw = texture.width, sh = texture.height;
        Color[] to = new Color[newWidth * newHeight];
        if (sw > 0 && sh > 0)
            for (int y = 0; y < newHeight; y++)
                for (int x = 0; x < newWidth; x++)
                {
                    float fx = (float)x / newWidth * sw, fy = (float)y / newHeight * sh;
                    int x0 = (int)fx, y0 = (int)fy, x1 = Mathf.Min(x0 + 1, sw - 1), y1 = Mathf.Min(y0 + 1, sh - 1);
                    Color bottom = Color.Lerp(from[y0 * sw + x0], from[y0 * sw + x1], fx - x0);
                    Color top = Color.Lerp(from[y1 * sw + x0], from[y1 * sw + x1], fx - x0);
                    to[y * newWidth + x] = Color.Lerp(bottom, top, fy - y0);
                }
        texture.Resize(newWidth, newHeight);
        texture.SetPixels(to);
        texture.Apply();
    }
}
