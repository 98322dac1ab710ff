// Stand-in for the game's TaleWorlds.Engine: only what MagicArrows calls.
using System.Collections.Generic;
using TaleWorlds.DotNet;

namespace TaleWorlds.Engine
{
    public class Skeleton
    {
        // what is attached to this skeleton, so that the host can see it
        public List<ParticleSystem> Particles = new List<ParticleSystem>();
    }

    public class ParticleSystem
    {
        public string Name;
        public sbyte BoneIndex;
        public MatrixFrame Frame;

        public static ParticleSystem CreateParticleSystemAttachedToBone(string name, Skeleton skeleton, sbyte boneIndex, ref MatrixFrame frame)
        {
            ParticleSystem particles = new ParticleSystem { Name = name, BoneIndex = boneIndex, Frame = frame };
            skeleton.Particles.Add(particles);
            return particles;
        }
    }
}
