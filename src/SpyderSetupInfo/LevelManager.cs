using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SpyderSetupInfo
{
    /// <summary>
    /// How many enemies of one kind a level holds
    /// </summary>
    public class LevelEnemyDesc
    {
        [XmlAttribute]
        public EnemyType Type;
        [XmlAttribute]
        public int Count;
    }

    public class ImageDesc
    {
        [XmlAttribute]
        public string Filename;
    }

    /// <summary>
    /// The help screen a level brings: the image and the lines that tell about its new enemy
    /// </summary>
    public class LevelHelpScreenDesc
    {
        [XmlAttribute]
        public bool ShowHelpScreen;
        public ImageDesc Image = new ImageDesc();
        public string Line1;
        public string Line2;
        public string Line3;
        public string Line4;
        public string Line5;
    }

    /// <summary>
    /// A level of the game, as the levels data file describes it
    /// </summary>
    [XmlType("Level")]
    public class LevelDesc
    {
        [XmlAttribute]
        public string Name;
        [XmlAttribute]
        public string FrontendImageName;
        [XmlIgnore]
        public Texture2D FrontendImage;
        /// <summary>
        /// The share of the pond to claim to win the level
        /// </summary>
        [XmlAttribute]
        public float TargetShare;
        /// <summary>
        /// The seconds a time trial of this level lasts
        /// </summary>
        [XmlAttribute]
        public float TimeTrialTime;
        [XmlArrayItem("Enemy")]
        public List<LevelEnemyDesc> Enemies = new List<LevelEnemyDesc>();
        public LevelHelpScreenDesc HelpScreenDesc = new LevelHelpScreenDesc();
    }

    /// <summary>
    /// Reads the game levels from the levels data file
    /// </summary>
    public class LevelManager
    {
        public const string DataFile = "Content/Data/Levels.xml";

        private static LevelManager instance = new LevelManager();

        private List<LevelDesc> gameLevels = new List<LevelDesc>();

        #region Properties
        public static LevelManager Instance
        {
            get { return instance; }
        }

        public List<LevelDesc> GameLevels
        {
            get { return gameLevels; }
        }

        public int TotalGameLevels
        {
            get { return gameLevels.Count; }
        }
        #endregion

        #region Public Methods
        public void LoadLevels()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(List<LevelDesc>), new XmlRootAttribute("Levels"));
            using (Stream stream = TitleContainer.OpenStream(DataFile))
            {
                gameLevels = (List<LevelDesc>)serializer.Deserialize(stream);
            }
        }

        public void LoadLevelImages(ContentManager content)
        {
            foreach (LevelDesc level in gameLevels)
                level.FrontendImage = content.Load<Texture2D>(level.FrontendImageName);
        }

        /// <summary>
        /// The level at that index, or null outside the list
        /// </summary>
        public LevelDesc GetGameLevel(int index)
        {
            if (index < 0 || index >= gameLevels.Count)
                return null;
            return gameLevels[index];
        }

        /// <summary>
        /// The level of that name, or null
        /// </summary>
        public LevelDesc GetLevel(string name)
        {
            return gameLevels.Find(level => level.Name == name);
        }
        #endregion
    }
}
