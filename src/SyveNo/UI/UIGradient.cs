using UnityEngine;
using UnityEngine.UI;

namespace SyveNo.UI
{
    /// <summary>
    /// Paints the Image on this object with LinearGradient from left (time 0) to right (time 1).
    /// The gradient is drawn into a one pixel high texture that becomes the Image's sprite, and it
    /// is drawn again whenever its keys change, e.g. after LinearGradient.SetKeys.
    /// </summary>
    [RequireComponent(typeof(Image))]
    public class UIGradient : MonoBehaviour
    {
        private const int TextureWidth = 256;

        public Gradient LinearGradient = new Gradient();

        private Image image;
        private Texture2D gradientTexture;
        private GradientColorKey[] drawnColorKeys;
        private GradientAlphaKey[] drawnAlphaKeys;

        private void Awake()
        {
            image = GetComponent<Image>();
        }

        private void OnEnable()
        {
            Redraw();
        }

        private void LateUpdate()
        {
            if (!KeysMatchDrawn())
            {
                Redraw();
            }
        }

        private bool KeysMatchDrawn()
        {
            GradientColorKey[] colorKeys = LinearGradient.colorKeys;
            GradientAlphaKey[] alphaKeys = LinearGradient.alphaKeys;

            if (drawnColorKeys == null || drawnAlphaKeys == null || colorKeys.Length != drawnColorKeys.Length || alphaKeys.Length != drawnAlphaKeys.Length)
            {
                return false;
            }

            for (int i = 0; i < colorKeys.Length; i++)
            {
                if (colorKeys[i].color != drawnColorKeys[i].color || colorKeys[i].time != drawnColorKeys[i].time)
                {
                    return false;
                }
            }

            for (int i = 0; i < alphaKeys.Length; i++)
            {
                if (alphaKeys[i].alpha != drawnAlphaKeys[i].alpha || alphaKeys[i].time != drawnAlphaKeys[i].time)
                {
                    return false;
                }
            }

            return true;
        }

        private void Redraw()
        {
            if (image == null)
            {
                image = GetComponent<Image>();
            }

            if (gradientTexture == null)
            {
                gradientTexture = new Texture2D(TextureWidth, 1, TextureFormat.RGBA32, false);
            }

            // Each pixel samples the gradient at its centre, so the first and last keys fall on the
            // edges of the image.
            Color[] pixels = new Color[TextureWidth];
            for (int x = 0; x < TextureWidth; x++)
            {
                pixels[x] = LinearGradient.Evaluate((x + 0.5f) / TextureWidth);
            }
            gradientTexture.SetPixels(pixels);
            gradientTexture.Apply();

            image.sprite = Sprite.Create(gradientTexture, new Rect(0f, 0f, TextureWidth, 1f), new Vector2(0.5f, 0.5f));

            drawnColorKeys = LinearGradient.colorKeys;
            drawnAlphaKeys = LinearGradient.alphaKeys;
        }
    }
}
