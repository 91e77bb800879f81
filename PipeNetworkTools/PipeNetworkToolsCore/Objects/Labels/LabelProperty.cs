using LorroRen.Enums;
using LorroRen.Interfaces.Labels;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace PipeNetworkToolsCore.Objects.Labels
{
    /// <summary>
    /// A property a label content can name, with the modifiers of one use of it.
    /// </summary>
    public class LabelProperty : IProperty
    {
        public LabelProperty(string name)
        {
            Name = name;
            Value = name;
            Code = "<[" + name + "]>";
        }

        public string Code { get; private set; }

        public string Value { get; }

        public string Name { get; }

        public Dictionary<LabelStyleModifierType, int> Modifiers { get; } = new Dictionary<LabelStyleModifierType, int>();

        /// <summary>
        /// Takes the modifiers of a code such as "Counter(P0|CU)": Pn gives the precision, CU
        /// capitals.
        /// </summary>
        public void UpdateValues(string propertyCode)
        {
            Modifiers.Clear();
            var match = Regex.Match(propertyCode ?? "", @"\((?<mods>[^\)]*)\)");
            foreach (var modifier in match.Groups["mods"].Value.Split('|'))
            {
                if (Regex.IsMatch(modifier, @"^P\d+$"))
                    Modifiers[LabelStyleModifierType.Precision] = int.Parse(modifier.Substring(1));
                else if (modifier == "CU")
                    Modifiers[LabelStyleModifierType.Capitalization] = 1;
            }
            Code = "<[" + Name + (match.Success ? match.Value : "") + "]>";
        }
    }
}
