namespace PrideZa
{
    /// <summary>
    /// FirstRun and Language also exist as per-user settings under the same names.
    /// </summary>
    public interface IUIConfiguration
    {
        bool FirstRun { get; set; }
        string Language { get; set; }
    }
}
