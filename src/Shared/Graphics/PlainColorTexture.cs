using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shared.Graphics
{
    /// <summary>
    /// A 1x1 white texture, to draw plain coloured rectangles with
    /// </summary>
    public static class PlainColorTexture
    {
        private static Texture2D plainTexture;

        /// <summary>
        /// The texture, while the device that made it is alive
        /// </summary>
        public static Texture2D PlainTexture
        {
            get { return plainTexture == null || plainTexture.IsDisposed ? null : plainTexture; }
        }

        /// <summary>
        /// Creates the texture, once
        /// </summary>
        public static void CreatePlainTexture(GraphicsDevice graphicsDevice)
        {
            if (PlainTexture != null)
                return;

            Texture2D texture = new Texture2D(graphicsDevice, 1, 1);
            texture.SetData(new Color[] { Color.White });
            plainTexture = texture;
        }
    }
}
