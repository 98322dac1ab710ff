/*
 * Drives the MagicArrows module through the example host and checks what it does: reading its
 * config, adding listed weapons to the party at mission start, arming on wield, area blows from a
 * hit, particles, and the daily log file. xUnit builds a new instance for each test, so the
 * constructor loads the module again and resets the hero and items every time. It also sends
 * Console output into _shown, so messages shown to the player can be asserted. Most tests start a
 * battle with StartBattle or ArmedBattle and fire events through Program. They then read agent
 * health, particles, the party roster, the captured text or the log.
 */
using System;
using System.IO;
using System.Linq;
using MagicArrows.Example;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;
using Xunit;

namespace MagicArrows.Tests
{
    // one class, so that the tests, which share the module's static state, run one at a time
    public class MagicArrowsTests
    {
        /// <summary>
        /// This is the folder where Program.LoadModule reads SubModule.xml, so config.xml and the
        /// Log folder are found beside it.
        /// </summary>
        private static readonly string ModuleDir = BasePath.Name + "Modules/MagicArrows/";
        /// <summary>
        /// The constructor makes this the process's Console output, and the stubbed
        /// InformationManager.DisplayMessage writes there, so player messages can be asserted as
        /// text.
        /// </summary>
        private readonly StringWriter _shown = new StringWriter();
        private readonly SubModule _module;

        public MagicArrowsTests()
        {
            Console.SetOut(_shown);
            _module = (SubModule)Program.LoadModule();
            Program.SetUpHero();
        }

        /// <summary>
        /// Reads the log whose name carries today's date in yyyy-MM-dd form, so it finds only what
        /// was written on the current day.
        /// </summary>
        private static string Log() => File.ReadAllText(ModuleDir + "Log/" + string.Format("MW_{0:yyyy-MM-dd}.log", DateTime.Now));

        private Mission ArmedBattle(Mission.MissionTeamAITypeEnum type = Mission.MissionTeamAITypeEnum.FieldBattle)
        {
            Mission mission = Program.StartBattle(_module, type);
            // The bow is set directly, without raising OnMainAgentWieldedItemChange. Any arming
            // therefore has to come from the Tick that follows, which sees the Noble Bow already
            // in hand.
            Agent.Main.WieldedWeapon = new MissionWeapon(Program.NobleBow);
            Program.Tick(mission);
            return mission;
        }

        [Fact]
        public void LoadReadsTheShippedConfig()
        {
            Assert.True(_module.config.DebugOutput);
            Assert.True(_module.config.Effect);
            // Assert.Equal compares the two sequences element by element, so the config must list
            // the weapons in this order.
            Assert.Equal(new[] { "Noble Bow", "Bodkin Arrows" }, _module.config.Weapons.Select(w => w.BowArrows));
        }

        private static SubModule LoadWithConfig(string text)
        {
            // The shipped config is read first and written back in finally, so later tests see it
            // again even when loading throws.
            string config = File.ReadAllText(ModuleDir + "config.xml");
            try
            {
                File.WriteAllText(ModuleDir + "config.xml", text);
                return (SubModule)Program.LoadModule();
            }
            finally
            {
                File.WriteAllText(ModuleDir + "config.xml", config);
            }
        }

        [Fact]
        public void UnreadableConfigIsLoggedAsGeneralOpeningError()
        {
            // An unclosed root element cannot be parsed as XML.
            LoadWithConfig("<ConfigParam>");
            Assert.Contains(" ON General opening error] : ", Log());
        }

        [Theory]
        [InlineData("<ConfigParam>")]
        [InlineData("<ConfigParam />")]
        public void MissionStartsWithNoMagicWhenTheConfigListsNoWeapons(string text)
        {
            // The first input cannot be parsed and the second parses to an empty root. Either way
            // no weapon is listed, so neither the weapon-added message nor the activation message
            // may appear.
            Mission mission = Program.StartBattle(LoadWithConfig(text), Mission.MissionTeamAITypeEnum.FieldBattle);
            Program.Tick(mission);
            Program.Wield(Program.NobleBow);

            Assert.DoesNotContain("Weapon added", _shown.ToString());
            Assert.DoesNotContain("Magic Bow Activated", _shown.ToString());
        }

        [Fact]
        public void MissionStartAddsOnlyTheMissingWeapon()
        {
            Program.StartBattle(_module, Mission.MissionTeamAITypeEnum.FieldBattle);

            ItemRoster roster = Hero.MainHero.PartyBelongedTo.ItemRoster;
            // The Noble Bow was missing and is added once. The Bodkin Arrows were already there
            // with Amount 1 and stay at 1, and Single also proves neither item has a duplicate
            // entry.
            Assert.Equal(1, roster.Single(e => e.EquipmentElement.Item == Program.NobleBow).Amount);
            Assert.Equal(1, roster.Single(e => e.EquipmentElement.Item == Program.BodkinArrows).Amount);
            Assert.Contains("Weapon added : Noble Bow", _shown.ToString());
        }

        [Fact]
        public void WeaponInBattleEquipmentIsNotAdded()
        {
            // A listed weapon in any BattleEquipment slot, here the last weapon slot, must keep it
            // out of the roster.
            Hero.MainHero.BattleEquipment[EquipmentIndex.Weapon4] = new EquipmentElement(Program.NobleBow);
            Program.StartBattle(_module, Mission.MissionTeamAITypeEnum.Siege);

            Assert.DoesNotContain(Hero.MainHero.PartyBelongedTo.ItemRoster, e => e.EquipmentElement.Item == Program.NobleBow);
        }

        [Fact]
        public void WieldingAListedWeaponInABattleArmsTheBow()
        {
            Mission mission = Program.StartBattle(_module, Mission.MissionTeamAITypeEnum.FieldBattle);
            Program.Tick(mission);
            // Ticking with the unlisted Hunting Bow in hand must not arm anything.
            Assert.DoesNotContain("Magic Bow Activated", _shown.ToString());
            Program.Wield(Program.NobleBow);
            Program.Hit(mission, Agent.Main, mission.Agents[3]);

            // The mission type is printed by its enum name, and the double space is part of the
            // expected text.
            Assert.Contains("Magic Bow Activated - Mission :  FieldBattle", _shown.ToString());
            // One magic blow takes 25 of the agent's 100 health.
            Assert.Equal(75f, mission.Agents[3].Health);
        }

        [Fact]
        public void MissionThatIsNoBattleHooksNothing()
        {
            ArmedBattle(Mission.MissionTeamAITypeEnum.None);

            // With MissionTeamAIType None the module never subscribes to the wield event, so it
            // stays null.
            Assert.Null(Agent.Main.OnMainAgentWieldedItemChange);
            Assert.DoesNotContain("Magic Bow Activated", _shown.ToString());
        }

        [Fact]
        public void MagicHitStrikesUpToSixEnemiesWithin8mOfTheHitAgent()
        {
            Mission mission = ArmedBattle();
            Program.Hit(mission, Agent.Main, mission.Agents[3]);

            // Only agents that lost exactly 25 health count as struck. Agent 3 is at x = 10 and
            // enemies stand every metre up to x = 17, so all eight are within 8 m. Only the first
            // six, agents 3 to 8, may be hit, and agent 0, the far enemy 1 and the ally 2 must not
            // be.
            Agent[] struck = mission.Agents.Where(a => a.Health == 75f).ToArray();
            Assert.Equal(mission.Agents.Skip(3).Take(6), struck);
            Assert.All(mission.Agents.Except(struck), a => Assert.Equal(100f, a.Health));
            // Each struck agent must carry exactly one particle system named invoker, on the bone
            // index set through HumanMonster in StartBattle.
            Assert.All(struck, a => Assert.Equal(13, a.AgentVisuals.GetSkeleton().Particles.Single(p => p.Name == "invoker").BoneIndex));
        }

        [Fact]
        public void MagicHitWithEffectOffLightsNoParticles()
        {
            // The module reads this same config object, so changing it here takes effect in the
            // battle that follows.
            _module.config.Effect = false;
            Mission mission = ArmedBattle();
            Program.Hit(mission, Agent.Main, mission.Agents[3]);

            Assert.Equal(75f, mission.Agents[3].Health);
            // Damage still lands, and only the particles are left out.
            Assert.All(mission.Agents, a => Assert.Empty(a.AgentVisuals.GetSkeleton().Particles));
        }

        [Theory]
        [InlineData("disarmed")]
        [InlineData("other shooter")]
        [InlineData("invalid reaction")]
        public void NoMagicBlowsOutsideAnArmedHitOfTheMainAgent(string what)
        {
            Mission mission = ArmedBattle();
            // Switching to the unlisted Hunting Bow raises the wield event, which must disarm the
            // bow.
            if (what == "disarmed") Program.Wield(Program.HuntingBow);
            Agent shooter = what == "other shooter" ? mission.Agents[2] : Agent.Main;
            Program.Hit(mission, shooter, mission.Agents[3], what == "invalid reaction" ? Mission.MissileCollisionReaction.Invalid : Mission.MissileCollisionReaction.Stick);

            // All three cases must leave every agent at full health, the hit target included.
            Assert.All(mission.Agents, a => Assert.Equal(100f, a.Health));
        }

        [Fact]
        public void MissionEndIsLogged()
        {
            // Deleting the log folder first makes the mission-end line the last text in the file,
            // which the pattern anchors with $.
            Directory.Delete(ModuleDir + "Log", true);
            Mission mission = ArmedBattle();
            Program.EndMission(mission);

            // The brackets may hold any text before " ON OnRemoveBehaviour", and \r?\n accepts
            // either line ending.
            Assert.Matches(@"\[[^\]]+ ON OnRemoveBehaviour\] : -- Mission ended --\r?\n$", Log());
        }
    }
}
