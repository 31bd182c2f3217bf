/*
 * Stores accounts and their fields, groups, and templates and their fields in a SQLite file. Every
 * text value, including IDs and names, is encrypted through an IEncryptionService before it is
 * written and decrypted on read, so it sits in the file as a BLOB. Each public operation gets a
 * fresh connection from GetConnection, does its work, and closes the connection in a finally
 * block. Writes that touch several rows mostly run in one transaction. The bulk adders share
 * private helpers that take an open connection and transaction, and ChangePassword reuses them to
 * rewrite the whole content under a new key inside a single transaction. Lookups by ID or name
 * encrypt the search value and compare bytes, and CheckPassword proves the key by decrypting the
 * version row stored in meta.
 */
using PrideZa.Core;
using PrideZa.Core.AutoType;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace PrideZa.DAL
{
    /// <summary>
    /// Reports SQLite as its database type and keeps the file path in FileName. The encryption
    /// service chosen at construction serves every read and write, and ChangePassword changes that
    /// service's key in place rather than replacing the service.
    /// </summary>
    public class SQLiteProvider : FileBasedDatabaseProvider
    {
        /// <summary>
        /// Format string with one slot for the file path, filled by both ConnectionString and
        /// GetConnection, e.g. "Data Source=C:\vault.db".
        /// </summary>
        public const string SQLiteConnectionString = "Data Source={0}";
        /// <summary>
        /// Set only by the constructors: a NullEncryptionService unless the two-argument
        /// constructor supplies another. Every stored value and every search value passes through
        /// it.
        /// </summary>
        private readonly IEncryptionService _encryptionService;
        /// <summary>
        /// null means the key has not been checked yet. IsConnected fills it on first read, and
        /// CheckPassword sets it to true when the version check passes. Nothing in this class sets
        /// it back to null.
        /// </summary>
        private bool? _isConnected;
        /// <summary>
        /// Version parsed from the meta table by CheckPassword; it stays unset until that check
        /// reads a row.
        /// </summary>
        private Version _dbVersion;

        public override IEncryptionService Encryption
        {
            get { return _encryptionService; }
        }

        public override Constants.DatabaseType DatabaseType
        {
            get { return Constants.DatabaseType.SQLite; }
        }

        /// <summary>
        /// The first read runs CheckPassword(true), which swallows exceptions, and caches its
        /// result, so a failed check yields false instead of throwing. Later reads return the
        /// cached value without opening the file.
        /// </summary>
        public override bool IsConnected
        {
            get
            {
                if (!_isConnected.HasValue)
                {
                    _isConnected = CheckPassword(true);
                }

                return _isConnected.Value;
            }
        }

        /// <summary>
        /// Only tests that the file exists. It neither opens the file nor checks the key;
        /// CheckPassword does that.
        /// </summary>
        public override bool CanAttemptConnection
        {
            get { return File.Exists(FileName); }
        }

        public override string FormattedName
        {
            get
            {
                try
                {
                    return string.Format("sqlite://{0}", Path.GetFullPath(FileName));
                }
                catch
                {
                    return string.Format("sqlite://{0}", FileName);
                }
            }
        }

        public override string ConnectionString
        {
            // Built from FileName, which the constructor may have pulled out of a full connection
            // string.
            get { return string.Format(SQLiteConnectionString, FileName); }
        }

        /// <summary>
        /// Accepts either a bare path or a string containing "Data Source=". In the second case,
        /// the value after "Data Source=", up to the next ';', becomes FileName.
        /// </summary>
        public SQLiteProvider(string pathOrConnectionString)
            : base(pathOrConnectionString)
        {
            // IgnoreCase lets the key appear in any case, and the capture stops at the first ';'.
            // Example: "Data Source=C:\db\vault.db;Version=3" sets FileName to "C:\db\vault.db".
            // When there is no match, FileName stays as the base constructor left it.
            var match = Regex.Match(pathOrConnectionString, @"\s*?Data Source=([^;]*)", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);
            if (match.Success)
            {
                FileName = match.Groups[1].Value;
            }

            // Default service. The two-argument constructor runs this constructor first and then
            // overwrites the field.
            _encryptionService = new NullEncryptionService();
        }

        public SQLiteProvider(string pathOrConnectionString, IEncryptionService encryptionService)
            : this(pathOrConnectionString)
        {
            // Replaces the NullEncryptionService set by the chained constructor.
            _encryptionService = encryptionService;
        }

        /// <summary>
        /// Inserts all accounts and their fields in one transaction. A failure on one item does not
        /// abort the batch: the private overload logs it to a CompositeLogger, which forwards to
        /// the caller's logger (or _logger when none is given) and also records it in
        /// nonFatalErrors. The transaction commits even when some items failed, so the rows that
        /// went in are kept. Only after that is a MultipleException thrown that lists the failures.
        /// </summary>
        public override void AddAccounts(IEnumerable<IAccount> accounts, ILogProvider logger)
        {
            SQLiteConnection conn = null;

            logger = logger ?? _logger;

            MultipleExceptionLogger nonFatalErrors = new MultipleExceptionLogger();
            // Both sinks get every message: the outer logger reports it at once, and
            // nonFatalErrors keeps it for the check after commit.
            CompositeLogger compositeLogger = new CompositeLogger(logger, nonFatalErrors);

            try
            {
                conn = GetConnection(_filename);
                conn.Open();

                using (var transaction = conn.BeginTransaction())
                {
                    AddAccounts(conn, transaction, accounts, compositeLogger);

                    // Reached even when items were logged as failed. Only an exception escaping
                    // the helper skips the commit, and disposing the uncommitted transaction then
                    // rolls it back.
                    transaction.Commit();
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                // Failures while closing are swallowed, so they cannot replace an exception
                // already propagating from the try block. The same close pattern ends every method
                // that opens a connection.
                if (conn != null && conn.State == ConnectionState.Open)
                {
                    try { conn.Close(); }
                    catch { }
                }
            }

            // Checked after the connection is closed. The localized header goes in at index 0 so
            // it comes first; e.g. two failed accounts give a MultipleException with three
            // entries.
            if (nonFatalErrors.MessageLog.Count > 0)
            {
                nonFatalErrors.MessageLog.Insert(0, new Exception(I18nUtils.GetString("Errors", "NonFatalErrors")));
                throw new MultipleException(nonFatalErrors.MessageLog);
            }
        }

        /// <summary>
        /// Shared by the public AddAccounts and ChangePassword. The caller owns the connection and
        /// transaction and decides whether to commit. Both commands are prepared once with all
        /// their parameters, and each account only swaps parameter values.
        /// </summary>
        private void AddAccounts(SQLiteConnection conn, SQLiteTransaction transaction, IEnumerable<IAccount> accounts, ILogProvider logger)
        {
            using (SQLiteCommand command = conn.CreateCommand(), fieldCommand = conn.CreateCommand())
            {
                command.Transaction = transaction;
                fieldCommand.Transaction = transaction;

                // The encrypted columns use DbType.Binary parameters, matching the BLOB columns
                // that CreateTables defines.
                command.CommandText = "INSERT INTO accounts (accountid, name, parentid, templateid, created, modified, icon, notes, autotype) VALUES (@accountid, @name, @parentid, @templateid, @created, @modified, @icon, @notes, @autotype)";
                command.Parameters.Add("@accountid", DbType.Binary);
                command.Parameters.Add("@name", DbType.Binary);
                command.Parameters.Add("@parentid", DbType.Binary);
                command.Parameters.Add("@templateid", DbType.Binary);
                // @created and @modified get placeholder values here and are overwritten per
                // account below. In a database built by CreateTables, the accountInsertTime
                // trigger then resets both columns to the time of the insert.
                command.Parameters.AddWithValue("@created", DateTime.Now);
                command.Parameters.AddWithValue("@modified", DateTime.Now);
                command.Parameters.Add("@icon", DbType.Binary);
                command.Parameters.Add("@notes", DbType.Binary);
                command.Parameters.Add("@autotype", DbType.Binary);

                fieldCommand.CommandText = "INSERT INTO accountfields (accountid, fieldname, fieldvalue, meta, sortindex) VALUES (@accountid, @fieldname, @fieldvalue, @meta, @sortindex)";
                fieldCommand.Parameters.Add("@accountid", DbType.Binary);
                fieldCommand.Parameters.Add("@fieldname", DbType.Binary);
                fieldCommand.Parameters.Add("@fieldvalue", DbType.Binary);
                fieldCommand.Parameters.Add("@meta", DbType.Binary);
                fieldCommand.Parameters.Add("@sortindex", DbType.Int32);

                // Each account has its own try block, so a failing account is logged and the loop
                // moves on. If the account row itself fails to insert, its fields are skipped too,
                // because the exception leaves before the field loop. A failing field is caught
                // separately and does not stop the account's other fields.
                foreach (IAccount account in accounts)
                {
                    try
                    {
                        command.Parameters["@accountid"].Value = _encryptionService.EncryptString(account.ID);
                        command.Parameters["@name"].Value = _encryptionService.EncryptString(account.Name);
                        command.Parameters["@parentid"].Value = _encryptionService.EncryptString(account.ParentID);
                        // A missing Template is stored as null instead of being dereferenced.
                        command.Parameters["@templateid"].Value = (account.Template == null) ? (object)null : _encryptionService.EncryptString(account.Template.ID);
                        command.Parameters["@created"].Value = account.Created;
                        command.Parameters["@modified"].Value = account.Modified;
                        command.Parameters["@icon"].Value = _encryptionService.EncryptString(account.Icon);
                        command.Parameters["@notes"].Value = _encryptionService.EncryptString(account.Notes);
                        // The auto-type settings are stored as the string form of AutoTypeConfig.
                        // GetAccounts rebuilds them by passing the decrypted string to the
                        // AutoTypeConfiguration constructor.
                        command.Parameters["@autotype"].Value = _encryptionService.EncryptString(account.AutoTypeConfig.ToString());

                        command.ExecuteNonQuery();

                        // Set once per account before the field loop. Only the field-specific
                        // parameters change per field, so every field row carries this account's
                        // encrypted ID.
                        fieldCommand.Parameters["@accountid"].Value = _encryptionService.EncryptString(account.ID);
                        foreach (IField field in account.Fields)
                        {
                            try
                            {
                                fieldCommand.Parameters["@fieldname"].Value = _encryptionService.EncryptString(field.Name);
                                fieldCommand.Parameters["@fieldvalue"].Value = _encryptionService.EncryptString(field.Value);
                                // Meta is written with EncryptObject on the enum's integer value.
                                // The readers decrypt it with DecryptString and pass the text to
                                // Enum.Parse, which accepts digits such as "4" as well as member
                                // names.
                                fieldCommand.Parameters["@meta"].Value = _encryptionService.EncryptObject((int)field.Meta);
                                fieldCommand.Parameters["@sortindex"].Value = field.SortIndex;

                                // Two fields with the same name on one account violate the
                                // (accountid, fieldname) primary key. The second insert then
                                // throws and is logged here, and the account's remaining fields
                                // are still tried.
                                fieldCommand.ExecuteNonQuery();
                            }
                            catch (Exception ex)
                            {
                                logger.Log(string.Format("Error adding field for account '{0}': {1}", account.Name, ex.Message), true);
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        logger.Log(string.Format("Error adding account: {0}", ex.Message), true);
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites one account in one transaction: it updates the account row, deletes all its
        /// fields, and inserts the current ones. Field failures are collected in errors and the
        /// transaction still commits, so the account is saved with the fields that succeeded; then
        /// a MultipleException headed "Account was saved with errors" is thrown. An ID with no
        /// account row updates nothing, but its fields are still inserted.
        /// </summary>
        public override void EditAccount(IAccount account)
        {
            SQLiteConnection conn = null;

            MultipleExceptionLogger errors = new MultipleExceptionLogger();

            try
            {
                conn = GetConnection(_filename);
                conn.Open();

                using (var transaction = conn.BeginTransaction())
                {
                    using (var command = conn.CreateCommand())
                    {
                        command.Transaction = transaction;

                        // created and modified are not set here. In a CreateTables schema, the
                        // accountUpdateTime trigger sets modified after the update.
                        command.CommandText = "UPDATE accounts SET name = @name, parentid = @parentid, templateid = @templateid, icon = @icon, notes = @notes, autotype = @autotype WHERE accountid = @accountid";
                        command.Parameters.AddWithValue("@accountid", _encryptionService.EncryptString(account.ID));
                        command.Parameters.AddWithValue("@name", _encryptionService.EncryptString(account.Name));
                        command.Parameters.AddWithValue("@parentid", _encryptionService.EncryptString(account.ParentID));
                        command.Parameters.AddWithValue("@templateid", _encryptionService.EncryptString(account.Template.ID));
                        command.Parameters.AddWithValue("@icon", _encryptionService.EncryptString(account.Icon));
                        command.Parameters.AddWithValue("@notes", _encryptionService.EncryptString(account.Notes));
                        command.Parameters.AddWithValue("@autotype", _encryptionService.EncryptString(account.AutoTypeConfig.ToString()));

                        command.ExecuteNonQuery();

                        // Reuses the same command, so @accountid, bound above, still identifies
                        // this account's field rows.
                        command.CommandText = "DELETE FROM accountfields WHERE accountid = @accountid";
                        command.ExecuteNonQuery();

                        // Delete-then-insert replaces the whole field set, so removed fields
                        // disappear and sort indexes are rewritten without comparing old and new
                        // rows.
                        command.CommandText = "INSERT INTO accountfields (accountid, fieldname, fieldvalue, meta, sortindex) VALUES (@accountid, @fieldname, @fieldvalue, @meta, @sortindex)";
                        command.Parameters.Add("@fieldname", DbType.Binary);
                        command.Parameters.Add("@fieldvalue", DbType.Binary);
                        command.Parameters.Add("@meta", DbType.Binary);
                        command.Parameters.Add("@sortindex", DbType.Int32);
                        foreach (IField field in account.Fields)
                        {
                            try
                            {
                                command.Parameters["@fieldname"].Value = _encryptionService.EncryptString(field.Name);
                                command.Parameters["@fieldvalue"].Value = _encryptionService.EncryptString(field.Value);
                                command.Parameters["@meta"].Value = _encryptionService.EncryptObject((int)field.Meta);
                                command.Parameters["@sortindex"].Value = field.SortIndex;

                                command.ExecuteNonQuery();
                            }
                            catch (Exception ex)
                            {
                                errors.Log(string.Format("Error adding field for account '{0}': {1}", account.Name, ex.Message), true);
                            }
                        }
                    }

                    transaction.Commit();
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (conn != null && conn.State == ConnectionState.Open)
                {
                    try { conn.Close(); }
                    catch { }
                }
            }

            if (errors.MessageLog.Count > 0)
            {
                errors.MessageLog.Insert(0, new Exception("Account was saved with errors"));
                throw new MultipleException(errors.MessageLog);
            }
        }

        /// <summary>
        /// Removes the account row and then its field rows, both matched by the same encrypted ID,
        /// which is bound once and reused by the second statement.
        /// </summary>
        public override void DeleteAccount(string accountId)
        {
            SQLiteConnection conn = null;

            try
            {
                conn = GetConnection(_filename);
                conn.Open();

                using (var command = conn.CreateCommand())
                {
                    command.CommandText = "DELETE FROM accounts WHERE accountid = @accountid";
                    command.Parameters.AddWithValue("@accountid", _encryptionService.EncryptString(accountId));
                    command.ExecuteNonQuery();

                    command.CommandText = "DELETE FROM accountfields WHERE accountid = @accountid";
                    command.ExecuteNonQuery();
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (conn != null && conn.State == ConnectionState.Open)
                {
                    try { conn.Close(); }
                    catch { }
                }
            }
        }

        /// <summary>
        /// One command serves all IDs. For each ID it deletes the account row and then that
        /// account's field rows.
        /// </summary>
        public override void DeleteAccounts(IEnumerable<string> accountIds)
        {
            SQLiteConnection conn = null;

            try
            {
                conn = GetConnection(_filename);
                conn.Open();

                using (var command = conn.CreateCommand())
                {
                    command.CommandText = "DELETE FROM accounts WHERE accountid = @accountid";
                    command.Parameters.Add("@accountid", DbType.Binary);

                    foreach (string id in accountIds)
                    {
                        // CommandText has to be reset each pass because the previous pass left it
                        // on the accountfields delete; without this reset, every pass after the
                        // first would delete only fields. The @accountid value bound on the next
                        // line serves both statements.
                        command.CommandText = "DELETE FROM accounts WHERE accountid = @accountid";
                        command.Parameters["@accountid"].Value = _encryptionService.EncryptString(id);
                        command.ExecuteNonQuery();

                        command.CommandText = "DELETE FROM accountfields WHERE accountid = @accountid";
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (conn != null && conn.State == ConnectionState.Open)
                {
                    try { conn.Close(); }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Loads every account in two phases. The first reads all account rows; the second loads
        /// each loaded account's fields and template. Rows that fail to decrypt or convert in the
        /// first phase are logged and skipped, so the list may be shorter than the table. A failure
        /// in the second phase leaves that account in the list with whatever fields were added
        /// before the error.
        /// </summary>
        public override List<IAccount> GetAccounts()
        {
            SQLiteConnection conn = null;
            ConsoleLogger logger = new ConsoleLogger();
            var accounts = new List<IAccount>();

            try
            {
                conn = GetConnection(_filename);
                conn.Open();

                // Cache of templates already loaded, keyed by decrypted ID. Accounts that share a
                // template cause only one templates query and share one TemplateBase instance.
                Dictionary<string, ITemplate> templates = new Dictionary<string, ITemplate>();
                using (var command = conn.CreateCommand())
                using (var fieldCommand = conn.CreateCommand())
                using (var templateCommand = conn.CreateCommand())
                {
                    // All three commands are prepared up front. The field and template commands
                    // are re-run per account with a new parameter value.
                    command.CommandText = "SELECT accountid, name, parentid, templateid, created, modified, icon, notes, autotype FROM accounts";
                    fieldCommand.CommandText = "SELECT fieldname, fieldvalue, meta, sortindex FROM accountfields WHERE accountid = @accountid";
                    fieldCommand.Parameters.Add("@accountid", DbType.Binary);
                    templateCommand.CommandText = "SELECT name, shownotes FROM templates WHERE templateid = @templateid";
                    templateCommand.Parameters.Add("@templateid", DbType.Binary);

                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            try
                            {
                                // At this point the Template holds only the decrypted ID; the
                                // second phase swaps in the full template. Columns are read by
                                // index, so the SELECT order must match the indexes 0 to 8 used
                                // here.
                                AccountBase account = new AccountBase
                                {
                                    ID = _encryptionService.DecryptString(GetBytes(0, reader)),
                                    Name = _encryptionService.DecryptString(GetBytes(1, reader)),
                                    ParentID = _encryptionService.DecryptString(GetBytes(2, reader)),
                                    Created = Convert.ToDateTime(reader["created"]),
                                    Modified = Convert.ToDateTime(reader["modified"]),
                                    Icon = _encryptionService.DecryptString(GetBytes(6, reader)),
                                    Notes = _encryptionService.DecryptString(GetBytes(7, reader)),
                                    AutoTypeConfig = new AutoTypeConfiguration(_encryptionService.DecryptString(GetBytes(8, reader))),
                                    Template = new TemplateBase()
                                    {
                                        ID = _encryptionService.DecryptString(GetBytes(3, reader))
                                    }
                                };

                                accounts.Add(account);
                            }
                            catch (Exception ex)
                            {
                                logger.Log(string.Format("Error loading account: {0}", ex.Message), true);
                            }
                        }

                        reader.Close();
                    }

                    foreach (IAccount account in accounts)
                    {
                        try
                        {
                            // The lookup compares freshly encrypted ID bytes with stored bytes. It
                            // finds the rows only if EncryptString yields the same bytes for the
                            // same text on every call.
                            fieldCommand.Parameters["@accountid"].Value = _encryptionService.EncryptString(account.ID);
                            using (SQLiteDataReader fieldReader = fieldCommand.ExecuteReader())
                            {
                                while (fieldReader.Read())
                                {
                                    // Decrypted first so the empty check can choose
                                    // FieldMetaData.None before Enum.Parse, which throws on an
                                    // empty string.
                                    var meta = _encryptionService.DecryptString(GetBytes(2, fieldReader));
                                    var field = new FieldBase
                                    {
                                        Name = _encryptionService.DecryptString(GetBytes(0, fieldReader)),
                                        Value = _encryptionService.DecryptString(GetBytes(1, fieldReader)),
                                        Meta = string.IsNullOrEmpty(meta) ? FieldMetaData.None : (FieldMetaData)Enum.Parse(typeof(FieldMetaData), meta),
                                        SortIndex = Convert.ToInt32(fieldReader["sortindex"])
                                    };

                                    // Fields are appended in row order. SortIndex is read, but the
                                    // list is not sorted here.
                                    account.Fields.Add(field);
                                }

                                fieldReader.Close();
                            }
                            
                            // An empty ID means the account has no template, so it gets a
                            // "(Deleted)" placeholder that shows notes. This tests the decrypted
                            // ID held by the first-phase placeholder.
                            if (string.IsNullOrEmpty(account.Template.ID))
                            {
                                account.Template = new TemplateBase { Name = "(Deleted)", ShowNotes = true };
                            }
                            else
                            {
                                // A cache hit reuses the template loaded for an earlier account,
                                // with no query.
                                if (templates.ContainsKey(account.Template.ID))
                                {
                                    account.Template = templates[account.Template.ID];
                                }
                                else
                                {
                                    templateCommand.Parameters["@templateid"].Value = _encryptionService.EncryptString(account.Template.ID);
                                    using (SQLiteDataReader templateReader = templateCommand.ExecuteReader())
                                    {
                                        // When no templates row matches, the account keeps its
                                        // ID-only placeholder and nothing is cached, so the next
                                        // account with that ID queries again.
                                        if (templateReader.Read())
                                        {
                                            var template = new TemplateBase
                                            {
                                                ID = account.Template.ID,
                                                Name = _encryptionService.DecryptString(GetBytes(0, templateReader)),
                                                ShowNotes = Convert.ToInt32(templateReader["shownotes"]) == 1
                                            };
                                            account.Template = template;
                                            templates.Add(template.ID, template);
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            logger.Log(string.Format("Error loading account: {0}", ex.Message), true);
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (conn != null && conn.State == ConnectionState.Open)
                {
                    try { conn.Close(); }
                    catch { }
                }
            }

            // Accounts that failed the first phase are missing here. The caller gets no error
            // beyond the console log.
            return accounts;
        }

        /// <summary>
        /// Same pattern as AddAccounts. It uses one transaction and logs per-group failures to both
        /// the caller's logger (or _logger) and nonFatalErrors. It commits regardless, then throws
        /// a MultipleException if anything failed.
        /// </summary>
        public override void AddGroups(IEnumerable<IGroup> groups, ILogProvider logger)
        {
            SQLiteConnection conn = null;

            logger = logger ?? _logger;

            MultipleExceptionLogger nonFatalErrors = new MultipleExceptionLogger();
            CompositeLogger compositeLogger = new CompositeLogger(logger, nonFatalErrors);

            try
            {
                conn = GetConnection(_filename);
                conn.Open();

                using (var transaction = conn.BeginTransaction())
                {
                    AddGroups(conn, transaction, groups, compositeLogger);

                    transaction.Commit();
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (conn != null && conn.State == ConnectionState.Open)
                {
                    try { conn.Close(); }
                    catch { }
                }
            }

            if (nonFatalErrors.MessageLog.Count > 0)
            {
                nonFatalErrors.MessageLog.Insert(0, new Exception(I18nUtils.GetString("Errors", "NonFatalErrors")));
                throw new MultipleException(nonFatalErrors.MessageLog);
            }
        }

        /// <summary>
        /// Inserts each group with one prepared command. A failing group, such as one whose groupid
        /// already exists under the primary key, is logged, and the remaining groups still go in.
        /// </summary>
        private void AddGroups(SQLiteConnection connection, SQLiteTransaction transaction, IEnumerable<IGroup> groups, ILogProvider logger)
        {
            using (var command = connection.CreateCommand())
            {
                command.Transaction = transaction;

                command.CommandText = "INSERT INTO groups (groupid, name, parentid, sortindex) VALUES (@groupid, @name, @parentid, @sortindex)";
                command.Parameters.Add("@groupid", DbType.Binary);
                command.Parameters.Add("@name", DbType.Binary);
                command.Parameters.Add("@parentid", DbType.Binary);
                command.Parameters.Add("@sortindex", DbType.Int32);

                foreach (IGroup group in groups)
                {
                    try
                    {
                        command.Parameters["@groupid"].Value = _encryptionService.EncryptString(group.ID);
                        command.Parameters["@name"].Value = _encryptionService.EncryptString(group.Name);
                        command.Parameters["@parentid"].Value = _encryptionService.EncryptString(group.ParentID);
                        command.Parameters["@sortindex"].Value = group.SortIndex;

                        command.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        logger.Log(string.Format("Error adding group: {0}", ex.Message), true);
                    }
                }
            } 
        }

        /// <summary>
        /// Updates the name, parent and sort index of the group whose encrypted ID matches. An
        /// unknown ID updates nothing and raises no error.
        /// </summary>
        public override void EditGroup(IGroup group)
        {
            SQLiteConnection conn = null;

            try
            {
                conn = GetConnection(_filename);
                conn.Open();

                using (var transaction = conn.BeginTransaction())
                using (var command = conn.CreateCommand())
                {
                    command.CommandText = "UPDATE groups SET name = @name, parentid = @parentid, sortindex = @sortindex WHERE groupid = @groupid";
                    command.Parameters.AddWithValue("@groupid", _encryptionService.EncryptString(group.ID));
                    command.Parameters.AddWithValue("@name", _encryptionService.EncryptString(group.Name));
                    command.Parameters.AddWithValue("@parentid", _encryptionService.EncryptString(group.ParentID));
                    command.Parameters.AddWithValue("@sortindex", group.SortIndex);

                    command.ExecuteNonQuery();

                    transaction.Commit();
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (conn != null && conn.State == ConnectionState.Open)
                {
                    try { conn.Close(); }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Deletes a group, together with the groups Flatten returns for it and the accounts whose
        /// parentid equals any of those IDs. The group list comes from GetGroups, and ArrangeGroups
        /// builds the tree from it. The roots are searched in turn until FindGroup returns a match.
        /// </summary>
        public override void DeleteGroup(IGroup group)
        {
            SQLiteConnection conn = null;

            try
            {
                conn = GetConnection(_filename);
                conn.Open();

                using (var transaction = conn.BeginTransaction())
                {
                    // GetGroups reads through its own, second connection. The transaction opened
                    // above is attached only to the delete commands below.
                    List<IGroup> groups = GetGroups();
                    var arranged = PrideZaBLL.ArrangeGroups(groups);

                    IGroup found = null;
                    foreach (IGroup rootGroup in arranged)
                    {
                        found = rootGroup.FindGroup(group.ID);
                        if (found != null)
                        {
                            break;
                        }
                    }

                    var flattened = found.Flatten();
                    // ids is a lazy LINQ projection, enumerated once by the loop below.
                    var ids = flattened.Select(g => g.ID);
                    using (SQLiteCommand command = conn.CreateCommand(), accountCommand = conn.CreateCommand())
                    {
                        command.Transaction = transaction;
                        accountCommand.Transaction = transaction;

                        command.CommandText = "DELETE FROM groups WHERE groupid = @groupid";
                        command.Parameters.Add("@groupid", DbType.Binary);
                        accountCommand.CommandText = "DELETE FROM accounts WHERE parentid = @parentid";
                        accountCommand.Parameters.Add("@parentid", DbType.Binary);

                        // For each ID, the group row goes first and then the accounts directly
                        // under it, both matched by the same encrypted value. Everything commits
                        // at once, so an exception part-way rolls back every delete in the set.
                        foreach (var id in ids)
                        {
                            command.Parameters["@groupid"].Value = _encryptionService.EncryptString(id);
                            command.ExecuteNonQuery();

                            accountCommand.Parameters["@parentid"].Value = _encryptionService.EncryptString(id);
                            accountCommand.ExecuteNonQuery();
                        }
                    }

                    transaction.Commit();
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (conn != null && conn.State == ConnectionState.Open)
                {
                    try { conn.Close(); }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Deletes exactly the listed groups, plus the accounts whose parentid equals one of the
        /// IDs, in one transaction. Unlike DeleteGroup, it does not look up child groups.
        /// </summary>
        public override void DeleteGroups(IEnumerable<string> groupIds)
        {
            SQLiteConnection conn = null;

            try
            {
                conn = GetConnection(_filename);
                conn.Open();

                using (var transaction = conn.BeginTransaction())
                using (SQLiteCommand command = conn.CreateCommand(), accountCommand = conn.CreateCommand())
                {
                    command.Transaction = transaction;
                    accountCommand.Transaction = transaction;

                    command.CommandText = "DELETE FROM groups WHERE groupid = @groupid";
                    command.Parameters.Add("@groupid", DbType.Binary);
                    accountCommand.CommandText = "DELETE FROM accounts WHERE parentid = @parentid";
                    accountCommand.Parameters.Add("@parentid", DbType.Binary);

                    foreach (var groupId in groupIds)
                    {
                        command.Parameters["@groupid"].Value = _encryptionService.EncryptString(groupId);
                        command.ExecuteNonQuery();

                        accountCommand.Parameters["@parentid"].Value = _encryptionService.EncryptString(groupId);
                        accountCommand.ExecuteNonQuery();
                    }

                    transaction.Commit();
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (conn != null && conn.State == ConnectionState.Open)
                {
                    try { conn.Close(); }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Reads all group rows as a flat list. Nesting exists only in ParentID, which callers such
        /// as DeleteGroup turn into a tree with ArrangeGroups. Rows that fail to decrypt or convert
        /// are logged and left out.
        /// </summary>
        public override List<IGroup> GetGroups()
        {
            SQLiteConnection conn = null;
            // Load errors go to a new ConsoleLogger, not _logger, and are not reported to the
            // caller.
            ConsoleLogger logger = new ConsoleLogger();
            var groups = new List<IGroup>();

            try
            {
                conn = GetConnection(_filename);
                conn.Open();

                using (var command = conn.CreateCommand())
                {
                    command.CommandText = "SELECT groupid, name, parentid, sortindex FROM groups";
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            try
                            {
                                GroupBase group = new GroupBase
                                {
                                    ID = _encryptionService.DecryptString(GetBytes(0, reader)),
                                    Name = _encryptionService.DecryptString(GetBytes(1, reader)),
                                    ParentID = _encryptionService.DecryptString(GetBytes(2, reader)),
                                    SortIndex = Convert.ToInt32(reader["sortindex"])
                                };

                                groups.Add(group);
                            }
                            catch (Exception ex)
                            {
                                logger.Log(string.Format("Error loading group: {0}", ex.Message), true);
                            }
                        }

                        reader.Close();
                    }
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (conn != null && conn.State == ConnectionState.Open)
                {
                    try { conn.Close(); }
                    catch { }
                }
            }

            return groups;
        }

        /// <summary>
        /// Same batch pattern as AddAccounts, except that a null logger is replaced by a new
        /// ConsoleLogger instead of _logger.
        /// </summary>
        public override void AddTemplates(IEnumerable<ITemplate> templates, ILogProvider logger)
        {
            SQLiteConnection conn = null;

            if (logger == null) 
                logger = new ConsoleLogger();

            MultipleExceptionLogger nonFatalErrors = new MultipleExceptionLogger();
            CompositeLogger compositeLogger = new CompositeLogger(logger, nonFatalErrors);

            try
            {
                conn = GetConnection(_filename);
                conn.Open();

                using (var transaction = conn.BeginTransaction())
                {
                    AddTemplates(conn, transaction, templates, compositeLogger);

                    transaction.Commit();
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (conn != null && conn.State == ConnectionState.Open)
                {
                    try { conn.Close(); }
                    catch { }
                }
            }

            if (nonFatalErrors.MessageLog.Count > 0)
            {
                nonFatalErrors.MessageLog.Insert(0, new Exception(I18nUtils.GetString("Errors", "NonFatalErrors")));
                throw new MultipleException(nonFatalErrors.MessageLog);
            }
        }

        /// <summary>
        /// Inserts each template row and then its field rows. Template fields carry a name, meta
        /// and sort index, but no value. A failing template skips its fields; a failing field is
        /// logged, and that template's other fields still go in.
        /// </summary>
        private void AddTemplates(SQLiteConnection connection, SQLiteTransaction transaction, IEnumerable<ITemplate> templates, ILogProvider logger)
        {
            using (SQLiteCommand templateCommand = connection.CreateCommand(), fieldCommand = connection.CreateCommand())
            {
                fieldCommand.Transaction = transaction;
                templateCommand.Transaction = transaction;

                templateCommand.CommandText = "INSERT INTO templates (templateid, name, shownotes, canuseredit) VALUES (@templateid, @name, @shownotes, @canuseredit)";
                templateCommand.Parameters.Add("@templateid", DbType.Binary);
                templateCommand.Parameters.Add("@name", DbType.Binary);
                templateCommand.Parameters.Add("@shownotes", DbType.Int32);
                templateCommand.Parameters.Add("@canuseredit", DbType.Int32);

                fieldCommand.CommandText = "INSERT INTO templatefields (templateid, fieldname, meta, sortindex) VALUES (@templateid, @fieldname, @meta, @sortindex)";
                fieldCommand.Parameters.Add("@templateid", DbType.Binary);
                fieldCommand.Parameters.Add("@fieldname", DbType.Binary);
                fieldCommand.Parameters.Add("@meta", DbType.Binary);
                fieldCommand.Parameters.Add("@sortindex", DbType.Int32);

                foreach (ITemplate template in templates)
                {
                    try
                    {
                        templateCommand.Parameters["@templateid"].Value = _encryptionService.EncryptString(template.ID);
                        templateCommand.Parameters["@name"].Value = _encryptionService.EncryptString(template.Name);
                        // Booleans are stored as 1/0 in INT columns, and the readers treat only 1
                        // as true.
                        templateCommand.Parameters["@shownotes"].Value = template.ShowNotes ? 1 : 0;
                        templateCommand.Parameters["@canuseredit"].Value = template.CanUserEdit ? 1 : 0;
                        templateCommand.ExecuteNonQuery();

                        fieldCommand.Parameters["@templateid"].Value = _encryptionService.EncryptString(template.ID);
                        foreach (IField field in template.Fields)
                        {
                            try
                            {
                                fieldCommand.Parameters["@fieldname"].Value = _encryptionService.EncryptString(field.Name);
                                fieldCommand.Parameters["@meta"].Value = _encryptionService.EncryptObject((int)field.Meta);
                                fieldCommand.Parameters["@sortindex"].Value = field.SortIndex;

                                fieldCommand.ExecuteNonQuery();
                            }
                            catch (Exception ex)
                            {
                                logger.Log(string.Format("Error adding field for template '{0}': {1}", template.Name, ex.Message), true);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.Log(string.Format("Error adding template: {0}", ex.Message), true);
                    }
                }
            }
        }

        /// <summary>
        /// Updates the template's name and shownotes, leaving canuseredit as stored, then replaces
        /// all its field rows, all in one transaction. Field failures are collected, the
        /// transaction still commits, and a MultipleException headed "Template was saved with
        /// errors" follows.
        /// </summary>
        public override void EditTemplate(ITemplate template)
        {
            SQLiteConnection conn = null;

            MultipleExceptionLogger nonFatalErrors = new MultipleExceptionLogger();

            try
            {
                conn = GetConnection(_filename);
                conn.Open();

                using (var transaction = conn.BeginTransaction())
                {
                    using (var command = conn.CreateCommand())
                    {
                        command.Transaction = transaction;

                        command.CommandText = "UPDATE templates SET name = @name, shownotes = @shownotes WHERE templateid = @templateid";
                        command.Parameters.AddWithValue("@name", _encryptionService.EncryptString(template.Name));
                        command.Parameters.AddWithValue("@shownotes", template.ShowNotes ? 1 : 0);
                        command.Parameters.AddWithValue("@templateid", _encryptionService.EncryptString(template.ID));
                        
                        command.ExecuteNonQuery();

                        // @templateid, bound above, still selects this template's field rows after
                        // the command text changes.
                        command.CommandText = "DELETE FROM templatefields WHERE templateid = @templateid";
                        command.ExecuteNonQuery();

                        command.CommandText = "INSERT INTO templatefields (templateid, fieldname, meta, sortindex) VALUES (@templateid, @fieldname, @meta, @sortindex)";
                        command.Parameters.Add("@fieldname", DbType.Binary);
                        command.Parameters.Add("@meta", DbType.Binary);
                        command.Parameters.Add("@sortindex", DbType.Int32);
                        foreach (IField field in template.Fields)
                        {
                            try
                            {
                                command.Parameters["@fieldname"].Value = _encryptionService.EncryptString(field.Name);
                                command.Parameters["@meta"].Value = _encryptionService.EncryptObject((int)field.Meta);
                                command.Parameters["@sortindex"].Value = field.SortIndex;

                                command.ExecuteNonQuery();
                            }
                            catch (Exception ex)
                            {
                                nonFatalErrors.Log(string.Format("Error adding field for template '{0}': {1}", template.Name, ex.Message), true);
                            }
                        }
                    }

                    transaction.Commit();
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (conn != null && conn.State == ConnectionState.Open)
                {
                    try { conn.Close(); }
                    catch { }
                }
            }

            if (nonFatalErrors.MessageLog.Count > 0)
            {
                nonFatalErrors.MessageLog.Insert(0, new Exception("Template was saved with errors"));
                throw new MultipleException(nonFatalErrors.MessageLog);
            }
        }

        /// <summary>
        /// Removes the template row, then its field rows, matched by one encrypted ID. Accounts
        /// that point at it keep their templateid; GetAccounts then finds no templates row for it
        /// and leaves them with the ID-only placeholder.
        /// </summary>
        public override void DeleteTemplate(string templateId)
        {
            SQLiteConnection conn = null;

            try
            {
                conn = GetConnection(_filename);
                conn.Open();

                using (var command = conn.CreateCommand())
                {
                    command.CommandText = "DELETE FROM templates WHERE templateid = @templateid";
                    command.Parameters.AddWithValue("@templateid", _encryptionService.EncryptString(templateId));
                    command.ExecuteNonQuery();

                    command.CommandText = "DELETE FROM templatefields WHERE templateid = @templateid";
                    command.ExecuteNonQuery();
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (conn != null && conn.State == ConnectionState.Open)
                {
                    try { conn.Close(); }
                    catch { }
                }
            }
        }

        /// <summary>
        /// A null name means no filter, so every template is returned.
        /// </summary>
        public override List<ITemplate> GetTemplates()
        {
            return GetTemplatesByName(null);
        }

        /// <summary>
        /// Returns the templates whose stored name equals the encrypted templateName, or all
        /// templates when the name is null or empty. Each template's fields are loaded by a second
        /// query. Matching is by equality of encrypted bytes, so only an exact name can match, and
        /// only if EncryptString gives the same bytes for equal text.
        /// </summary>
        public override List<ITemplate> GetTemplatesByName(string templateName)
        {
            SQLiteConnection conn = null;
            // As in GetAccounts, load errors go only to a local ConsoleLogger.
            ConsoleLogger logger = new ConsoleLogger();
            var templates = new List<ITemplate>();

            try
            {
                conn = GetConnection(_filename);
                conn.Open();

                using (var command = conn.CreateCommand())
                using (var fieldCommand = conn.CreateCommand())
                {
                    command.CommandText = "SELECT templateid, name, shownotes, canuseredit FROM templates";
                    if (!string.IsNullOrEmpty(templateName))
                    {
                        command.CommandText += " WHERE name = @name";
                        command.Parameters.AddWithValue("@name", _encryptionService.EncryptString(templateName));
                    }

                    fieldCommand.CommandText = "SELECT fieldname, meta, sortindex FROM templatefields WHERE templateid = @templateid";
                    fieldCommand.Parameters.Add("@templateid", DbType.Binary);

                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            try
                            {
                                TemplateBase template = new TemplateBase
                                {
                                    ID = _encryptionService.DecryptString(GetBytes(0, reader)),
                                    Name = _encryptionService.DecryptString(GetBytes(1, reader)),
                                    ShowNotes = Convert.ToInt32(reader["shownotes"]) == 1,
                                    CanUserEdit = Convert.ToInt32(reader["canuseredit"]) == 1
                                };

                                templates.Add(template);
                            }
                            catch (Exception ex)
                            {
                                logger.Log(string.Format("Error loading template: {0}", ex.Message), true);
                            }
                        }

                        reader.Close();
                    }

                    // Fields are loaded after the template reader is closed. A template whose
                    // field query fails stays in the list with the fields read so far.
                    foreach (ITemplate template in templates)
                    {
                        try
                        {
                            fieldCommand.Parameters["@templateid"].Value = _encryptionService.EncryptString(template.ID);
                            using (var reader = fieldCommand.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    // Meta sits at index 1 here because templatefields has no
                                    // value column.
                                    var meta = _encryptionService.DecryptString(GetBytes(1, reader));
                                    var field = new FieldBase
                                    {
                                        Name = _encryptionService.DecryptString(GetBytes(0, reader)),
                                        Meta = string.IsNullOrEmpty(meta) ? FieldMetaData.None : (FieldMetaData)Enum.Parse(typeof(FieldMetaData), meta),
                                        SortIndex = Convert.ToInt32(reader["sortindex"])
                                    };

                                    template.Fields.Add(field);
                                }

                                reader.Close();
                            }
                        }
                        catch (Exception ex)
                        {
                            logger.Log(string.Format("Error loading fields for template '{0}': {1}", template.Name, ex.Message), true);
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (conn != null && conn.State == ConnectionState.Open)
                {
                    try { conn.Close(); }
                    catch { }
                }
            }

            return templates;
        }

        /// <summary>
        /// This public form lets exceptions escape. IsConnected uses the overload that suppresses
        /// them.
        /// </summary>
        public override bool CheckPassword()
        {
            return CheckPassword(false);
        }

        public bool CheckPassword(bool suppressExceptions)
        {
            bool ret = false;

            SQLiteConnection connection = null;
            try
            {
                connection = GetConnection(_filename);
                connection.Open();

                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT value FROM meta WHERE name = @name;";
                    // The name column is encrypted too, so the search key is encrypted the same
                    // way before it is compared.
                    command.Parameters.AddWithValue("@name", _encryptionService.EncryptString("version"));

                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            var version = _encryptionService.DecryptString(GetBytes(0, reader));
                            // new Version throws on text that is not in dotted-number form, which
                            // sends control to the catch below.
                            _dbVersion = new Version(version);

                            if(_dbVersion >= new Version("1.0.0.0"))
                            {
                                ret = true;
                                // Only success is stored. A failed check leaves _isConnected as it
                                // was.
                                _isConnected = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (!suppressExceptions)
                {
                    throw ex;
                }
            }
            finally
            {
                if (connection != null && connection.State == ConnectionState.Open)
                {
                    try { connection.Close(); }
                    catch { }
                }
            }

            // Also false, without any exception, when the meta row is missing or the version is
            // below 1.0.0.0.
            return ret;
        }

        /// <summary>
        /// Creates the parent directory when it is missing, then the SQLite file, then the schema
        /// and meta rows through CreateTables.
        /// </summary>
        public override void CreateDatabase()
        {
            FileInfo file = new FileInfo(_filename);
            // file.Directory is the parent folder; constructing the FileInfo does not create
            // anything on disk.
            if (!file.Directory.Exists)
            {
                file.Directory.Create();
            }

            SQLiteConnection.CreateFile(_filename);

            CreateTables();
        }

        /// <summary>
        /// Empties the five content tables in one batch but leaves meta alone, so the version row
        /// remains and CheckPassword still succeeds afterwards.
        /// </summary>
        public override void ClearDatabase()
        {
            SQLiteConnection conn = null;

            try
            {
                conn = GetConnection(_filename);
                conn.Open();

                using (var command = conn.CreateCommand())
                {
                    command.CommandText = @"DELETE FROM accounts;
                        DELETE FROM accountfields;
                        DELETE FROM templates;
                        DELETE FROM templatefields;
                        DELETE FROM groups;
                    ";

                    command.ExecuteNonQuery();
                }
            }
            finally
            {
                if (conn != null && conn.State == ConnectionState.Open)
                {
                    try { conn.Close(); }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Each part opens its own connection, and each skips rows it cannot read, so the result
        /// can hold less than the file; ChangePassword guards against this by counting rows.
        /// </summary>
        public override DatabaseContents ReadDatabase()
        {
            return new DatabaseContents
            {
                Accounts = GetAccounts(),
                Groups = GetGroups(),
                Templates = GetTemplates()
            };
        }

        /// <summary>
        /// Adds accounts, then groups, then templates, each in its own transaction. Each adder
        /// throws MultipleException after committing when any item failed. So a failure among
        /// accounts stops groups and templates from being imported, while the accounts already
        /// committed stay.
        /// </summary>
        public override void ImportDatabase(DatabaseContents contents, ILogProvider logger)
        {
            AddAccounts(contents.Accounts, logger);
            AddGroups(contents.Groups, logger);
            AddTemplates(contents.Templates, logger);
        }

        /// <summary>
        /// Builds the schema in a single multi-statement batch, then writes the meta rows. Text
        /// columns are BLOB because values arrive already encrypted; created and modified are
        /// DATETIME, and triggers fill them.
        /// </summary>
        public void CreateTables()
        {
            SQLiteConnection conn = null;

            try
            {
                conn = GetConnection(_filename);
                conn.Open();

                using (var command = conn.CreateCommand())
                {
                    // The triggers keep timestamps current. Inserting an account sets created and
                    // modified to now, updating an account sets modified, and updating an
                    // accountfields row touches its account's modified. The composite keys on
                    // templatefields and accountfields forbid two fields of the same name under
                    // one owner.
                    command.CommandText = @"CREATE TABLE accounts (
                            accountid BLOB PRIMARY KEY NOT NULL,
                            name BLOB NOT NULL,
                            parentid BLOB,
                            templateid BLOB,
                            created DATETIME NOT NULL,
                            modified DATETIME NOT NULL,
                            icon BLOB,
                            notes BLOB,
                            autotype BLOB
                        );
                        CREATE TRIGGER accountUpdateTime AFTER UPDATE ON accounts
                        BEGIN
                             UPDATE accounts SET modified = DATETIME('NOW') WHERE rowid = new.rowid;
                        END;
                        CREATE TRIGGER accountInsertTime AFTER INSERT ON accounts
                        BEGIN
                             UPDATE accounts SET created = DATETIME('NOW') WHERE rowid = new.rowid;
                             UPDATE accounts SET modified = DATETIME('NOW') WHERE rowid = new.rowid;
                        END;
                        CREATE TABLE templates (
                            templateid BLOB PRIMARY KEY NOT NULL,
                            name BLOB NOT NULL,
                            shownotes int NOT NULL DEFAULT 1,
                            canuseredit INT NOT NULL DEFAULT 1
                        );
                        CREATE TABLE templatefields (
                            templateid BLOB NOT NULL,
                            fieldname BLOB NOT NULL,
                            meta BLOB,
                            sortindex int NOT NULL DEFAULT 0,
                            PRIMARY KEY (templateid, fieldname)
                        );
                        CREATE TABLE accountfields (
                            accountid BLOB NOT NULL,
                            fieldname BLOB NOT NULL,
                            fieldvalue BLOB,
                            meta BLOB,
                            sortindex int NOT NULL DEFAULT 0,
                            PRIMARY KEY (accountid, fieldname)
                        );
                        CREATE TRIGGER fieldLastMod AFTER UPDATE on accountfields
                        BEGIN
                            UPDATE accounts SET modified = DATETIME('NOW') WHERE accountid = new.accountid;
                        END;
                        CREATE TABLE groups (
                            groupid BLOB PRIMARY KEY NOT NULL, 
                            name BLOB NOT NULL,
                            parentid BLOB, 
                            sortindex int NOT NULL DEFAULT 0
                        );
                        CREATE TABLE meta (
                            name BLOB PRIMARY KEY NOT NULL,
                            value BLOB
                        );
                    ";

                    command.ExecuteNonQuery();

                    command.CommandText = "INSERT INTO meta (name, value) VALUES (@name, @value);";
                    command.Parameters.Add("@name", DbType.Binary);
                    command.Parameters.Add("@value", DbType.Binary);

                    // version comes from Constants.GetVersion() and is what CheckPassword reads
                    // back. platform is otherwise only carried along when ChangePassword copies
                    // the meta rows.
                    var metaRows = new Dictionary<string, object>
                    {
                        { "version", Constants.GetVersion().ToString() },
                        { "platform", "WPF" }
                    };

                    foreach (var kvp in metaRows)
                    {
                        command.Parameters["@name"].Value = _encryptionService.EncryptString(kvp.Key);
                        command.Parameters["@value"].Value = _encryptionService.EncryptObject(kvp.Value);
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (conn != null && conn.State == ConnectionState.Open)
                {
                    try { conn.Close(); }
                    catch { }
                }
            }
        }

        /// <summary>
        /// (Re)Encrypts the database using the encryption key specified.
        /// </summary>
        /// <remarks>
        /// THIS PROCEDURE CAN BE DESTRUCTIVE.  Make a backup first!
        /// </remarks>
        public override void ChangePassword(string newPassword)
        {
            // Everything is read with the old key before the transaction starts. This in-memory
            // copy is what gets written back under the new key.
            DatabaseContents dbContents = ReadDatabase();

            SQLiteConnection conn = null;
            MultipleExceptionLogger errors = new MultipleExceptionLogger();
            // Put back when the change does not commit, as the file then keeps the old key.
            string oldPassword = Encryption.EncryptionKey;
            try
            {
                conn = GetConnection(_filename);
                conn.Open();

                using (var transaction = conn.BeginTransaction())
                {
                    // Holds meta rows as decrypted text, so they survive the key change and can be
                    // re-encrypted.
                    var metaList = new List<KeyValuePair<string, string>>();

                    using (var command = conn.CreateCommand())
                    {
                        command.Transaction = transaction;

                        // Rows the read above skipped would be lost by the delete, so the change
                        // stops here unless every stored row was read.
                        command.CommandText = "SELECT (SELECT COUNT(*) FROM accounts) + (SELECT COUNT(*) FROM groups) + (SELECT COUNT(*) FROM templates)"
                            + " + (SELECT COUNT(*) FROM accountfields WHERE accountid IN (SELECT accountid FROM accounts))"
                            + " + (SELECT COUNT(*) FROM templatefields WHERE templateid IN (SELECT templateid FROM templates))";
                        // Example: 3 accounts with 2 fields each, 1 group, and 1 template with 4
                        // fields give 3 + 1 + 1 + 6 + 4 = 15 on both sides. Field rows whose owner
                        // row is gone are left out of the SQL count, just as ReadDatabase only
                        // reads fields through owners it loaded. A mismatch throws before anything
                        // is deleted.
                        if (Convert.ToInt32(command.ExecuteScalar()) != dbContents.Accounts.Count + dbContents.Groups.Count + dbContents.Templates.Count
                            + dbContents.Accounts.Sum(a => a.Fields.Count) + dbContents.Templates.Sum(t => t.Fields.Count))
                        {
                            throw new InvalidOperationException("Some rows could not be read, so the password was not changed.");
                        }

                        // Delete the existing data
                        command.CommandText = @"DELETE FROM accounts;
                                DELETE FROM accountfields;
                                DELETE FROM templates;
                                DELETE FROM templatefields;
                                DELETE FROM groups;";
                        // Runs inside the transaction, so the data comes back if the change does
                        // not commit.
                        command.ExecuteNonQuery();

                        // Read in the meta information before encryption password changes
                        command.CommandText = "SELECT name, value FROM meta";
                        // Read while the old key is still set. The order matters, because the rows
                        // must be decrypted with the key they were written under.
                        var metaReader = command.ExecuteReader();
                        while (metaReader.Read())
                        {
                            metaList.Add(new KeyValuePair<string, string>(_encryptionService.DecryptString(GetBytes(0, metaReader)), _encryptionService.DecryptString(GetBytes(1, metaReader))));
                        }
                        metaReader.Close();

                        // Change the encryption key to the new one
                        Encryption.EncryptionKey = newPassword;

                        // Replace the meta information with the newly encrypted values
                        command.CommandText = "DELETE FROM meta";
                        // Both columns of meta are encrypted, so every row is deleted and
                        // reinserted under the new key.
                        command.ExecuteNonQuery();
                        command.CommandText = "INSERT INTO meta (name, value) VALUES (@name, @value);";
                        command.Parameters.Add("@name", DbType.Binary);
                        command.Parameters.Add("@value", DbType.Binary);
                        foreach (var kvp in metaList)
                        {
                            command.Parameters["@name"].Value = _encryptionService.EncryptString(kvp.Key);
                            // Re-encrypted with EncryptString from the decrypted text.
                            command.Parameters["@value"].Value = _encryptionService.EncryptString(kvp.Value);
                            command.ExecuteNonQuery();
                        }
                    }

                    // Each collection is re-added separately, so a failure in one does not stop
                    // the others. AddAccounts and friends log per-item failures to errors without
                    // throwing.
                    try
                    {
                        // The helpers attach their commands to this transaction, so the re-added
                        // rows commit or roll back together with the deletes above.
                        AddAccounts(conn, transaction, dbContents.Accounts, errors);
                    }
                    catch (Exception ex)
                    {
                        errors.MessageLog.Add(ex);
                    }
                    try
                    {
                        AddGroups(conn, transaction, dbContents.Groups, errors);
                    }
                    catch (Exception ex)
                    {
                        errors.MessageLog.Add(ex);
                    }
                    try
                    {
                        AddTemplates(conn, transaction, dbContents.Templates, errors);
                    }
                    catch (Exception ex)
                    {
                        errors.MessageLog.Add(ex);
                    }

                    // The commit happens only when no errors were collected; otherwise the
                    // transaction rolls back, and the old key is put back below.
                    if (errors.MessageLog.Count == 0)
                    {
                        // When errors exist, leaving the using block disposes the transaction
                        // uncommitted. That rolls back deletes and inserts alike, and the file
                        // keeps its old key and data.
                        transaction.Commit();
                    }
                }
            }
            catch
            {
                // Any exception, including the row-count mismatch, restores the old key before
                // rethrowing; disposing the uncommitted transaction has already rolled it back.
                Encryption.EncryptionKey = oldPassword;
                throw;
            }
            finally
            {
                if (conn != null && conn.State == ConnectionState.Open)
                {
                    try { conn.Close(); }
                    catch { }
                }
            }

            if (errors.MessageLog.Count > 0)
            {
                // Restores the old key to match the rolled-back file before reporting the
                // collected errors.
                Encryption.EncryptionKey = oldPassword;
                errors.MessageLog.Insert(0, new Exception(I18nUtils.GetString("Errors", "NonFatalErrors")));
                throw new MultipleException(errors.MessageLog);
            }
        }

        /// <summary>
        /// Returns a new, unopened connection on every call. Each caller opens it and closes it in
        /// its own finally block.
        /// </summary>
        private static SQLiteConnection GetConnection(string filename)
        {
            return new SQLiteConnection(string.Format(SQLiteConnectionString, filename));
        }

        /// <summary>
        /// Reads a whole BLOB column into a new array. A NULL column gives null rather than an
        /// empty array, and callers pass that null on to DecryptString.
        /// </summary>
        static byte[] GetBytes(int columnIndex, IDataRecord reader)
        {
            if (reader.IsDBNull(columnIndex))
                return null;

            // With a null buffer, IDataRecord.GetBytes returns the field's total length. The
            // second call then copies that many bytes from offset 0, e.g. a 48-byte value gives
            // size 48 and one 48-byte copy.
            long size = reader.GetBytes(columnIndex, 0, null, 0, 0); //get the length of data
            byte[] bytes = new byte[size];
            reader.GetBytes(columnIndex, 0, bytes, 0, bytes.Length);
            return bytes;
        }
    }
}
