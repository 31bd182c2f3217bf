using System;
using System.Xml.Linq;

namespace PrideZa.Core
{
    public interface IAccount : INestable, IFieldContainer
    {
        ITemplate Template { get; set; }

        DateTime Created { get; set; }

        DateTime Modified { get; set; }

        string Notes { get; set; }

        AutoType.AutoTypeConfiguration AutoTypeConfig { get; set; }

        /// <summary>
        /// Derives the template from an account.  
        /// 
        /// The returned template is a new template configured so that each
        /// field corresponds to each field in the original.  Changes to the
        /// derived template won't persist to the original account.
        /// </summary>
        /// <returns></returns>
        ITemplate DeriveTemplate();

        /// <summary>
        /// Takes a snapshot of the current state of the account and
        /// returns it as an XElement.  Any changes to the account
        /// won't be reflected in the snapshot.
        /// </summary>
        /// <returns>An XElement representation of this account</returns>
        XElement ToXElement();

        /// <summary>
        /// Makes a copy of this account object.  Changes to the original account
        /// object won't be reflected in the clone.
        /// </summary>
        /// <returns>
        /// A snapshot of the original account
        /// </returns>
        IAccount Clone();
    }
}
