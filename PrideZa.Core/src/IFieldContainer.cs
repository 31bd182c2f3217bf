/*
 * Exposes a replaceable list of fields, used by accounts and templates alike.
 */
using System.Collections.Generic;

namespace PrideZa.Core
{
    public interface IFieldContainer
    {
        IList<IField> Fields { get; set; } 
    }
}
