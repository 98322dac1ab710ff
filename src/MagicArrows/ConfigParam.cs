/*
 * Settings read from the mod's XML config file: a switch for debug logging, a switch for the
 * particle effect, and the weapon names that turn on the effect.
 */
using System.Xml.Serialization;

namespace MagicArrows
{
    public class ConfigParam
    {

        [XmlElement(ElementName = "DebugOutput")]
        public bool DebugOutput { get; set; }

        [XmlElement(ElementName = "Effect")]
        public bool Effect { get; set; }

        [XmlArray("Weapons")]
        public Weapon[] Weapons = new Weapon[0];
    }

    public class Weapon
    {
        public string BowArrows;

    }
}
