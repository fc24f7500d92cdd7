using Shared.Particles;

namespace SyrovioGame
{
    /// <summary>
    /// The pond's particle system: the ripples shown on its open water
    /// </summary>
    public class PondDesc : ParticleSystemDesc
    {
        public int NumRipples;
        public float RippleLifeInSecs;
        public int RippleSize;
    }
}
