using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shared.Graphics
{
    /// <summary>
    /// The texture shared by the game's arena: one tile for each kind of cell, generated from the device alone
    /// </summary>
    public static class SharedMegaTextures
    {
        public const int TileSize = 8;

        /// <summary>
        /// The colours of the tiles, in the order of the kinds of cell
        /// </summary>
        public static readonly Color[] TileColors =
        {
            new Color(20, 60, 110),     // open water
            new Color(194, 178, 128),   // claimed ground
            new Color(255, 230, 80)     // thread
        };

        public static Texture2D MegaTexture { get; private set; }

        /// <summary>
        /// The part of the mega texture that holds the tile of that kind of cell
        /// </summary>
        public static Rectangle GetTileRect(int tile)
        {
            return new Rectangle(tile * TileSize, 0, TileSize, TileSize);
        }

        public static void GenerateSharedMegaTextures(GraphicsDevice graphicsDevice)
        {
            int width = TileSize * TileColors.Length;
            Color[] data = new Color[width * TileSize];
            for (int y = 0; y < TileSize; ++y)
            {
                for (int x = 0; x < width; ++x)
                {
                    bool edge = x % TileSize == 0 || y == 0;
                    data[y * width + x] = edge ? TileColors[x / TileSize] * 0.85f : TileColors[x / TileSize];
                }
            }

            Texture2D texture = new Texture2D(graphicsDevice, width, TileSize);
            texture.SetData(data);
            MegaTexture = texture;
        }
    }
}
