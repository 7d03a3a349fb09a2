/*
 * Asset holding the color palette, the main and symbol layer parameter lists and the banner
 * prefabs, and handing out one randomly assembled BannerData per faction id. GetFactionData
 * creates the data on the first request for an id and returns that same object afterwards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace Banner
{
    /// <summary>
    /// Create settings asset for banners
    /// </summary>
    [CreateAssetMenu(fileName = "banners_settings", menuName = "Settings/banner settings")]
    public sealed class BannerSettings : ScriptableObject
    {
        [SerializeField]
        private Color[] colorPallete = new Color[]
        {
            Color.white,
            Color.black,
            Color.gray,
            Color.green,
            Color.red,
            Color.blue,
            Color.yellow,
            Color.cyan,
        };
        [SerializeField]
        private BannerSymbolParams[] main;
        [SerializeField]
        private BannerSymbolParams[] symbol;
        [SerializeField]
        private GameObject[] bannerPrefabs = Array.Empty<GameObject>();
        /// <summary>
        /// Not serialized, so faction assignments exist only while this asset instance stays
        /// loaded.
        /// </summary>
        private Dictionary<int, BannerData> data = new Dictionary<int, BannerData>();
        public Color[] Colors => colorPallete;
        public BannerSymbolParams[] Main => main;
        public BannerSymbolParams[] Symbol => symbol;
        public GameObject[] Prefabs => bannerPrefabs;
        public Color GetColor(int colorId)
        {
            // Ids that are negative or past the end of the palette fall back to gray.
            if (colorId < 0 || colorId >= colorPallete.Length)
            {
                return Color.gray;
            }
            return colorPallete[colorId];
        }
        public BannerData GetFactionData(int factionId)
        {
            if (data.ContainsKey(factionId))
            {
                return data[factionId];
            }
            var random = GenerateRandom();
            data.Add(factionId, random);
            return random;
        }
        /// <summary>
        /// The three palette picks are independent, so two or all three colors may be equal.
        /// </summary>
        public BannerData GenerateRandom()
        {
            return new BannerData(
                GetRandom(main),
                GetRandom(symbol),
                GetRandom(colorPallete),
                GetRandom(colorPallete),
                GetRandom(colorPallete));
        }
        /// <summary>
        /// Random.Range with ints excludes the upper bound, so any index from 0 to Length-1 may be
        /// picked; a null or empty array logs an error and yields default, which is null for params
        /// and a zero color for Color.
        /// </summary>
        private T GetRandom<T>(T[] array)
        {
            if (array == null || array.Length == 0)
            {
                Debug.LogError("No items in dict");
                return default;
            }
            return array[UnityEngine.Random.Range(0, array.Length)];
        }
    }
}
