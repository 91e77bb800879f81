using LorroRen.Interfaces.Styles;

namespace LorroRen.Interfaces
{
    /// <summary>
    /// The Feature Line object interface
    /// </summary>
    public interface IFeatureLine : ICivilEntity
    {
        /// <summary>
        /// Gets the site to which the feature line belongs.
        /// </summary>
        ISite Site { get; }

        /// <summary>
        /// Gets or sets the style of the feature line.
        /// </summary>
        IFeatureLineStyle Style { get; set; }
    }
}
