// Does the game's part: loads MagicArrows as the game does, starts a field battle and sends it the game's events.
using System;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;

namespace MagicArrows.Example
{
    /// <summary>
    /// Plays the game's side. Each public method stands for one game event, and the module's
    /// behaviours see only what these calls put in the statics Game.Current, Mission.Current,
    /// Hero.MainHero and Agent.Main.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// ItemRoster.AddToCounts matches items by reference, so each item must stay this one
        /// shared object and not a new one with the same Name.
        /// </summary>
        public static readonly ItemObject NobleBow = new ItemObject { Name = "Noble Bow" };
        public static readonly ItemObject BodkinArrows = new ItemObject { Name = "Bodkin Arrows" };
        public static readonly ItemObject HuntingBow = new ItemObject { Name = "Hunting Bow" };

        /// <summary>
        /// BasePath.Name is the running program's folder, so SubModule.xml must sit under
        /// Modules/MagicArrows beside the executable.
        /// </summary>
        public static MBSubModuleBase LoadModule()
        {
            return MBSubModuleBase.Load(BasePath.Name + "Modules/MagicArrows/SubModule.xml");
        }

        // the game's items, and a main hero with the Hunting Bow equipped and the Bodkin Arrows in the party
        public static void SetUpHero()
        {
            // The list and the hero are replaced, not appended to, so every call starts from the
            // same state; the tests call this once per test.
            ItemObject.All = new[] { NobleBow, BodkinArrows, HuntingBow }.ToList();
            Hero.MainHero = new Hero();
            Hero.MainHero.BattleEquipment[EquipmentIndex.Weapon0] = new EquipmentElement(HuntingBow);
            // The roster starts with one Bodkin Arrows and no Noble Bow, so adding missing listed
            // weapons at mission start should add only the bow.
            Hero.MainHero.PartyBelongedTo.ItemRoster.AddToCounts(BodkinArrows, 1, true);
        }

        // agents: 0 the main one, 1 an enemy far off, 2 an ally, 3 to 10 enemies in a row within reach of agent 3
        public static Mission StartBattle(MBSubModuleBase module, Mission.MissionTeamAITypeEnum type)
        {
            // The tests expect bone index 13 on the struck agents' particles, which matches this
            // value.
            Game.Current = new Game { HumanMonster = new Monster { ThoraxLookDirectionBoneIndex = 13 } };
            Mission.Current = new Mission { MissionTeamAIType = type };
            // This runs after Mission.Current is set but before any agent is added, so behaviours
            // added here see an empty agent list.
            module.OnMissionBehaviourInitialize(Mission.Current);
            Team player = new Team(), enemy = new Team();
            AddAgent(player, 0f, 0f);
            AddAgent(enemy, 40f, 0f);
            AddAgent(player, 11f, 2f);
            // Agents 3 to 10 stand at x = 10 to 17 on y = 0, all within 8 m of agent 3. Agent 1 at
            // x = 40 is 30 m away, and the ally at (11, 2) is about 2.2 m from agent 3.
            for (int i = 0; i < 8; i++) AddAgent(enemy, 10f + i, 0f);
            // Agent 0 was added first, so the agent at Index 0 is the player.
            Agent.Main = Mission.Current.Agents[0];
            // The Hunting Bow is not in the shipped config's list, so the battle starts unarmed
            // until Wield switches to a listed weapon.
            Agent.Main.WieldedWeapon = new MissionWeapon(HuntingBow);
            return Mission.Current;
        }

        private static void AddAgent(Team team, float x, float y)
        {
            Mission.Current.Agents.Add(new Agent { Team = team, Position = new Vec3(x, y), Index = Mission.Current.Agents.Count });
        }

        public static void Tick(Mission mission)
        {
            // Gives every behaviour one frame of 16 ms, in the order the behaviours were added.
            foreach (MissionBehaviour behaviour in mission.MissionBehaviours) behaviour.OnMissionTick(0.016f);
        }

        public static void Wield(ItemObject item)
        {
            Agent.Main.WieldedWeapon = new MissionWeapon(item);
            // The event is null until a behaviour hooks it, and in that case only the weapon
            // changes.
            Agent.Main.OnMainAgentWieldedItemChange?.Invoke();
        }

        public static void Hit(Mission mission, Agent shooter, Agent target, Mission.MissileCollisionReaction reaction = Mission.MissileCollisionReaction.Stick)
        {
            // Bone index 0 is passed for every hit, and target is the agent the missile stuck in.
            foreach (MissionBehaviour behaviour in mission.MissionBehaviours) behaviour.OnMissileCollisionReaction(reaction, shooter, target, 0);
        }

        public static void EndMission(Mission mission)
        {
            foreach (MissionBehaviour behaviour in mission.MissionBehaviours) behaviour.OnRemoveBehaviour();
        }

        public static void Main()
        {
            MBSubModuleBase module = LoadModule();
            SetUpHero();
            Mission mission = StartBattle(module, Mission.MissionTeamAITypeEnum.FieldBattle);
            Tick(mission);
            Wield(NobleBow);
            // Agent 3 is hit, so the printed health shows which enemies near it were struck as
            // well.
            Hit(mission, Agent.Main, mission.Agents[3]);
            foreach (Agent agent in mission.Agents)
            {
                Console.WriteLine("Agent {0} at ({1}, {2}): health {3}, particles: {4}", agent.Index, agent.Position.x, agent.Position.y, agent.Health,
                    string.Join(", ", agent.AgentVisuals.GetSkeleton().Particles.Select(p => p.Name + " on bone " + p.BoneIndex)));
            }
            EndMission(mission);
        }
    }
}
