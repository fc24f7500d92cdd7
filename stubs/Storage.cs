// Stand-in for XNA's Microsoft.Xna.Framework.Storage (the Xbox storage devices), which MonoGame
// does not have: the game keeps its files in the user's data folder instead.
using System;

namespace Microsoft.Xna.Framework.Storage
{
    /// <summary>
    /// A storage device chosen by the player
    /// </summary>
    public class StorageDevice
    {
    }

    /// <summary>
    /// An opened container of a storage device
    /// </summary>
    public class StorageContainer : IDisposable
    {
        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            // Only sets the flag. XNA's StorageContainer also raises its Disposing event when
            // disposed.
            IsDisposed = true;
        }
    }
}
