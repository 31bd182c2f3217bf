namespace PrideZa.Core
{
    /// <summary>
    /// Allows an object to sit within a recursive tree structure.
    /// </summary>
    public interface INestable
    {
        string ID { get; set; }
        string Name { get; set; }
        /// <summary>
        /// Refers to the ID of the enclosing node in the tree.
        /// </summary>
        string ParentID { get; set; }
        string Icon { get; set; }
    }
}
