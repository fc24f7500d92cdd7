using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace Shared.Utils
{
    public static class XboxGamerUtils
    {
        /// <summary>
        /// The gamer signed in at that index, or null
        /// </summary>
        public static SignedInGamer FindSignedInGamer(PlayerIndex playerIndex)
        {
            foreach (SignedInGamer gamer in SignedInGamer.SignedInGamers)
            {
                if (gamer.PlayerIndex == playerIndex)
                    return gamer;
            }
            return null;
        }
    }
}
