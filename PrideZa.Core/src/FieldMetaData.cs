/*
 * Bit flags that mark a field as a password, URL or phone number; they can be combined.
 */
using System;

namespace PrideZa.Core
{
    [Flags]
    public enum FieldMetaData
    {
        None = 0x00,
        Password = 0x01,
        Url = 0x02,
        Phone = 0x04,
    }
}
