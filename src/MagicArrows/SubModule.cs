/*
 * Game sub-module that reads the XML config at load time and, at each mission start, makes sure
 * the player has every configured weapon before adding the mission logic. CheckInventory creates
 * one BowsPiece per configured name and runs three passes over them through
 * Inventory.ProcessBowsPieces. The passes check battle equipment first, then the party's item
 * roster, then the global item list, which adds still-missing items to the roster. Each pass
 * visits only pieces whose GotIt is still false, so an item found by an earlier pass is skipped
 * later.
 */
using System;
using TaleWorlds.MountAndBlade;
using TaleWorlds.Core;
using TaleWorlds.CampaignSystem;
using System.Xml.Serialization;
using TaleWorlds.Library;
using System.IO;
using System.Collections;


namespace MagicArrows
{

    public class SubModule : MBSubModuleBase
    { 

        /// <summary>
        /// Null until OnSubModuleLoad runs. After that it holds either the deserialized settings or
        /// a default instance.
        /// </summary>
        public ConfigParam config;


        protected override void OnSubModuleLoad()
        {
            
            // The first log call here passes the Log folder under the game's base path, which
            // fixes LogHelper's folder for every later call.
            try
            {
                // reading config file
                LogHelper.WriteToFile("Reading Xml params dir:" + BasePath.Name + @"Modules/MagicArrows/Log/", "Magic Bows start", BasePath.Name + @"Modules/MagicArrows/Log/");
                XmlSerializer serializer = new XmlSerializer(typeof(ConfigParam));
                StreamReader reader = new StreamReader(BasePath.Name + @"Modules/MagicArrows/config.xml");
                config = (ConfigParam)serializer.Deserialize(reader);
                reader.Close();
                
                if (config.DebugOutput) LogHelper.WriteToFile("Magic Arrows active", "OnSubModuleLoad","*");
            }
            catch (Exception ex)
            {
                LogHelper.WriteToFile(ex.Message, "General opening error", "*");
                // Any failure while reading or parsing falls back to defaults: debug off, effects
                // off, no weapons. The mod keeps running but matches nothing.
                config = new ConfigParam();
            }
            
        }
 
        public override void OnMissionBehaviourInitialize(Mission mission)
        {
            
            // Runs at every mission start, whatever the mission type, and before the logic is
            // added. The type filter applies only inside the mission logic.
            CheckInventory();

            mission.AddMissionBehaviour(new RicochetsLogic(config));
          
            if (config.DebugOutput) LogHelper.WriteToFile("Enjoy !!", "<< Mission start >>","*");
            
        }


        /// <summary>
        /// Marks the piece as found on the first roster item whose name exactly equals the
        /// configured name.
        /// </summary>
        private void CheckRosterEquip(BowsPiece b)
        {
            // verify player items
            foreach (ItemRosterElement itm in Hero.MainHero.PartyBelongedTo.ItemRoster)
            {
                InvItemInfo info = new InvItemInfo(itm.EquipmentElement.Item.Name.ToString(), itm);
                if (info.name == b.BowArrows)
                {
                    if (config.DebugOutput) LogHelper.WriteToFile("Found : " + b.BowArrows, "Player", "*");
                    b.GotIt = true;
                    break;
                }
            }

        }

        private void CheckBattleEquip(BowsPiece b)
        {
            // check Battle Equipment
            Equipment battleEquipment = Hero.MainHero.BattleEquipment;

            // Only the first five EquipmentIndex values, 0 through 4, are checked. Empty slots are
            // skipped.
            for (int j = 0; j < 5; j++)
            {
                EquipmentElement equippedItem = battleEquipment.GetEquipmentFromSlot((EquipmentIndex)j);

                if (!equippedItem.IsEmpty)
                {
                    if (equippedItem.Item.Name.ToString() == b.BowArrows)
                    {
                        if (config.DebugOutput) LogHelper.WriteToFile("Found : " + b.BowArrows, "Battle equipment", "*"); 

                        b.GotIt = true;
                        break;
                    }

                }

            }
            
        }
        
        

        /// <summary>
        /// Scans every item object. Unlike the other passes it has no break, so if several items
        /// share the configured name, one of each is added.
        /// </summary>
        private void AddWeapons(BowsPiece b)
        {
            
            // load all weapons as list
            AllItemInfo allInv = null;
            foreach (ItemObject itm in ItemObject.All)
            {
                allInv = new AllItemInfo(itm.Name.ToString(), itm);
                if (allInv.name == b.BowArrows)
                {
                    if (config.DebugOutput) LogHelper.WriteToFile(">> " + allInv.name, "Adding new weapon", "*");

                    // Adds a single unit to the party roster.
                    Hero.MainHero.PartyBelongedTo.ItemRoster.AddToCounts(allInv.item, 1, true);
                    InformationManager.DisplayMessage(new InformationMessage(string.Format("Weapon added : " + allInv.name)));
                    b.GotIt = true;
                }
            }

        }


        // check if the magic bow/arrows on the list 
        private void CheckInventory()
        {

            if (config.DebugOutput) LogHelper.WriteToFile(">> Searching for items nb : " + config.Weapons.Length + "<< ", "CheckInventory", "*");

            Inventory activePieces = new Inventory();

            // One piece per configured entry, each starting as not found. A name listed twice
            // gives two pieces, and both can reach the add pass, so the item is added twice.
            for (int i = 0; i < config.Weapons.Length; i++)
            {
                if (config.DebugOutput) LogHelper.WriteToFile("XML Weapon : " + config.Weapons[i].BowArrows + " ", "config weapon", "*");

                activePieces.addReqWeapons(config.Weapons[i].BowArrows, false);
            }
            
            // An exception in any pass is logged and skips the passes after it, but the mission
            // logic is still added afterwards.
            try
            {
                // The add pass must run last, so that it only sees weapons missing from both the
                // equipment and the roster.
                activePieces.ProcessBowsPieces(CheckBattleEquip);                   // verify player battle equipment
                activePieces.ProcessBowsPieces(CheckRosterEquip);                   // verify player items
                activePieces.ProcessBowsPieces(AddWeapons);                         // adding weapons from all items set
            }
            catch (Exception ex)
            {
                LogHelper.WriteToFile(ex.Message, "Erreur inventory", "*");
            }

        }

      

        /// <summary>
        /// classes for item checking
        /// </summary>
        private class InvItemInfo
        {
            public string name;
            public ItemRosterElement item;
            public InvItemInfo(string name, ItemRosterElement item)
            {
                this.name = name; this.item = item;
            }

        }

        private class AllItemInfo
        {
            public string name;
            public ItemObject item;

            public AllItemInfo(string name, ItemObject item)
            {
                this.name = name; this.item = item;
            }

            public override string ToString()
            {
                return this.name;
            }
        }


        /// <summary>
        /// Bows and arrows class
        /// </summary>
        public class BowsPiece
        {
            public string BowArrows { get; set; }
            public bool GotIt { get; set; }

            public BowsPiece(string s, bool b)
            {
                BowArrows = s;
                GotIt = b;
            }
            
        }
        public class Inventory
        {
            /// <summary>
            /// Untyped list whose elements the foreach in ProcessBowsPieces casts to BowsPiece.
            /// </summary>
            private ArrayList BowsSet = new ArrayList();

            public void addReqWeapons(string bowArrows, bool gotIt)
            {
                BowsSet.Add(new BowsPiece(bowArrows, gotIt));
            }
            /// <summary>
            /// Each piece's GotIt is checked just before its callback runs, so a piece marked found
            /// in one pass is skipped by every later pass.
            /// </summary>
            public void ProcessBowsPieces(ProcessBowsPiecesDelegate processBows)
            {
                foreach (BowsPiece pc in BowsSet)
                   if (!pc.GotIt) processBows(pc);
            }
        }

        public delegate void ProcessBowsPiecesDelegate(BowsPiece ap);

    }





}
