using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;

using SpyderSetupInfo;

namespace Logic
{
    /// <summary>
    /// What a kind of enemy is like, as the enemies data file describes it
    /// </summary>
    [XmlType("Enemy")]
    public class EnemyDesc
    {
        [XmlAttribute]
        public EnemyType Type;
        /// <summary>
        /// Cells a second
        /// </summary>
        [XmlAttribute]
        public float Speed;
    }

    /// <summary>
    /// Reads the enemies data file
    /// </summary>
    public class EnemyDescManager
    {
        public const string DataFile = "Content/Data/Enemies.xml";

        private static EnemyDescManager instance = new EnemyDescManager();

        private List<EnemyDesc> enemyDescs = new List<EnemyDesc>();

        public static EnemyDescManager Instance
        {
            get { return instance; }
        }

        public void LoadEnemyDescs()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(List<EnemyDesc>), new XmlRootAttribute("Enemies"));
            using (Stream stream = TitleContainer.OpenStream(DataFile))
            {
                enemyDescs = (List<EnemyDesc>)serializer.Deserialize(stream);
            }
        }

        public EnemyDesc GetEnemyDesc(EnemyType type)
        {
            return enemyDescs.Find(desc => desc.Type == type);
        }
    }

    /// <summary>
    /// An enemy: it moves diagonally through open water and bounces off claimed ground
    /// </summary>
    public class BaseEnemy
    {
        public EnemyType Type;
        /// <summary>
        /// Its position in cells; the cell it is in is the integer part
        /// </summary>
        public Vector2 Position;
        /// <summary>
        /// Its diagonal direction: each component is 1 or -1
        /// </summary>
        public Vector2 Direction;
        public float Speed;

        public Point Cell
        {
            get { return new Point((int)Position.X, (int)Position.Y); }
        }

        public BaseEnemy(EnemyType type, Vector2 position, Vector2 direction, float speed)
        {
            Type = type;
            Position = position;
            Direction = direction;
            Speed = speed;
        }

        /// <summary>
        /// Moves the enemy for that time, in steps of at most half a cell, turning back
        /// on each axis where the next cell is not open water
        /// </summary>
        public void Move(float elapsedInSecs, Func<int, int, bool> isOpenWater)
        {
            float distance = Speed * elapsedInSecs;
            int steps = (int)Math.Ceiling(distance / 0.5f);
            for (int i = 0; i < steps; ++i)
            {
                Vector2 step = Direction * (distance / steps);
                Vector2 next = Position + step;

                if (!isOpenWater((int)next.X, (int)Position.Y))
                    Direction.X = -Direction.X;
                if (!isOpenWater((int)Position.X, (int)next.Y))
                    Direction.Y = -Direction.Y;
                next = Position + Direction * (distance / steps);
                if (!isOpenWater((int)next.X, (int)next.Y))
                {
                    Direction = -Direction;
                    continue;
                }

                Position = next;
            }
        }
    }

    /// <summary>
    /// The enemies alive in a game
    /// </summary>
    public class EnemiesManager
    {
        private List<BaseEnemy> enemies = new List<BaseEnemy>();

        public int NumEnemies
        {
            get { return enemies.Count; }
        }

        public BaseEnemy GetEnemy(int index)
        {
            return enemies[index];
        }

        public void AddEnemy(BaseEnemy enemy)
        {
            enemies.Add(enemy);
        }

        public void RemoveEnemy(BaseEnemy enemy)
        {
            enemies.Remove(enemy);
        }
    }
}
