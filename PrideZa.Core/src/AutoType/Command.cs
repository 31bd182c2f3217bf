/*
 * Defines the kinds of auto-type commands and the mouse buttons, which carry fixed numeric values.
 */
namespace PrideZa.Core.AutoType
{
    public enum CommandType
    {
        Keys,
        MouseClick,
        MouseUp,
        MouseDown,
        Wait
    }

    public enum AutoTypeMouseButton
    {
        Left = 2,
        Right = 8,
        Middle = 32
    };
}
