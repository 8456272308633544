/*
 * Paints a gradient into a 256 by 256 texture, one color per row, and shows it through a sprite on
 * this object's SpriteRenderer. Texture and sprite are static, made once on the first call and
 * shared by every instance, so each new gradient repaints what all of them show.
 */
using UnityEngine;
using NaughtyAttributes;

[RequireComponent(typeof(SpriteRenderer))]
public class SkyGradientTexture : MonoBehaviour
{
    #region VAR

    [SerializeField]
    private Gradient skyGradient;

    private const int HEIGHT = 256;
    private const int WIDTH = 256;

    private static Texture2D skyTexture;
    private static Sprite skySprite;

    #endregion

    #region CODE & METHODS

    [Button]
    private void ApplyDefaultGradient()
    {
        GenerateFromGradient(skyGradient);
    }
    public void GenerateFromGradient(Gradient gradient)
    {
        if(skyTexture == null)
        {
            skyTexture = GenerateTexture();
            skySprite = GenerateSprite();
        }
        ApplyGrdient(gradient);
        GetComponent<SpriteRenderer>().sprite = skySprite;
    }
    
    private void ApplyGrdient(Gradient gradient)
    {
        Color32[] pixels = new Color32[HEIGHT * WIDTH];
        for(int y = 0; y < 256; y++)
        {
            // Row y samples the gradient at y/256, so row 0 takes its start and row 128 its
            // midpoint; alpha is forced opaque.
            Color32 grad = gradient.Evaluate(y / (float)HEIGHT);
            grad.a = 255;

            for (int x = 0; x < WIDTH; x++)
            {
                int i = x + y * WIDTH;
                pixels[i] = grad;
            }
        }
        skyTexture.SetPixels32(pixels);
        skyTexture.Apply(false, false);
    }
    #region GENERATE ASSETS
    private Texture2D GenerateTexture()
    {
        Texture2D finalTexture = new Texture2D(WIDTH, HEIGHT, TextureFormat.RGBA32, false);
        finalTexture.filterMode = FilterMode.Point;
        finalTexture.name = "Sky Texture [GENERATED]";

        return finalTexture;
    }
    private Sprite GenerateSprite()
    {
        // Leaves out a one-pixel border; at 24 pixels per unit the 254-pixel sprite spans about
        // 10.6 units, pivoted at its lower-left corner.
        Rect rect = new Rect(1, 1, 254, 254);
        Sprite generatedSprite = Sprite.Create(skyTexture, rect, Vector2.zero, 24f);
        generatedSprite.name = "Sky Grdient Sprite [GENERATED]";

        return generatedSprite;
    }
    #endregion

    #endregion

}
