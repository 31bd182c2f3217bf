/*
 * Holds the options for generating a password: which character classes to include, any extra
 * characters, a mask and a target length.
 */
using System.Collections.Generic;

namespace PrideZa.Core
{
    public class PasswordCreationArgs
    {
        public bool UpperCase { get; set; }
        public bool LowerCase { get; set; }
        public bool Digits { get; set; }
        public bool Brackets { get; set; }
        public bool SpecialCharacters { get; set; }
        public bool ExtendedAscii { get; set; }

        public List<char> ExtraCharacters { get; set; }

        public string PasswordMask { get; set; }
        public int Length { get; set; }

        public PasswordCreationArgs()
        {
            // The extra-character list starts empty rather than null, so callers can add to it
            // right away.
            ExtraCharacters = new List<char>();
        }
    }

}
