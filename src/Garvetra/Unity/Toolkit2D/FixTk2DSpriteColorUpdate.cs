/*
 * Checks a tk2d sprite's colour after each frame's Update and forces a colour refresh whenever it
 * differs from the last colour seen. previousColor starts as the colour read in Awake, so only
 * later changes trigger a refresh.
 */
using UnityEngine;

namespace Garvetra.Unity.Toolkit2D
{
    [RequireComponent(typeof(tk2dBaseSprite))]
    public class FixTk2DSpriteColorUpdate : MonoBehaviour
    {
        private tk2dBaseSprite sprite;
        private Color previousColor;

        private void Awake()
        {
            sprite = GetComponent<tk2dBaseSprite>();
            previousColor = sprite.color;
        }

        private void LateUpdate()
        {
            // This fixes a Tk2D bug where changing the sprite color fails to dirty the sprite mesh
            if (sprite.color != previousColor)
            {
                // Calling ForceUpdateColors is a little heavy-weight, but it works and reasonable performance
                sprite.ForceUpdateColors();
                // Recording the colour only after the refresh means later frames with the same
                // colour skip the heavy call.
                previousColor = sprite.color;
            }
        }
    }
}
