namespace PrideZa.Core.AutoType
{
    /// <summary>
    /// One step of an account's auto-type sequence.
    /// </summary>
    public abstract class AutoTypeCommand
    {
        public CommandType Action { get; set; }
    }
}
