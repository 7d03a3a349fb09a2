/*
 * Holds one banner's three colors and the parameters of its main and symbol layers, and turns a
 * mesh vertex position into UV coordinates for each layer. A position is first made relative to a
 * rect's center and size, then adjusted to the rect's aspect by the layer's fit mode, and finally
 * handed to BannerSymbolParams.GetUV, which maps it into the layer's sprite.
 */
using System;
using UnityEngine;
namespace Banner
{
    [Serializable]
    public sealed class BannerData
    {
        [SerializeField]
        private Color mainColor = Color.white;
        [SerializeField]
        private Color secondaryColor = Color.blue;
        [SerializeField]
        private Color symbolColor = Color.red;
        [SerializeField]
        private Rect rect = new Rect(Vector2.zero, Vector2.one);
        [SerializeField]
        private BannerSymbolParams mainParams = new BannerSymbolParams();
        [SerializeField]
        private BannerSymbolParams symbolParams = new BannerSymbolParams();
        [SerializeField]
        private Mesh bannerMesh;
        public Color MainColor => mainColor;
        public Color SecondaryColor => secondaryColor;
        public Color SymbolColor => symbolColor;
        public BannerData() { }
        /// <summary>
        /// Keeps the given params objects by reference; the parameterless constructor keeps the
        /// field defaults instead.
        /// </summary>
        public BannerData(BannerSymbolParams main, BannerSymbolParams symbol,
            Color colorMain, Color colorSecond, Color colorSymbol)
        {
            mainParams = main;
            symbolParams = symbol;
            mainColor = colorMain;
            secondaryColor = colorSecond;
            symbolColor = colorSymbol;
        }
        /// <summary>
        /// Example with rect (0,0,1,1) and Full fit: vertex (1,1) normalizes to (0.5,0.5) and
        /// becomes (1,1) before GetUV. The position's z is dropped when it is passed on as a
        /// Vector2.
        /// </summary>
        public Vector2 GetMainUV(Rect rect, Vector3 position)
        {
            var normalized = NormalizePosition(position, rect);
            return mainParams.GetUV(ToFitUV(mainParams.Fit, rect.size, normalized));
        }
        public Vector2 GetSymbolUV(Rect rect, Vector3 position)
        {
            var normalized = NormalizePosition(position, rect);
            return symbolParams.GetUV(ToFitUV(symbolParams.Fit, rect.size, normalized));
        }
        /// <summary>
        /// Positions arrive centered on zero, with the rect spanning -0.5 to 0.5; each branch
        /// rescales one axis by the aspect ratio and then shifts back so the center lands on 0.5.
        /// </summary>
        private Vector2 ToFitUV(BannerSymbolFit fit, Vector2 size, Vector2 position)
        {
            switch (fit)
            {
                // Expand shrinks the shorter axis: for size (2,1) the y coordinate is halved and
                // spans 0.25 to 0.75, so the layer is enlarged until it covers the rect.
                case BannerSymbolFit.Expand:
                    {
                        return (size.x < size.y ? new Vector2(position.x * size.x / size.y, position.y)
                            : new Vector2(position.x, position.y * size.y / size.x)) + new Vector2(0.5f, 0.5f);
                    }
                case BannerSymbolFit.Full:
                    {
                        return new Vector2(position.x + 0.5f, position.y + 0.5f);
                    }
                // Height always scales x by width over height, and Width always scales y by height
                // over width, whatever the aspect.
                case BannerSymbolFit.Height:
                    {
                        return new Vector2(position.x * size.x / size.y, position.y) + new Vector2(0.5f, 0.5f);
                    }
                case BannerSymbolFit.Width:
                    {
                        return new Vector2(position.x , position.y * size.y / size.x) + new Vector2(0.5f, 0.5f);
                    }
                // Fit grows the longer axis: for size (2,1), position (0.5,0.25) gets x doubled to
                // 1 and ends as (1.5,0.75), so the layer fills the shorter axis and runs past 0..1
                // on the longer one.
                case BannerSymbolFit.Fit:
                default:
                    {
                        return (size.x > size.y ? new Vector2(position.x * size.x / size.y, position.y)
                            :new Vector2(position.x, position.y * size.y / size.x)) + new Vector2(0.5f, 0.5f);
                    }
            }
        }
        /// <summary>
        /// Maps the rect's edges to -0.5 and 0.5: with center (0.5,0.5) and size (1,1), position
        /// (0,1) becomes (-0.5,0.5).
        /// </summary>
        private Vector2 NormalizePosition(Vector2 position, Rect normalizationRect)
        {
            return (position - normalizationRect.center)/normalizationRect.size;
        }
        private static Rect GetAspect(BannerSymbolFit fit, Vector2 size)
        {
            switch (fit)
            {
                case BannerSymbolFit.Expand:
                    {
                        return size.x > size.y
                            ? new Rect(0.5f, 0.5f, size.y / size.x, 1)
                            : new Rect(0.5f, 0.5f, 1, size.x / size.y);
                    }
                case BannerSymbolFit.Full:
                    {
                        return new Rect(0.5f, 0.5f, 1, 1);
                    }
                case BannerSymbolFit.Height:
                    {
                        return new Rect(0.5f, 0.5f, 1, size.x / size.y);
                    }
                case BannerSymbolFit.Width:
                    {
                        return new Rect(0.5f, 0.5f, size.y / size.x, 1);
                    }
                case BannerSymbolFit.Fit:
                default:
                    {
                        return size.x < size.y ?
                            new Rect(0.5f, 0.5f, size.y / size.x, 1)
                            : new Rect(0.5f, 0.5f, 1, size.x / size.y);
                    }
            }
        }
    }
}
