namespace LorroRen.Interfaces
{
    /// <summary>
    /// The interface that defines a Civil entity object
    /// </summary>
    /// <seealso cref="LorroRen.Interfaces.IEntity" />
    public interface ICivilEntity : IEntity
    {
        /// <summary>
        /// Gets or sets the name of the entity
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Gets or sets the description of the entity
        /// </summary>
        string Description { get; set; }
    }
}
