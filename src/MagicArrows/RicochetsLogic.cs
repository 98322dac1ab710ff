/*
 * Adds a mission behaviour for field battles and sieges. It watches the player's wielded weapon,
 * and when the weapon's name matches a configured entry, the player's missile hits also strike
 * nearby enemies. OnMissionTick runs a one-time setup once the player agent exists: it subscribes
 * to wield changes and checks the weapon already held. GetWeaponStatus sets _magicArrowEnabled,
 * and OnMissileCollisionReaction reads that flag to decide whether to give up to six enemies near
 * the hit agent an extra 25-damage blow, each with an optional particle effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.MountAndBlade;
using TaleWorlds.Library;
using TaleWorlds.Core;
using TaleWorlds.Engine;
using TaleWorlds.DotNet;


namespace MagicArrows
{
    internal class RicochetsLogic : MissionLogic
    {
        private readonly ConfigParam config;


        /// <summary>
        /// Guards Initialize so that the wield-change handler is subscribed only once for each
        /// instance.
        /// </summary>
        private bool _initialized = false;
        private Dictionary<Mission.Missile, ParticleSystem> _missileParticles = new Dictionary<Mission.Missile, ParticleSystem>();

        /// <summary>
        /// Written by GetWeaponStatus and read on every missile collision.
        /// </summary>
        private bool _magicArrowEnabled = false;

        public RicochetsLogic(ConfigParam config)
        {
            this.config = config;
        }



        /// <summary>
        /// Initialize weapon actions
        /// </summary>
        public void Initialize()
        {
            if (config.DebugOutput) LogHelper.WriteToFile("Mission Initialized", "Ricochets", "*");
            Agent.Main.OnMainAgentWieldedItemChange += OnMainAgentWieldedItemChange;
            _initialized = true;
        }

        public override void OnRemoveBehaviour()
        {
            LogHelper.WriteToFile("-- Mission ended --", "OnRemoveBehaviour", "*");
            base.OnRemoveBehaviour();
        }

        public void OnMainAgentWieldedItemChange()
        {
            try
            {
                if (config.DebugOutput) LogHelper.WriteToFile("in OnMainAgentWieldedItemChange", "OnMainAgentWieldedItemChange", "*");
                GetWeaponStatus();

            }
            catch (Exception ex)
            {
                LogHelper.WriteToFile(ex.Message, "MissionTick", "*");
            }
        }

        /// <summary>
        /// Check if the wieled weapon is on Magic Arrow's list
        /// </summary>
        public void GetWeaponStatus()
        {
            // get current weapon
             if (!Agent.Main.WieldedWeapon.IsEmpty)
             {
                  // get weapon name
                  string weaponName = Agent.Main.WieldedWeapon.GetModifiedItemName().ToString();
                  // If the player's hands are empty, this block is skipped entirely, so
                  // _magicArrowEnabled keeps its previous value. The match uses the item's
                  // modified display name.
                  int idx = CheckWieldedWeapon(weaponName);
                  if (idx > -1) 
                  {
                    InformationManager.DisplayMessage(new InformationMessage(string.Format("Magic Bow Activated - Mission :  {0}", Mission.Current.MissionTeamAIType)));
                    _magicArrowEnabled = true;
                  }
                  else
                  _magicArrowEnabled = false;
             }
        }

        /// <summary>
        /// Scans the list in order with an exact, case-sensitive string comparison. Duplicate names
        /// resolve to the earliest index, and an empty Weapons array returns -1.
        /// </summary>
        public int CheckWieldedWeapon(string weaponName)
        {
            int searchIndex = -1;
            
            for (int k = 0; k < config.Weapons.Length; k++)
            {
                if (weaponName == config.Weapons[k].BowArrows)
                {
                    searchIndex = k;
                    break;
                }
            }
            
            return searchIndex;

        }

        public override void OnMissionTick(float dt)
        {
            // Only field battles and sieges qualify. Any other mission type returns here, before
            // setup, so the wield handler is never attached there.
            var activeBattle = (Mission.Current.MissionTeamAIType == Mission.MissionTeamAITypeEnum.FieldBattle || Mission.Current.MissionTeamAIType == Mission.MissionTeamAITypeEnum.Siege);
            if (!activeBattle) return;

            // Setup waits until the player agent has spawned. The GetWeaponStatus call right after
            // it covers a weapon already in hand before any wield-change event fires.
            if (!_initialized && Mission.Current != null && Agent.Main != null)
            {
                Initialize();
                GetWeaponStatus();
            }
        }

        public override void OnMissileCollisionReaction(Mission.MissileCollisionReaction collisionReaction, Agent attackerAgent, Agent attachedAgent, sbyte attachedBoneIndex)
        {
            base.OnMissileCollisionReaction(collisionReaction, attackerAgent, attachedAgent, attachedBoneIndex);
            try
            {
                // check player as attacker and active bow
                if (attackerAgent == Agent.Main)
                {
                    // Extra damage needs all four conditions: the player fired, a matching weapon
                    // is wielded, the collision reaction is valid, and an agent was hit. A
                    // collision with no attached agent does nothing.
                    if (_magicArrowEnabled)
                    {
                        // check something was hitted
                        if (collisionReaction != Mission.MissileCollisionReaction.Invalid && attachedAgent != null)
                        {
                            // search for enemies in area, up to 6
                            int counter = 0;
                            // Collects enemies of the attacker's team within radius 8 of the hit
                            // agent's ground position, so the hit agent itself can be among them
                            // if it is an enemy.
                            foreach (Agent enemy in Mission.Current.GetNearbyEnemyAgents(attachedAgent.Position.AsVec2, 8f, attackerAgent.Team))
                            {
                                // The counter is raised before the check, so the seventh agent
                                // triggers the break. With 10 nearby enemies, for example, agents
                                // 1 to 6 each get a blow and the rest get none.
                                counter++;
                                if (counter > 6)
                                {
                                    break;
                                }
                               
                                    // A fresh blow is built for each enemy, so every victim takes
                                    // its own 25 damage.
                                    Blow blow = this.CreateBlow(attackerAgent, 25f);

                                    enemy.RegisterBlow(blow);
                                
                                    // The particle is attached only when effects are enabled in
                                    // the config and the agent has a skeleton.
                                    Skeleton skeleton = enemy.AgentVisuals.GetSkeleton();
                                    if (skeleton != null && config.Effect)
                                    {

                                        // An identity rotation at the zero origin places the
                                        // effect exactly on the thorax look-direction bone.
                                        MatrixFrame local = new MatrixFrame
                                        {
                                            rotation = Mat3.Identity,
                                            origin = new Vec3(0.0f, 0.0f, 0.0f, -1f)
                                        };

                                        ParticleSystem.CreateParticleSystemAttachedToBone("invoker", skeleton, Game.Current.HumanMonster.ThoraxLookDirectionBoneIndex, ref local);
                                    
                                }
                                
                            }

                        }
                    }
                }


            } catch (Exception ex)
            {
                // Logging the exception here keeps a failed hit from propagating out of the
                // collision callback.
                LogHelper.WriteToFile(ex.Message, "OnAgentShootMissile error", "*");
            }
        }



        /// <summary>
        /// Builds a blow whose damage is already filled in: DamageCalculated is set, armor absorbs
        /// nothing and there is no stun. It starts at the attacker's eyes and points along the look
        /// direction. The float damage is truncated to int, so 25f becomes 25.
        /// </summary>
        private Blow CreateBlow(Agent attacker, float damage)
        {
            Blow blow = new Blow(attacker.Index)
            {
                VictimBodyPart = BoneBodyPartType.Chest,
                AttackType = AgentAttackType.Standard,
                WeaponRecord = new BlowWeaponRecord
                {
                    WeaponFlags = (WeaponFlags)25769803904
                },
                NoIgnore = false,
                AttackerStunPeriod = 0.0f,
                DefenderStunPeriod = 0.0f,
                BlowFlag = BlowFlags.CrushThrough,
                Position = attacker.GetEyeGlobalPosition(),
                BoneIndex = 0,
                Direction = attacker.LookDirection,
                BaseMagnitude = 1f,
                MovementSpeedDamageModifier = 1f,
                InflictedDamage = (int)damage,
                SelfInflictedDamage = 0,
                AbsorbedByArmor = 0.0f,
                DamageCalculated = true
            };
            // MissileRecord is filled in after construction and marked valid. Its start is the
            // attacker's position and its current position is the blow's eye-level point, so the
            // blow carries missile data.
            blow.MissileRecord.IsValid = true;
            blow.MissileRecord.CurrentPosition = blow.Position;
            blow.MissileRecord.MissileItemKind = 268436680;
            blow.MissileRecord.StartingPosition = attacker.Position;
            
             blow.MissileRecord.WeaponFlags = (WeaponFlags)570466306;  

            // These are set after the initializer, with pierce damage delivered as a thrust.
            blow.StrikeType = StrikeType.Thrust;
            blow.DamageType = DamageTypes.Pierce;
            
            return blow;
        }
    }
}
