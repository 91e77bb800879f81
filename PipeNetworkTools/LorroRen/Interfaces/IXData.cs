using System.Collections.Generic;

namespace LorroRen.Interfaces
{
    /// <summary>
    /// The Extended Data Object interface
    /// </summary>
    public interface IXData
    {
        /// <summary>
        /// Gets or sets the application data.
        /// </summary>
        List<IRegAppData> AppData { get; set; }

        /// <summary>
        /// Gets the specific application data.
        /// </summary>
        /// <param name="appId">The application identifier.</param>
        IRegAppData GetAppData(string appId);

        /// <summary>
        /// Adds the application data.
        /// </summary>
        /// <param name="appId">The application identifier.</param>
        /// <param name="data">The data.</param>
        void AddAppData(string appId, List<object> data);

        /// <summary>
        /// Removes the application data.
        /// </summary>
        /// <param name="appId">The application identifier.</param>
        void RemoveAppData(string appId);
    }
}
