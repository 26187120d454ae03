namespace Torvitec.Communication
{
    /// <summary>
    /// The UMS message parameter interface.
    /// </summary>
    public interface IUmsMessageParameter
    {
        #region Properties

        /// <summary>
        /// Gets the name.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Gets the value.
        /// </summary>
        object Value { get; set; }

        /// <summary>
        /// Gets the type.
        /// </summary>
        string Type { get; set; }

        /// <summary>
        /// Gets the units.
        /// </summary>
        string Units { get; set; }

        #endregion
    }
}
