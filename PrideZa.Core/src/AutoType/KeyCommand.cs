/*
 * A key-sending auto-type command whose text renders as a single "{Keys:...}" line, or as nothing
 * when the text is empty.
 */
using System;

namespace PrideZa.Core.AutoType
{
    public class KeyCommand : AutoTypeCommand
    {
        public String Keys { get; set; }

        public KeyCommand()
        {
            this.Action = CommandType.Keys;
            this.Keys = string.Empty;
        }

        public override String ToString()
        {
            return (Keys.Length > 0 ? string.Format("{{Keys:{0}}}\n", this.Keys) : "");
        }
    }
}
