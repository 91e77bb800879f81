/*
 * Joins the label-style, collectible and cloneable contracts; Name is redeclared as settable.
 */
using LorroRen.Interfaces.Collections;
using System;

namespace LorroRen.Interfaces.Styles
{
    public interface ICrossingLabelStyle : ILabelStyle, ICollectible, ICloneable
    {
        new string Name { get; set; }
    }
}
