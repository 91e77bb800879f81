using System;

namespace LorroRen.Interfaces.Styles
{
    public interface ICrossingLabelStyle : ILabelStyle, ICloneable
    {
    }
}
