using System;


namespace FlexLicense
{
    /// <summary>
    /// Adds no behaviour; both constructors pass their arguments straight to the matching
    /// FlexAppData constructor.
    /// </summary>
    public class PipeNetworkFlexAppData : FlexAppData
    {
        /// <summary>
        /// Constructor for FlexAppData with isBeta
        /// </summary>
        /// <param name="appName"></param>
        /// <param name="featureName"></param>
        public PipeNetworkFlexAppData(string appName, string featureName, bool isBeta = false, DateTime betaExpiration = default(DateTime), string betaVersion = "0.0.0.0") : base(appName, featureName, isBeta, betaExpiration, betaVersion)
        {
           
        }

        /// <summary>
        /// Constructor for FlexAppData with isHotfix
        /// </summary>
        /// <param name="appName"></param>
        /// <param name="featureName"></param>
        public PipeNetworkFlexAppData(string appName, string featureName, bool isHotfix = false, string hotFixVersion = "0.0.0.0") : base(appName, featureName, isHotfix, hotFixVersion)
        {
            
        }
    }
}
