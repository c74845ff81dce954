/*
 * Clones a GameObject and recolors its SVG renderers by shifting hue and saturation in HSL space,
 * skipping renderers tagged "NoColorize". Each renderer it recolors gets an instantiated asset
 * whose gradient color keys are shifted. Mesh vertex colors are shifted through a callback that is
 * set only while that asset is assigned. HslShift and HslShiftArray apply the same conversion, one
 * to a single Color and one in place to a Color32 array.
 */
using UnityEngine;
using System.Collections.Generic;
using SVGImporter;

namespace UI.Views
{
    public static class ColorizedVectorSpawner
    {
        /// <summary>
        /// One list is shared by all calls; Spawn fills it and clears it before returning.
        /// </summary>
        static List<SVGRenderer> s_RendererCache = new List<SVGRenderer>();

        public static GameObject Spawn(GameObject source, float hueShift, float saturationShift)
        {
            if(source != null)
            {
                var nudeClone = GameObject.Instantiate<GameObject>( source );
                nudeClone.hideFlags = HideFlags.DontSaveInEditor | HideFlags.DontSaveInBuild;

                // With both shifts zero, the clone is returned as is and no assets are
                // instantiated.
                if(hueShift == 0.0f && saturationShift == 0.0f)
                {
                    return nudeClone;
                }

                // huePrime spans 0 to 6 for a full turn of hue, so dividing by 60 reads hueShift
                // as degrees (120 becomes 2). saturationShift is read as percent, so 20 adds 0.2.
                float adjustedHueShift = hueShift / 60.0f;
                float adjustedSaturation = saturationShift * 0.01f;

                nudeClone.GetComponentsInChildren<SVGRenderer>( true, s_RendererCache );

                int renderCount = s_RendererCache.Count;
                for(int i = 0; i < renderCount; ++i)
                {
                    var svgRen = s_RendererCache[i];

                    if( svgRen.CompareTag( "NoColorize" ) )
                    {
                        continue;
                    }

                    var svgAsset = svgRen.vectorGraphics;
                    // The gradients are changed on the instantiated asset, not on the asset the
                    // renderer held before.
                    var hueAsset = GameObject.Instantiate( svgAsset );
                    hueAsset.hideFlags = HideFlags.DontSave;

                    foreach(var svgGradient in hueAsset.sharedGradients)
                    {
                        var colorKeys = svgGradient.colorKeys;
                        int colorKeyNum = colorKeys.Length;
                        for(int j = 0; j < colorKeyNum; ++j)
                        {
                            colorKeys[j].color = HslShift( colorKeys[j].color, adjustedHueShift, adjustedSaturation );
                        }
                        svgGradient.UpdateHash();
                    }
                    // The callback is set only while vectorGraphics is assigned and is cleared
                    // right after. Only mesh preparation that runs during that assignment shifts
                    // vertex colors.
                    svgRen.OnPrepareForRendering = (Mesh inputMesh, bool force) => {
                        Color32[] colors = inputMesh.colors32;
                        HslShiftArray( colors, adjustedHueShift, adjustedSaturation );
                        inputMesh.colors32 = colors;
                    };
                    svgRen.vectorGraphics = hueAsset;
                    svgRen.OnPrepareForRendering = null;
                }
                s_RendererCache.Clear();

                return nudeClone;
            }
            return null;
        }

        static Color HslShift(Color input, float hueShift, float saturationShift)
        {
            float r = input.r;
            float g = input.g;
            float b = input.b;

            float maxVal = Mathf.Max(Mathf.Max(r, g), b);
            float minVal = Mathf.Min(Mathf.Min(r, g), b);
            float chroma = maxVal - minVal;
            // A gray has no defined hue, so it is returned unchanged and the saturation shift does
            // not apply to it either.
            if(chroma == 0f)
            {
                return input;
            }

            float lummaSum = (maxVal + minVal);
            // lummaSum is twice the lightness, so chromaLimit is 1 - |2L - 1| and chroma /
            // chromaLimit is the HSL saturation. For (1, 0.5, 0.5): chroma 0.5, lummaSum 1.5,
            // chromaLimit 0.5, saturation 1.
            float chromaLimit = 1f - Mathf.Abs(lummaSum - 1f);
            float saturation = Mathf.Clamp01(chroma / chromaLimit + saturationShift);

            float huePrime;
            if (maxVal == r)
            {
                // This can be negative (-1 to 1) because C# % keeps the sign. The wrap after the
                // shift brings it back into 0 to 6.
                huePrime = ((g - b) / chroma) % 6f;
            }
            else if(maxVal == g)
            {
                huePrime = ((b - r) / chroma) + 2f;
            }
            else
            {
                huePrime = ((r - g) / chroma) + 4f;
            }

            huePrime += hueShift;
            // Wraps the shifted hue into 0 to 6: -0.5 becomes 5.5 and 7 becomes 1.
            huePrime = huePrime % 6f + (huePrime < 0f ? 6 : 0f);

            float chromaSaturated = chromaLimit * saturation;

            // x, y and z are the red, green and blue shares of the chroma. At huePrime 0 they are
            // 1, 0, 0 (pure red); at 2 they are 0, 1, 0. Shifting (1, 0.5, 0.5) by 2 gives x 0, y
            // 0.5, z 0 before lightness is added.
            float x = Mathf.Clamp01( Mathf.Abs( huePrime - 3f ) - 1f ) * chromaSaturated;
            float y = Mathf.Clamp01( 2f - Mathf.Abs( huePrime - 2f ) ) * chromaSaturated;
            float z = Mathf.Clamp01( 2f - Mathf.Abs( huePrime - 4f ) ) * chromaSaturated;

            // m is lightness minus half the chroma, which restores the lightness. In the example,
            // m is 0.5, so the result is (0.5, 1, 0.5).
            float m = 0.5f * (lummaSum - chromaSaturated);
            return new Color(x + m, y + m, z + m, input.a);
        }

        /// <summary>
        /// Repeats the HslShift steps inline for each element and writes the result back into the
        /// same array.
        /// </summary>
        static void HslShiftArray(Color32[] input, float hueShift, float saturationShift)
        {
            int colorNum = input.Length;
            for(int i = 0; i < colorNum; ++i)
            {
                // Color32 converts to a 0–1 Color here, and the assignment below converts the
                // result back to bytes.
                Color c = input[i];

                float r = c.r;
                float g = c.g;
                float b = c.b;

                float maxVal = Mathf.Max( Mathf.Max( r, g ), b );
                float minVal = Mathf.Min( Mathf.Min( r, g ), b );
                float chroma = maxVal - minVal;
                // Grays have no hue and keep their original bytes.
                if( chroma != 0f )
                {
                    float lummaSum = ( maxVal + minVal );
                    float chromaLimit = 1f - Mathf.Abs( lummaSum - 1f );
                    float saturation = Mathf.Clamp01( chroma / chromaLimit + saturationShift );

                    float huePrime;
                    if( maxVal == r )
                    {
                        huePrime = ( ( g - b ) / chroma ) % 6f;
                    }
                    else if( maxVal == g )
                    {
                        huePrime = ( ( b - r ) / chroma ) + 2f;
                    }
                    else
                    {
                        huePrime = ( ( r - g ) / chroma ) + 4f;
                    }

                    huePrime += hueShift;
                    huePrime = huePrime % 6f + ( huePrime < 0f ? 6 : 0f );

                    float chromaSaturated = chromaLimit * saturation;

                    float x = Mathf.Clamp01( Mathf.Abs( huePrime - 3f ) - 1f ) * chromaSaturated;
                    float y = Mathf.Clamp01( 2f - Mathf.Abs( huePrime - 2f ) ) * chromaSaturated;
                    float z = Mathf.Clamp01( 2f - Mathf.Abs( huePrime - 4f ) ) * chromaSaturated;

                    float m = 0.5f * ( lummaSum - chromaSaturated );
                    input[i] = new Color( x + m, y + m, z + m, c.a );
                }
            }
        }
    }
}
