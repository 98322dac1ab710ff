// Stand-in for the game's TaleWorlds.CampaignSystem: only what MagicArrows calls.
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem
{
    public class Hero
    {
        public static Hero MainHero { get; set; }
        public Equipment BattleEquipment = new Equipment();
        /// <summary>
        /// Always set here, but a game hero may have no party.
        /// </summary>
        public MobileParty PartyBelongedTo = new MobileParty();
    }

    public class MobileParty
    {
        public ItemRoster ItemRoster = new ItemRoster();
    }

    public class ItemRosterElement
    {
        public EquipmentElement EquipmentElement;
        public int Amount;
    }

    public class ItemRoster : List<ItemRosterElement>
    {
        public void AddToCounts(ItemObject item, int number, bool removeDepleted)
        {
            ItemRosterElement element = this.FirstOrDefault(e => e.EquipmentElement.Item == item);
            if (element == null)
            {
                element = new ItemRosterElement { EquipmentElement = new EquipmentElement(item) };
                Add(element);
            }
            element.Amount += number;
            if (removeDepleted && element.Amount <= 0) Remove(element);
        }
    }
}
