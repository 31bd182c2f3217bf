/*
 * Supplies the language that CoreConfigurationManager.Configure copies into its static property.
 */
namespace PrideZa.Core
{
    public interface ICoreConfiguration
    {
        string Language { get; set; }
    }
}
