/*
 * Captures a centered area of the main camera's view with transparency. It renders twice, over
 * black and over white, and derives each pixel's alpha from the difference. The result can be
 * saved as a PNG. The camera's clear flags and background are changed for the two renders and
 * restored afterwards.
 */
using System.IO;

using UnityEngine;

namespace SpaceCraft
{
    public static class MiniaturesScreenshot
    {
        static Texture2D captureScreenshot(int resWidth, int resHeight)
        {
            // Centered with integer division: a 256×256 capture on a 1920×1080 screen starts at
            // (832, 412).
            return capture(new Rect(
                Screen.width / 2 - resWidth / 2,
                Screen.height / 2 - resHeight / 2,
                resWidth, resHeight));
        }

        public static void captureScreenshot(string pFileName, int width, int height)
        {
            Texture2D screenshot = captureScreenshot(width, height);

            try
            {
                using (var fs = new FileStream(pFileName, FileMode.Create))
                {
                    BinaryWriter binaryWriter = new BinaryWriter(fs);
                    binaryWriter.Write(screenshot.EncodeToPNG());
                }
            }
            finally
            {
                // Runs even if writing fails, so the texture is released either way.
                Object.DestroyImmediate(screenshot);
            }
        }

        public static Texture2D capture(Rect pRect)
        {
            Camera camera = Camera.main;

            CameraClearFlags clearFlags = camera.clearFlags;
            Color backgroundColor = camera.backgroundColor;

            camera.clearFlags = CameraClearFlags.SolidColor;

            camera.backgroundColor = Color.black;
            camera.Render();
            Texture2D b = captureView(pRect);

            camera.backgroundColor = Color.white;
            camera.Render();
            Texture2D w = captureView(pRect);

            // Over black a pixel reads c·a, and over white it reads c·a + (1 − a). Pixels that are
            // still black over black are treated as background and made fully transparent.
            for (int i = 0; i < w.width; i++)
            {
                for (int j = 0; j < w.height; j++)
                {
                    Color colorWhenBlack = b.GetPixel(i, j);
                    Color colorWhenWhite = w.GetPixel(i, j);
                    if (colorWhenBlack != Color.black)
                    {
                        // compute color according to DirectX premultiplied alpha format
                        w.SetPixel(i, j, getColor(colorWhenBlack, colorWhenWhite));
                    }
                    else
                    {
                        w.SetPixel(i, j, new Color(0, 0, 0, 0));
                    }
                }
            }

            w.Apply();

            Texture2D result = w;

            Object.DestroyImmediate(b);
            camera.backgroundColor = backgroundColor;
            camera.clearFlags = clearFlags;

            // The caller owns the returned texture; the black-background texture is destroyed
            // above.
            return result;
        }

        /// <summary>
        /// Divides out alpha. Object red 0.6 at alpha 0.5 reads 0.3 over black and 0.8 over white,
        /// giving alpha 1 + 0.3 − 0.8 = 0.5 and red 0.3 / 0.5 = 0.6. Only the red channel sets the
        /// alpha.
        /// </summary>
        static Color getColor(Color pColorWhenBlack, Color pColorWhenWhite)
        {
            float alpha = getAlpha(pColorWhenBlack.r, pColorWhenWhite.r);
            return new Color(
                pColorWhenBlack.r / alpha,
                pColorWhenBlack.g / alpha,
                pColorWhenBlack.b / alpha,
                alpha);
        }

        static float getAlpha(float pColorWhenZero, float pColorWhenOne)
        {
            return 1f + pColorWhenZero - pColorWhenOne;
        }

        static Texture2D captureView(Rect pRect)
        {
            Texture2D result = new Texture2D((int)pRect.width, (int)pRect.height, TextureFormat.ARGB32, false);

            // Reads from the render target active after camera.Render into a texture the size of
            // the rectangle.
            result.ReadPixels(pRect, 0, 0, false);

            return result;
        }
    }
}
