using LorroRen.Interfaces.Collections;
using System;

namespace LorroRen.Interfaces.Styles
{
    public interface ICrossingLabelStyle : ILabelStyle, ICollectible, ICloneable
    {
        new long ID { get; set; }

        new string Name { get; set; }

        new string Description { get; set; }
    }
}
