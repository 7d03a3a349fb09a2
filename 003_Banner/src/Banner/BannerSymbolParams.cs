/*
 * Describes one banner layer as a sprite, a rotation angle and a fit mode, and maps a position in
 * the unit square to UVs inside the sprite's region of its texture.
 */
using System;
using UnityEngine;
namespace Banner
{
    [Serializable]
    public sealed class BannerSymbolParams
    {
        [SerializeField]
        public Sprite Sprite;
        [SerializeField]
        public float Angle;
        [SerializeField]
        public BannerSymbolFit Fit;

        /// <summary>
        /// Centers the offset, rotates it by Angle, scales it to the sprite rect's share of the
        /// texture and moves it to the rect's center. Example: rect (64,0,64,64) in a 256x64
        /// texture, angle 0 and offset (1,1) give (0.5,1).
        /// </summary>
        public Vector2 GetUV(Vector2 offset)
        {
            var rect = GetRect();
            var texSize = GetTextureSize();
            var offsetUV = rect.center / texSize;
            var sizeScale = rect.size / texSize;
            offset = offset - Vector2.one * 0.5f;
            return Vector2.Scale(sizeScale, Rotate(offset, Angle)) + offsetUV;
        }
        private Vector2 GetTextureSize()
        {
            if (Sprite == null || Sprite.texture == null)
            {
                return new Vector2(0, 0);
            }
            return new Vector2(Sprite.texture.width, Sprite.texture.height);
        }
        private Rect GetRect()
        {
            if (Sprite == null)
            {
                return Empty;
            }
            return Sprite.rect;
        }
        /// <summary>
        /// Positive degrees turn counter-clockwise: 90 maps (1,0) to (0,1).
        /// </summary>
        private static Vector2 Rotate(Vector2 v, float degrees)
        {
            float sinDegrees = Mathf.Sin(degrees * Mathf.Deg2Rad);
            float cosDegrees = Mathf.Cos(degrees * Mathf.Deg2Rad);
            return new Vector2(
                cosDegrees * v.x - sinDegrees * v.y,
                cosDegrees * v.y + sinDegrees * v.x);
        }
        private static readonly Rect Empty = new Rect(0, 0, 0, 0);
    }
}
