namespace PrideZa.DAL
{
    /// <summary>
    /// Holds the provider the data layer currently uses.
    /// </summary>
    public interface IDalConfiguration
    {
        /// <summary>
        /// Database provider
        /// </summary>
        IDbProvider Provider { get; set; }
    }
}
