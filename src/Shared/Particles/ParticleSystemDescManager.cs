using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;

namespace Shared.Particles
{
    /// <summary>
    /// The description of a particle system, read from the particle systems data file
    /// </summary>
    public class ParticleSystemDesc
    {
        public string Name;
    }

    /// <summary>
    /// Reads the particle system descriptions and keeps them by name
    /// </summary>
    public class ParticleSystemDescManager
    {
        public const string DataFile = "Content/Data/ParticleSystems.xml";

        private static ParticleSystemDescManager instance = new ParticleSystemDescManager();

        private Dictionary<string, ParticleSystemDesc> descs = new Dictionary<string, ParticleSystemDesc>();

        public static ParticleSystemDescManager Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Reads the data file; userTypes are the game's own kinds of description that it holds
        /// </summary>
        public void Load(Type[] userTypes)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(List<ParticleSystemDesc>), null, userTypes,
                new XmlRootAttribute("ParticleSystems"), null);

            using (Stream stream = TitleContainer.OpenStream(DataFile))
            {
                descs.Clear();
                foreach (ParticleSystemDesc desc in (List<ParticleSystemDesc>)serializer.Deserialize(stream))
                    descs[desc.Name] = desc;
            }
        }

        /// <summary>
        /// The description of that name, or null
        /// </summary>
        public ParticleSystemDesc GetDesc(string name)
        {
            ParticleSystemDesc desc;
            descs.TryGetValue(name, out desc);
            return desc;
        }
    }
}
