// Stand-in for the game's TaleWorlds.MountAndBlade: only what MagicArrows calls, and what the host needs to set a battle up.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using TaleWorlds.Core;
using TaleWorlds.Engine;
using TaleWorlds.Library;

namespace TaleWorlds.MountAndBlade
{
    public abstract class MBSubModuleBase
    {
        protected virtual void OnSubModuleLoad()
        {
        }

        public virtual void OnMissionBehaviourInitialize(Mission mission)
        {
        }

        // the game's loading of a module: creates the class that its SubModule.xml names and loads it
        public static MBSubModuleBase Load(string subModuleXml)
        {
            XElement entry = XDocument.Load(subModuleXml).Descendants("SubModule").First();
            string dll = entry.Element("DLLName").Attribute("value").Value;
            Type type = Assembly.Load(Path.GetFileNameWithoutExtension(dll)).GetType(entry.Element("SubModuleClassType").Attribute("value").Value, true);
            MBSubModuleBase module = (MBSubModuleBase)Activator.CreateInstance(type);
            module.OnSubModuleLoad();
            return module;
        }
    }

    public abstract class MissionBehaviour
    {
        public virtual void OnMissionTick(float dt)
        {
        }

        public virtual void OnRemoveBehaviour()
        {
        }

        public virtual void OnMissileCollisionReaction(Mission.MissileCollisionReaction collisionReaction, Agent attackerAgent, Agent attachedAgent, sbyte attachedBoneIndex)
        {
        }
    }

    public abstract class MissionLogic : MissionBehaviour
    {
    }

    public class Mission
    {
        public enum MissionTeamAITypeEnum { None, FieldBattle, Siege }

        public enum MissileCollisionReaction { Invalid = -1, Stick }

        public class Missile
        {
        }

        public static Mission Current { get; set; }
        public MissionTeamAITypeEnum MissionTeamAIType;
        public List<MissionBehaviour> MissionBehaviours = new List<MissionBehaviour>();
        public List<Agent> Agents = new List<Agent>();

        public void AddMissionBehaviour(MissionBehaviour behaviour)
        {
            MissionBehaviours.Add(behaviour);
        }

        public IEnumerable<Agent> GetNearbyEnemyAgents(Vec2 center, float radius, Team team)
        {
            return Agents.Where(a => a.Team != team && Math.Sqrt(Math.Pow(a.Position.x - center.x, 2) + Math.Pow(a.Position.y - center.y, 2)) <= radius);
        }
    }

    public class Team
    {
    }

    public struct MissionWeapon
    {
        public ItemObject Item;

        public MissionWeapon(ItemObject item)
        {
            Item = item;
        }

        public bool IsEmpty => Item == null;

        public string GetModifiedItemName() => Item.Name;
    }

    public class AgentVisuals
    {
        private readonly Skeleton _skeleton = new Skeleton();

        public Skeleton GetSkeleton() => _skeleton;
    }

    public class Agent
    {
        public static Agent Main { get; set; }
        public Action OnMainAgentWieldedItemChange;
        public MissionWeapon WieldedWeapon;
        public Vec3 Position, LookDirection;
        public Team Team;
        public int Index;
        public float Health = 100f;
        public AgentVisuals AgentVisuals = new AgentVisuals();

        /// <summary>
        /// The eye is a fixed 1.7 above Position here, while the game takes the eye position from
        /// the agent's skeleton.
        /// </summary>
        public Vec3 GetEyeGlobalPosition() => new Vec3(Position.x, Position.y, Position.z + 1.7f);

        /// <summary>
        /// Here this only lowers Health by InflictedDamage, so health can go below zero with
        /// nothing else happening; the game's RegisterBlow also runs its hit handling, such as the
        /// agent's death.
        /// </summary>
        public void RegisterBlow(Blow blow)
        {
            Health -= blow.InflictedDamage;
        }
    }
}
