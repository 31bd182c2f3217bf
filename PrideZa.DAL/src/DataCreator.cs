/*
 * Seeds the data provider with sample content: five nested groups, an optional set of default
 * record templates, and eight sample accounts filled from those templates. AddDummyData builds the
 * groups and hands them to DalConfigurationManager.Provider. It then optionally runs AddTemplates,
 * reads the provider's templates, appends a freshly built set from GetTemplates, and picks one
 * template per sample by display name. CreateAccount turns a template and a list of strings into
 * an account by pairing the values with the template's fields in sort order. Each provider call
 * sits in its own try block, so a failed step is logged and later steps still run.
 */
using System.Collections.Generic;
using System.Linq;
using PrideZa.Core;

namespace PrideZa.DAL
{
    /// <summary>
    /// Holds only static members and keeps no state between calls. Each public entry point creates
    /// its own console logger and works through the provider exposed by DalConfigurationManager.
    /// </summary>
    public class DataCreator
    {
        /// <summary>
        /// Seeds groups, templates and accounts in one call. Callers that only want groups and
        /// accounts use the overload with false, which skips the AddTemplates step.
        /// </summary>
        public static void AddDummyData()
        {
            // Passing true means the default templates are handed to the provider before the
            // sample accounts are built and looked up.
            AddDummyData(true);
        }

        /// <summary>
        /// Runs three steps in a fixed order: groups, then templates when includeTemplates is true,
        /// then accounts. The accounts need this order because their ParentID values refer to the
        /// group IDs declared below, and each account carries a template picked from the combined
        /// list. Only the provider calls are guarded. The template lookups are not, so a name with
        /// no match ends the method with an exception before any account is handed to the provider.
        /// </summary>
        public static void AddDummyData(bool includeTemplates)
        {
            // One logger serves both guarded provider calls in this method, so group and account
            // errors end up in the same console output.
            ILogProvider log = new ConsoleLogger();

            // Group IDs are fixed strings because the sample accounts point at them through
            // ParentID, and a changed ID here must be changed there too. The tree has "__samp1" at
            // the top with "__samp2" and "__samp3" beneath it, plus "__samp4" and "__samp5" as
            // further top-level groups.
            var defaultGroups = new[]
                                    {
                                        new GroupBase
                                            {
                                                // The three groups without a ParentID all carry
                                                // SortIndex 0. The two children of "__samp1" carry 0
                                                // and 1, so the indices only tell siblings under
                                                // that parent apart.
                                                ID = "__samp1",
                                                Name = "Accounts",
                                                SortIndex = 0
                                            },
                                        new GroupBase
                                            {
                                                ID = "__samp2",
                                                Name = "Credit Cards",
                                                SortIndex = 0,
                                                ParentID = "__samp1"
                                            },
                                        new GroupBase
                                            {
                                                ID = "__samp3",
                                                Name = "Bank Accounts",
                                                SortIndex = 1,
                                                ParentID = "__samp1"
                                            },
                                        new GroupBase
                                            {
                                                ID = "__samp4",
                                                Name = "Contacts",
                                                SortIndex = 0
                                            },
                                        new GroupBase
                                            {
                                                ID = "__samp5",
                                                Name = "Misc",
                                                SortIndex = 0
                                            },
                                    };

            // A failure while adding groups is only logged. The method still goes on to templates
            // and accounts, so accounts can reach the provider with ParentID values whose groups
            // were never stored.
            try
            {
                // The whole array goes to the provider in one call together with the logger. How
                // the five groups are written, and what happens to IDs that already exist, is
                // decided by the provider.
                DalConfigurationManager.Provider.AddGroups(defaultGroups, log);
            }
            catch (System.Exception ex)
            {
                // Only the exception message is kept, not its type or stack trace. Every error
                // path in this class passes true as the second argument to Log.
                log.Log(string.Format("Error adding default groups: {0}", ex.Message), true);
            }

            // When true, the templates from GetTemplates go to the provider first, before the
            // lookup list below is read back from the provider.
            if (includeTemplates)
                AddTemplates();

            // The provider's current templates form the front of the search list. On any run where
            // the provider already returns templates, those entries are checked before the fresh
            // copies appended next.
            var templates = DalConfigurationManager.Provider.GetTemplates();
            // AddRange extends the collection returned by the provider in place with a newly built
            // set, so each lookup below can still find a match when the provider returns no
            // templates. Because First takes the earliest match, a provider template with the same
            // name wins over the fresh copy. The account then carries that provider object rather
            // than the one built here.
            templates.AddRange(GetTemplates());

            // Builds eight sample accounts. Each CreateAccount call gets a template found by name,
            // a display name, a group ID from the array above, an icon key, and values listed in
            // the template's field order. Six lookups use I18nUtils.GetString with the same
            // resource keys that GetTemplates uses, so they match whatever language is active. The
            // other two compare against literal names and so match the templates whose names are
            // not localised. First throws InvalidOperationException when nothing matches, and that
            // happens outside any try block.
            var defaultAccounts = new[]
                                      {
                                          CreateAccount(
                                              templates.First(t => t.Name == I18nUtils.GetString("Strings", "BankAccount")),
                                              "Natwest Current", "__samp3", "creditcard",
                                              new[]
                                                   {
                                                       "Natwest",
                                                       "London",
                                                       "37-09-28",
                                                       "98998998",
                                                       "1234",
                                                       "08451 404 404",
                                                       "08451 404 404",
                                                       ""
                                                   }),
                                          CreateAccount(
                                              templates.First(t => t.Name == I18nUtils.GetString("Strings", "Contact")),
                                              "Harold Zoid", "__samp4", "user_office",
                                              new[]
                                                   {
                                                       "Harold",
                                                       "Zoid",
                                                       "54",
                                                       "Las Vegas Blvd.",
                                                       "",
                                                       "",
                                                       "New New York",
                                                       "New York",
                                                       "NNY 40939",
                                                       "USA",
                                                       "h.zoid@mail.example",
                                                       "1-555-3227"
                                                   }),
                                          CreateAccount(
                                              templates.First(t => t.Name == I18nUtils.GetString("Strings", "CombinationLock")),
                                              "Garage Lock", "__samp5", "padlock",
                                              new[] {"Parking lot B", "55678"}),
                                          CreateAccount(
                                              templates.First(t => t.Name == "Maestro"), "First Direct Maestro", "__samp1",
                                              "creditcard",
                                              new[]
                                                  {
                                                      "675999 999999999999",
                                                      "An",
                                                      "Other",
                                                      "1",
                                                      "02/2010",
                                                      "4567",
                                                      "771",
                                                      "0800 123 456"
                                                  }),
                                          CreateAccount(
                                              templates.First(t => t.Name == "MasterCard"), "MBNA MasterCard", "__samp2",
                                              "creditcard",
                                              new[]
                                                  {
                                                      "675999 999999999999",
                                                      "An",
                                                      "Other",
                                                      "1",
                                                      "01/2008",
                                                      "02/2010",
                                                      "4567",
                                                      "771",
                                                      "0800 123 456"
                                                  }),
                                          CreateAccount(
                                              templates.First(t => t.Name == I18nUtils.GetString("Strings", "MembershipCard")),
                                              "Gym Membership Card", "__samp5", "home",
                                              new[] {"Fitness First", "FF13579246", "01/2010", "01632 772 767"}),
                                          CreateAccount(
                                              templates.First(t => t.Name == I18nUtils.GetString("Strings", "Prescription")),
                                              "Headache Tablets", "__samp5", "medicine",
                                              new[]
                                                  {
                                                      "Sodium Benzoate",
                                                      "3 tablets",
                                                      "Twice daily",
                                                      "Acme",
                                                      "Dr Scratchansniff",
                                                      "Acme Pharmacy",
                                                      "555-3227"
                                                  }),
                                          CreateAccount(
                                              templates.First(t => t.Name == I18nUtils.GetString("Strings", "SerialNumber")),
                                              "Windows Serial", "__samp5", "pirate",
                                              new[]
                                                  {
                                                      "Microsoft",
                                                      "FCKGW-N0S3R-1ALS0-RRYM4-D3UP0",
                                                      "02/2006",
                                                      "support@m6.com"
                                                  })
                                      };

            // As with the groups, an exception here is logged and swallowed, so the method returns
            // normally even when no account was stored.
            try
            {
                // The accounts are passed in one batch with no ID set in this class. Their only
                // links to the rest of the seed data are ParentID and the template reference.
                DalConfigurationManager.Provider.AddAccounts(defaultAccounts, log);
            }
            catch (System.Exception ex)
            {
                // Mirrors the group error path. The different prefix lets a reader of the console
                // tell a failed account batch from a failed group batch.
                log.Log(string.Format("Error adding default accounts: {0}", ex.Message), true);
            }
        }

        /// <summary>
        /// Builds one unsaved account by copying the template's field definitions and filling them
        /// by position. Fields are sorted by SortIndex and paired with fieldValues index by index,
        /// stopping at the shorter of the two. Extra values are dropped, and template fields beyond
        /// the last value are not added at all. For example, the combination lock template has
        /// fields Location and Code, and its sample passes two values, so the account gets Location
        /// and then Code holding those two strings. A null template or a null fieldValues throws
        /// before anything is returned.
        /// </summary>
        private static AccountBase CreateAccount(ITemplate template, string name, string groupId, string icon,
                                                 string[] fieldValues)
        {
            // The account keeps a reference to the whole template as well as the per-field copies
            // made below. ParentID ties it to one of the group IDs, such as "__samp5".
            var record = new AccountBase
                              {
                                  Name = name,
                                  Icon = icon,
                                  ParentID = groupId,
                                  Template = template
                              };

            // OrderBy is a stable sort, so two fields with the same SortIndex keep their order
            // from the template's list. ToArray fixes that order in an array the loop can index
            // directly.
            var fields = template.Fields.OrderBy(f => f.SortIndex).ToArray();
            var fieldsLength = fields.Length;
            // Both lengths bound the loop below. With an empty values array or a template without
            // fields, the account ends up with no fields.
            var valuesLength = fieldValues.Length;

            // Runs min(fieldsLength, valuesLength) times. With the bank template's eight fields
            // and eight values it runs eight times. Had only five values been given, the last
            // three fields would be missing from the account rather than present with empty
            // values.
            for (var i = 0; i < fieldsLength && i < valuesLength; i++)
            {
                // Because fields is already in sort order, i is a position in that order, not the
                // template field's own SortIndex value.
                var templateField = fields[ i ];

                // Each field is a new FieldBase, taking Name and Meta from the template field and
                // Value from the same position in fieldValues. SortIndex is renumbered to the loop
                // position. Template indices 5, 9 and 12 would therefore become 0, 1 and 2 on the
                // account.
                record.Fields.Add(
                    new FieldBase
                        {
                            Name = templateField.Name,
                            SortIndex = i, 
                            Meta = templateField.Meta,
                            Value = fieldValues[ i ]
                        });
            }

            // Nothing is stored here; AddDummyData collects all eight accounts and passes them to
            // the provider together.
            return record;
        }

        /// <summary>
        /// Stores the default template set through the provider, independently of groups and
        /// accounts, and can be called on its own. A failure is logged and swallowed, so the caller
        /// cannot tell from the call whether any template was stored.
        /// </summary>
        public static void AddTemplates()
        {
            // Has its own logger, separate from AddDummyData's, because this public method also
            // runs without it.
            ILogProvider log = new ConsoleLogger();

            // Each GetTemplates call builds new objects, so this set is distinct from the one
            // AddDummyData later appends to its lookup list.
            var defaultTemplates = GetTemplates();

            try
            {
                // All thirteen templates from GetTemplates go to the provider in a single call
                // along with the logger.
                DalConfigurationManager.Provider.AddTemplates(defaultTemplates, log);
            }
            catch (System.Exception ex)
            {
                // Same handling as the other error paths, with its own prefix so template failures
                // can be told apart in the log.
                log.Log(string.Format("Error adding default templates: {0}", ex.Message), true);
            }
        }

        /// <summary>
        /// Builds the default template set from scratch on every call and returns it as an array
        /// typed as IEnumerable&lt;ITemplate&gt;. Every template has ShowNotes set and a list of
        /// FieldBase entries carrying only a Name and a SortIndex. Values are attached later, per
        /// account, by CreateAccount. Ten template names come from the "Strings" resources through
        /// I18nUtils and follow the active language, while three card templates use fixed names.
        /// Field names are plain strings and are not localised.
        /// </summary>
        private static IEnumerable<ITemplate> GetTemplates()
        {
            // The blank template has an empty field list. An account built from it by
            // CreateAccount gets no fields whatever values are passed, and only its notes remain
            // usable.
            var blank = new TemplateBase{Name = I18nUtils.GetString("Strings", "Blank"), ShowNotes = true, Fields = new List<IField>()};
            // Twelve name, address and contact fields numbered 0 to 11. The contact sample in
            // AddDummyData supplies exactly twelve values in this order, with the first name first
            // and the phone number last.
            var contact = new TemplateBase
                                 {
                                     Name = I18nUtils.GetString("Strings", "Contact"),
                                     ShowNotes = true,
                                     Fields =
                                         new List<IField>
                                             {
                                                 new FieldBase
                                                     {
                                                         // CreateAccount matches values by this SortIndex
                                                         // order, never by field name. Changing the indices
                                                         // here changes which sample value lands in which
                                                         // field.
                                                         SortIndex = 0,
                                                         Name = "First Name"
                                                     },
                                                 new FieldBase
                                                     {
                                                         SortIndex = 1,
                                                         Name = "Last Name"
                                                     },
                                                 new FieldBase
                                                     {
                                                         SortIndex = 2,
                                                         Name = "House Number"
                                                     },
                                                 new FieldBase
                                                     {

                                                         SortIndex = 3,
                                                         Name = "Line 1"
                                                     },
                                                 new FieldBase
                                                     {

                                                         SortIndex = 4,
                                                         Name = "Line 2"
                                                     },
                                                 new FieldBase
                                                     {

                                                         SortIndex = 5,
                                                         Name = "Line 3"
                                                     },
                                                 new FieldBase
                                                     {

                                                         SortIndex = 6,
                                                         Name = "City"
                                                     },
                                                 new FieldBase
                                                     {

                                                         SortIndex = 7,
                                                         Name = "State/Province"
                                                     },
                                                 new FieldBase
                                                     {
                                                         SortIndex = 8,
                                                         Name = "Post Code/ZIP"
                                                     },
                                                 new FieldBase
                                                     {

                                                         SortIndex = 9,
                                                         Name = "Country"
                                                     },
                                                 new FieldBase
                                                     {

                                                         SortIndex = 10,
                                                         Name = "Email Address"
                                                     },
                                                 new FieldBase
                                                     {
                                                         SortIndex = 11,
                                                         Name = "Phone"
                                                     },
                                             }
                                 };
            // Eight fields numbered 0 to 7. The bank account sample gives eight values, so every
            // field is filled, and the last value lands in IBAN.
            var bank = new TemplateBase
                           {
                               Name = I18nUtils.GetString("Strings", "BankAccount"),
                               ShowNotes = true,
                               Fields =
                                   new List<IField>
                                       {
                                           new FieldBase
                                               {
                                                   // Index 0 means the first bank sample value becomes
                                                   // the Bank field; the fourth value becomes Account
                                                   // Number at index 3.
                                                   SortIndex = 0,
                                                   Name = "Bank"
                                               },
                                           new FieldBase
                                               {
                                                   SortIndex = 1,
                                                   Name = "Branch"
                                               },
                                           new FieldBase
                                               {
                                                   SortIndex = 2,
                                                   Name = "Sort Code"
                                               },
                                           new FieldBase
                                               {
                                                   SortIndex = 3,
                                                   Name = "Account Number"
                                               },
                                           new FieldBase
                                               {
                                                   SortIndex = 4,
                                                   Name = "PIN"
                                               },
                                           new FieldBase
                                               {
                                                   SortIndex = 5,
                                                   Name = "If Lost"
                                               },
                                           new FieldBase
                                               {
                                                   SortIndex = 6,
                                                   Name = "Phone"
                                               },
                                           new FieldBase
                                               {
                                                   SortIndex = 7,
                                                   Name = "IBAN"
                                               },
                                       }
                           };
            // The smallest template that has fields, with just two. The garage lock sample looks
            // it up by its localised name and passes exactly two values.
            var combinationLock = new TemplateBase
                                      {
                                          Name = I18nUtils.GetString("Strings", "CombinationLock"),
                                          ShowNotes = true,
                                          Fields =
                                              new List<IField>
                                                  {
                                                      new FieldBase
                                                          {
                                                              // Location comes before Code, so the lock sample's
                                                              // first value is stored as the location and its
                                                              // second as the code.
                                                              SortIndex = 0,
                                                              Name = "Location"
                                                          },
                                                      new FieldBase
                                                          {
                                                              SortIndex = 1,
                                                              Name = "Code"
                                                          },
                                                  }
                                      };
            // The generic card template, named through the "CreditCard" resource key. No sample
            // account looks it up, because the card samples use the fixed-name templates instead.
            // Its nine fields match the first fixed-name card template below, field for field.
            var creditCard = new TemplateBase
                                 {
                                     Name = I18nUtils.GetString("Strings", "CreditCard"),
                                     ShowNotes = true,
                                     Fields =
                                         new List<IField>
                                             {
                                                 new FieldBase
                                                     {
                                                         // Card Number is index 0 in all four card templates
                                                         // here, so card values always begin with the number.
                                                         SortIndex = 0,
                                                         Name = "Card Number"
                                                     },
                                                 new FieldBase
                                                     {
                                                         SortIndex = 1,
                                                         Name = "First Name"
                                                     },
                                                 new FieldBase
                                                     {
                                                         SortIndex = 2,
                                                         Name = "Last Name"
                                                     },
                                                 new FieldBase
                                                     {
                                                         SortIndex = 3,
                                                         Name = "Issue"
                                                     },
                                                 new FieldBase
                                                     {
                                                         SortIndex = 4,
                                                         Name = "Start Date"
                                                     },
                                                 new FieldBase
                                                     {
                                                         SortIndex = 5,
                                                         Name = "Expiry Date"
                                                     },
                                                 new FieldBase
                                                     {
                                                         SortIndex = 6,
                                                         Name = "PIN"
                                                     },
                                                 new FieldBase
                                                     {
                                                         SortIndex = 7,
                                                         Name = "CCV"
                                                     },
                                                 new FieldBase
                                                     {
                                                         SortIndex = 8,
                                                         Name = "If Lost"
                                                     },
                                             }
                                 };
            // Six fields numbered 0 to 5. No sample account in AddDummyData refers to this
            // template, so it only appears in the stored and appended template sets.
            var drivingLicense = new TemplateBase
                                     {
                                         Name = I18nUtils.GetString("Strings", "DrivingLicense"),
                                         ShowNotes = true,
                                         Fields =
                                             new List<IField>
                                                 {
                                                     new FieldBase
                                                         {
                                                             // The holder's name is a single field here, unlike
                                                             // the contact and card templates, which split it
                                                             // into first and last names.
                                                             SortIndex = 0,
                                                             Name = "Name"
                                                         },
                                                     new FieldBase
                                                         {
                                                             SortIndex = 1,
                                                             Name = "Valid from"
                                                         },
                                                     new FieldBase
                                                         {
                                                             SortIndex = 2,
                                                             Name = "Valid to"
                                                         },
                                                     new FieldBase
                                                         {
                                                             SortIndex = 3,
                                                             Name = "Issuing Authority"
                                                         },
                                                     new FieldBase
                                                         {
                                                             SortIndex = 4,
                                                             Name = "License Number"
                                                         },
                                                     new FieldBase
                                                         {
                                                             SortIndex = 5,
                                                             Name = "Category"
                                                         }
                                                 },
                                     };
            // Four fields for company, membership number, expiry and phone. These match the four
            // values of the membership card sample, which is found through the "MembershipCard"
            // resource key.
            var membershipCard = new TemplateBase
                                     {
                                         Name = I18nUtils.GetString("Strings", "MembershipCard"),
                                         ShowNotes = true,
                                         Fields =
                                             new List<IField>
                                                 {
                                                     new FieldBase
                                                         {
                                                             // Company at index 0 takes the first membership
                                                             // sample value, and Phone at index 3 takes the last.
                                                             SortIndex = 0,
                                                             Name = "Company"
                                                         },
                                                     new FieldBase
                                                         {
                                                             SortIndex = 1,
                                                             Name = "Membership number"
                                                         },
                                                     new FieldBase
                                                         {
                                                             SortIndex = 2,
                                                             Name = "Expires"
                                                         },
                                                     new FieldBase
                                                         {
                                                             SortIndex = 3,
                                                             Name = "Phone"
                                                         }
                                                 },
                                     };
            // Five fields numbered 0 to 4, pairing login details with incoming and outgoing server
            // entries. No sample account uses this template.
            var emailAccount = new TemplateBase
                                   {
                                       Name = I18nUtils.GetString("Strings", "EmailAccount"),
                                       ShowNotes = true,
                                       Fields =
                                           new List<IField>
                                               {
                                                   new FieldBase
                                                       {
                                                           // Login and Password come first, so any values
                                                           // supplied for this template would fill the
                                                           // credentials before the server fields.
                                                           SortIndex = 0,
                                                           Name = "Login"
                                                       },
                                                   new FieldBase
                                                       {
                                                           SortIndex = 1,
                                                           Name = "Password"
                                                       },
                                                   new FieldBase
                                                       {
                                                           SortIndex = 2,
                                                           Name = "POP3"
                                                       },
                                                   new FieldBase
                                                       {
                                                           SortIndex = 3,
                                                           Name = "SMTP"
                                                       },
                                                   new FieldBase
                                                       {
                                                           SortIndex = 4,
                                                           Name = "IMAP"
                                                       },
                                               }
                                   };
            // Seven fields numbered 0 to 6, matched one to one by the prescription sample's seven
            // values.
            var prescription = new TemplateBase
                                   {
                                       Name = I18nUtils.GetString("Strings", "Prescription"),
                                       ShowNotes = true,
                                       Fields =
                                           new List<IField>
                                               {
                                                   new FieldBase
                                                       {
                                                           // Drug at index 0 takes the first prescription
                                                           // sample value, and Phone at index 6 takes the
                                                           // seventh.
                                                           SortIndex = 0,
                                                           Name = "Drug"
                                                       },
                                                   new FieldBase
                                                       {
                                                           SortIndex = 1,
                                                           Name = "Dosage"
                                                       },
                                                   new FieldBase
                                                       {
                                                           SortIndex = 2,
                                                           Name = "Frequency"
                                                       },
                                                   new FieldBase
                                                       {
                                                           SortIndex = 3,
                                                           Name = "Brand"
                                                       },
                                                   new FieldBase
                                                       {
                                                           SortIndex = 4,
                                                           Name = "Doctor"
                                                       },
                                                   new FieldBase
                                                       {
                                                           SortIndex = 5,
                                                           Name = "Pharmacy"
                                                       },
                                                   new FieldBase
                                                       {
                                                           SortIndex = 6,
                                                           Name = "Phone"
                                                       },
                                               }
                                   };
            // A fixed-name card template with the same nine fields as the generic card template.
            // AddDummyData finds it by comparing against this literal name, so the two strings
            // must stay identical or the lookup throws. Its sample passes nine values, one per
            // field, including Start Date.
            var creditCardMasterCard = new TemplateBase
                                           {
                                               Name = "MasterCard",
                                               ShowNotes = true,
                                               Fields =
                                                   new List<IField>
                                                       {
                                                           new FieldBase
                                                               {
                                                                   // Indices run 0 to 8 without gaps, so after sorting
                                                                   // each field sits at the position of its matching
                                                                   // sample value.
                                                                   SortIndex = 0,
                                                                   Name = "Card Number"
                                                               },
                                                           new FieldBase
                                                               {
                                                                   SortIndex = 1,
                                                                   Name = "First Name"
                                                               },
                                                           new FieldBase
                                                               {
                                                                   SortIndex = 2,
                                                                   Name = "Last Name"
                                                               },
                                                           new FieldBase
                                                               {
                                                                   SortIndex = 3,
                                                                   Name = "Issue"
                                                               },
                                                           new FieldBase
                                                               {
                                                                   SortIndex = 4,
                                                                   Name = "Start Date"
                                                               },
                                                           new FieldBase
                                                               {
                                                                   SortIndex = 5,
                                                                   Name = "Expiry Date"
                                                               },
                                                           new FieldBase
                                                               {
                                                                   SortIndex = 6,
                                                                   Name = "PIN"
                                                               },
                                                           new FieldBase
                                                               {
                                                                   SortIndex = 7,
                                                                   Name = "CCV"
                                                               },
                                                           new FieldBase
                                                               {
                                                                   SortIndex = 8,
                                                                   Name = "If Lost"
                                                               },
                                                       }
                                           };
            // Another fixed-name card template, with eight fields and no Start Date. Expiry Date
            // is therefore index 4 here rather than 5. Its sample passes eight values to match;
            // the same list paired with a template that has Start Date would put each date one
            // field off.
            var creditCardMaestro = new TemplateBase
                                        {
                                            Name = "Maestro",
                                            ShowNotes = true,
                                            Fields =
                                                new List<IField>
                                                    {
                                                        new FieldBase
                                                            {
                                                                // Same leading Card Number as the other card
                                                                // templates, so card samples can share the same
                                                                // first value.
                                                                SortIndex = 0,
                                                                Name = "Card Number"
                                                            },
                                                        new FieldBase
                                                            {
                                                                SortIndex = 1,
                                                                Name = "First Name"
                                                            },
                                                        new FieldBase
                                                            {

                                                                SortIndex = 2,
                                                                Name = "Last Name"
                                                            },
                                                        new FieldBase
                                                            {
                                                                SortIndex = 3,
                                                                Name = "Issue"
                                                            },
                                                        new FieldBase
                                                            {
                                                                SortIndex = 4,
                                                                Name = "Expiry Date"
                                                            },
                                                        new FieldBase
                                                            {
                                                                SortIndex = 5,
                                                                Name = "PIN"
                                                            },
                                                        new FieldBase
                                                            {
                                                                SortIndex = 6,
                                                                Name = "CCV"
                                                            },
                                                        new FieldBase
                                                            {
                                                                SortIndex = 7,
                                                                Name = "If Lost"
                                                            },
                                                    }
                                        };
            
            // Four fields, filled by position from the serial number sample's four values.
            var softwareSerialNumber = new TemplateBase
                                           {
                                               Name = I18nUtils.GetString("Strings", "SerialNumber"),
                                               ShowNotes = true,
                                               Fields =
                                                   new List<IField>
                                                       {
                                                           new FieldBase
                                                               {
                                                                   // Serial Number sits at index 1, so the second value
                                                                   // of the serial number sample is stored under that
                                                                   // name.
                                                                   SortIndex = 0,
                                                                   Name = "Company"
                                                               },
                                                           new FieldBase
                                                               {
                                                                   SortIndex = 1,
                                                                   Name = "Serial Number"
                                                               },
                                                           new FieldBase
                                                               {
                                                                   SortIndex = 2,
                                                                   Name = "Purchased"
                                                               },
                                                           new FieldBase
                                                               {
                                                                   SortIndex = 3,
                                                                   Name = "Email"
                                                               }
                                                       },
                                           };

            // The third fixed-name card template. No sample account in AddDummyData refers to it,
            // so it is only stored by AddTemplates and appended to the lookup list.
            var creditCardVisa = new TemplateBase
                                     {
                                         Name = "Visa",
                                         ShowNotes = true,
                                         Fields =
                                             new List<IField>
                                                 {
                                                     new FieldBase
                                                         {
                                                             // The card number again leads, keeping position 0
                                                             // the same across every card template here.
                                                             SortIndex = 0,
                                                             Name = "Card Number"
                                                         },
                                                     new FieldBase
                                                         {
                                                             SortIndex = 1,
                                                             Name = "First Name"
                                                         },
                                                     new FieldBase
                                                         {
                                                             SortIndex = 2,
                                                             Name = "Last Name"
                                                         },
                                                     new FieldBase
                                                         {
                                                             SortIndex = 3,
                                                             Name = "Issue"
                                                         },
                                                     new FieldBase
                                                         {
                                                             SortIndex = 4,
                                                             Name = "Start Date"
                                                         },
                                                     new FieldBase
                                                         {
                                                             SortIndex = 5,
                                                             Name = "Expiry Date"
                                                         },
                                                     new FieldBase
                                                         {
                                                             SortIndex = 6,
                                                             Name = "PIN"
                                                         },
                                                     new FieldBase
                                                         {
                                                             SortIndex = 8,
                                                             Name = "If Lost"
                                                         },
                                                 }
                                     };

            // The array order is the order in which the templates are appended to AddDummyData's
            // lookup list and passed to the provider by AddTemplates. First scans the appended
            // entries in this order when a name matches more than one of them.
            return new[]
                       {
                           blank,
                           contact,
                           bank,
                           combinationLock,
                           creditCard,
                           drivingLicense,
                           membershipCard,
                           emailAccount,
                           prescription,
                           creditCardMasterCard,
                           creditCardMaestro,
                           softwareSerialNumber,
                           creditCardVisa,
                       };
        }
    }
}
