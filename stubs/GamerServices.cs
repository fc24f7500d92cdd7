// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices (the Xbox LIVE sign-in service), which
// MonoGame does not have: no gamer is signed in unless a caller signs one in or out here.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class SignedInEventArgs : EventArgs
    {
        public SignedInGamer Gamer { get; private set; }

        public SignedInEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }
    }

    public class SignedOutEventArgs : EventArgs
    {
        public SignedInGamer Gamer { get; private set; }

        public SignedOutEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }
    }

    /// <summary>
    /// A gamer signed in at one of the pads
    /// </summary>
    public class SignedInGamer
    {
        private static List<SignedInGamer> signedInGamers = new List<SignedInGamer>();

        public static event EventHandler<SignedInEventArgs> SignedIn;
        public static event EventHandler<SignedOutEventArgs> SignedOut;

        public string Gamertag { get; private set; }
        public PlayerIndex PlayerIndex { get; private set; }

        /// <summary>
        /// The gamers signed in now
        /// </summary>
        public static IEnumerable<SignedInGamer> SignedInGamers
        {
            get { return signedInGamers.ToArray(); }
        }

        private SignedInGamer(string gamertag, PlayerIndex playerIndex)
        {
            Gamertag = gamertag;
            PlayerIndex = playerIndex;
        }

        /// <summary>
        /// Signs a gamer in at that index and raises SignedIn
        /// </summary>
        public static SignedInGamer SignIn(string gamertag, PlayerIndex playerIndex)
        {
            SignedInGamer gamer = new SignedInGamer(gamertag, playerIndex);
            signedInGamers.Add(gamer);
            if (SignedIn != null)
                SignedIn(null, new SignedInEventArgs(gamer));
            return gamer;
        }

        /// <summary>
        /// Signs the gamer out and raises SignedOut
        /// </summary>
        public void SignOut()
        {
            signedInGamers.Remove(this);
            if (SignedOut != null)
                SignedOut(null, new SignedOutEventArgs(this));
        }
    }

    /// <summary>
    /// The system's guide: it is never shown here
    /// </summary>
    public static class Guide
    {
        public static bool IsVisible
        {
            get { return false; }
        }
    }
}
