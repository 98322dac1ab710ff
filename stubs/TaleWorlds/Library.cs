// Stand-in for the game's TaleWorlds.Library: only what MagicArrows calls.
using System;

namespace TaleWorlds.Library
{
    public struct Vec2
    {
        public float x, y;

        public Vec2(float x, float y)
        {
            this.x = x; this.y = y;
        }
    }

    public struct Vec3
    {
        public float x, y, z, w;

        public Vec3(float x, float y, float z = 0f, float w = -1f)
        {
            this.x = x; this.y = y; this.z = z; this.w = w;
        }

        public Vec2 AsVec2 => new Vec2(x, y);
    }

    public class InformationMessage
    {
        public string Information;

        public InformationMessage(string information)
        {
            Information = information;
        }
    }

    public static class InformationManager
    {
        /// <summary>
        /// Writes to the console here, whereas the game shows the message in its on-screen message
        /// list.
        /// </summary>
        public static void DisplayMessage(InformationMessage message)
        {
            Console.WriteLine(message.Information);
        }
    }

    public static class BasePath
    {
        // the game's folder; here the running program's own
        public static string Name => AppContext.BaseDirectory.TrimEnd('/', '\\') + "/";
    }
}
