namespace PrideZa.DAL
{
    /// <summary>
    /// A source whose whole contents can be read at once, such as a vault or an import file.
    /// </summary>
    public interface IReadOnlyDatabase
    {
        DatabaseContents ReadDatabase();
    }
}
