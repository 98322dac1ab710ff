// Stand-in for the game's TaleWorlds.DotNet: only what MagicArrows calls.
using TaleWorlds.Library;

namespace TaleWorlds.DotNet
{
    public struct Mat3
    {
        public Vec3 s, f, u;

        public static Mat3 Identity => new Mat3 { s = new Vec3(1f, 0f), f = new Vec3(0f, 1f), u = new Vec3(0f, 0f, 1f) };
    }

    public struct MatrixFrame
    {
        public Mat3 rotation;
        public Vec3 origin;
    }
}
