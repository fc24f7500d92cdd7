using System;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Shared.Utils
{
    /// <summary>
    /// Plays the game's music, and loads the sounds from the content's wave files
    /// </summary>
    public class MusicSelector
    {
        public const string FrontendMusic = "FrontendMusic";

        private static MusicSelector instance = new MusicSelector();

        private SoundEffectInstance frontendMusic;
        private float volume = 1.0f;

        public static MusicSelector Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The music's volume, from 0 to 1
        /// </summary>
        public float Volume
        {
            get { return volume; }
            set
            {
                volume = MathHelper.Clamp(value, 0.0f, 1.0f);
                if (frontendMusic != null)
                    frontendMusic.Volume = volume;
            }
        }

        /// <summary>
        /// Loops the frontend music at the volume
        /// </summary>
        public void PlayFrontendMusic()
        {
            if (frontendMusic == null)
            {
                frontendMusic = LoadSound(FrontendMusic).CreateInstance();
                frontendMusic.IsLooped = true;
            }

            frontendMusic.Volume = volume;
            if (frontendMusic.State != SoundState.Playing)
                frontendMusic.Play();
        }

        /// <summary>
        /// Loads a sound from its 16 bit PCM wave file in the content folder
        /// </summary>
        public static SoundEffect LoadSound(string name)
        {
            using (Stream stream = TitleContainer.OpenStream(Path.Combine("Content", name + ".wav")))
            using (BinaryReader reader = new BinaryReader(stream))
            {
                byte[] wave = reader.ReadBytes((int)stream.Length);
                int channels = BitConverter.ToInt16(wave, 22);
                int sampleRate = BitConverter.ToInt32(wave, 24);
                int dataSize = BitConverter.ToInt32(wave, 40);
                byte[] data = new byte[dataSize];
                Array.Copy(wave, 44, data, 0, dataSize);

                return new SoundEffect(data, sampleRate, (AudioChannels)channels);
            }
        }
    }
}
