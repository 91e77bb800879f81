using System.Collections.Generic;

namespace LorroRen.Interfaces
{
    /// <summary>
    /// The Registered Application Data object interface
    /// </summary>
    public interface IRegAppData
    {
        /// <summary>
        /// Gets or sets the name of the registered application.
        /// </summary>
        string RegAppName { get; set; }

        /// <summary>
        /// Gets or sets the values of the XData listing.
        /// </summary>
        List<object> Values { get; set; }
    }
}
