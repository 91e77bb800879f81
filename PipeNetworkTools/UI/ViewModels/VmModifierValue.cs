/*
 * Exposes one modifier pair of a label property to the UI and writes a changed value back into
 * that property's Modifiers collection, keeping the pair at its position.
 */
using PipeNetworkTools.Graphics;
using PipeNetworkTools.UI.Views;
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.Localization;
using RaldaTia.Modules;
using LorroRen.Enums;
using LorroRen.Interfaces.Labels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PipeNetworkTools.UI.ViewModels
{
    public class VmModifierValue
    {
        /// <summary>
        /// Local copy of the pair, replaced on each Value change because a KeyValuePair cannot be
        /// altered.
        /// </summary>
        KeyValuePair<LabelStyleModifierType, int> data;
        private IProperty _parentProperty;

        public LabelStyleModifierType Modifier
        {
            get
            {
                return data.Key;
            }
        }
        public int Value
        {
            get
            {
                return data.Value;
            }
            set
            {
                if (data.Value != value)
                {
                    data = new KeyValuePair<LabelStyleModifierType, int>(data.Key, value);

                    // Finds the key's position, removes the key, then rebuilds the collection with
                    // the new pair at that position: [A:1, B:2, C:3] with B set to 5 gives i = 1
                    // and [A:1, B:5, C:3].
                    var i = 0;
                    foreach (var item in _parentProperty.Modifiers)
                    {
                        if(item.Key == data.Key)
                        {
                            _parentProperty.Modifiers.Remove(item.Key);

                            var temp = _parentProperty.Modifiers.ToList<KeyValuePair<LabelStyleModifierType, int>>();
                            _parentProperty.Modifiers.Clear();
                            // The loop runs up to temp.Count inclusive, so a key that was last is
                            // added on the final pass.
                            for (int y = 0; y <= temp.Count; y++)
                            {
                                if (y == i) { _parentProperty.Modifiers.Add(data.Key, data.Value); }
                                if (y < temp.Count) { _parentProperty.Modifiers.Add(temp[y].Key, temp[y].Value); }


                            }



                            // Returns right after the rebuild, so the foreach does not go on over
                            // a collection that was changed under it.
                            return;
                        }
                        i++;

                    }
                }
                }
            }

        /// <summary>
        /// Sets no parent property, so the Value setter needs the other constructor.
        /// </summary>
        public VmModifierValue()
        {
        }
        public VmModifierValue(KeyValuePair<LabelStyleModifierType, int> keyValuePair, ref IProperty parentProperty)
        {
            this.data = keyValuePair;
            _parentProperty = parentProperty;
        }
    }
}
