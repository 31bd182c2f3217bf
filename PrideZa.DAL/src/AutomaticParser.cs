/*
 * Finds out what kind of database file it is given by trying a fixed list of readers one after
 * another and returning the first one that accepts the file. The order is: SQLite without
 * encryption, SQLite with AES, XML without encryption, XML with AES, the legacy format, legacy
 * XML, and Keepass 2.x XML. Each attempt builds a reader and then calls CheckPassword or
 * CanLoadContents on it. Every failure is logged and the search moves on, and it ends with null if
 * nothing matches. Readers built for failed attempts are dropped, and only the winning one is
 * returned.
 */
using System;
using PrideZa.Core;

namespace PrideZa.DAL
{
    public class AutomaticParser
    {
        /// <summary>
        /// The order of attempts decides the result: a file that passes an earlier check is never
        /// offered to a later reader. Returns null rather than throwing when no reader matches, so
        /// callers must check for null.
        /// </summary>
        public static IReadOnlyDatabase GetDatabaseProvider(string filename, ILogProvider logger)
        {
            // Check if file exists first
            if (!System.IO.File.Exists(filename))
                throw new PrideZaException(I18nUtils.GetString("Errors", "FileDoesNotExist"), 232);

            // Every log call below goes through this logger, so a null argument is replaced here
            // before any of them runs.
            if (logger == null)
                logger = new ConsoleLogger();
            
            // The same value goes to both AES attempts and is not changed anywhere in this method.
            var password = String.Empty;

            // SQLite, NullEncrypt
            SQLiteProvider sqliteProvider;
            // Each attempt sits in its own try block, so an exception from a constructor or a
            // check only ends that attempt. The message is printed to the console and also logged,
            // and then the next reader is tried.
            try
            {
                logger.Log("Trying SQLite provider (No encryption)...", StatusMessage.StatusMessageType.Other);
                sqliteProvider = new SQLiteProvider(filename, new NullEncryptionService());
                // A false result and an exception end in the same error log line, so the log does
                // not show which of the two happened.
                if (sqliteProvider.CheckPassword())
                {
                    logger.Log("Detected SQLite database", StatusMessage.StatusMessageType.Success);
                    return sqliteProvider;
                }
                logger.Log("Invalid password or not an SQLite database", StatusMessage.StatusMessageType.Error);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                logger.Log("Invalid password or not an SQLite database", StatusMessage.StatusMessageType.Error);
            }

            // SQLite, Aes256Encrypt
            SQLiteProvider sqliteAesProvider;
            try
            {
                logger.Log("Trying SQLite provider (AES 256 encryption)...", StatusMessage.StatusMessageType.Other);
                // Unlike the first attempt, this one supplies an encryption service built from the
                // password above.
                sqliteAesProvider = new SQLiteProvider(filename, new Aes256EncryptionService(password));
                if (sqliteAesProvider.CheckPassword())
                {
                    logger.Log("Detected SQLite database", StatusMessage.StatusMessageType.Success);
                    return sqliteAesProvider;
                }
                logger.Log("Invalid password or not an SQLite database", StatusMessage.StatusMessageType.Error);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                logger.Log("Invalid password or not an SQLite database", StatusMessage.StatusMessageType.Error);
            }

            // XML, NullEncrypt
            XmlProvider xmlProvider;
            try
            {
                logger.Log("Trying XML provider (No encryption)...", StatusMessage.StatusMessageType.Other);
                xmlProvider = new XmlProvider(filename, new NullEncryptionService());
                if (xmlProvider.CheckPassword())
                {
                    logger.Log("Detected XML file", StatusMessage.StatusMessageType.Success);
                    return xmlProvider;
                }
                logger.Log("Invalid password or not an XML file", StatusMessage.StatusMessageType.Error);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                logger.Log("Invalid password or not an XML file", StatusMessage.StatusMessageType.Error);
            }

            // XML, Aes256Encrypt
            XmlProvider xmlAesProvider;
            try
            {
                logger.Log("Trying XML provider (AES 256 encryption)...", StatusMessage.StatusMessageType.Other);
                xmlAesProvider = new XmlProvider(filename, new Aes256EncryptionService(password));
                if (xmlAesProvider.CheckPassword())
                {
                    logger.Log("Detected XML file", StatusMessage.StatusMessageType.Success);
                    return xmlAesProvider;
                }
                logger.Log("Invalid password or not an XML file", StatusMessage.StatusMessageType.Error);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                logger.Log("Invalid password or not an XML file", StatusMessage.StatusMessageType.Error);
            }

            // PrideZa Legacy
            LegacyProvider legacyProvider;
            try
            {
                logger.Log("Trying PrideZa legacy provider...", StatusMessage.StatusMessageType.Other);
                // The LegacyProvider constructor reads a 16-byte IV from the start of the file and
                // throws if the file is 16 bytes or shorter. That exception is caught below and
                // the search goes on.
                legacyProvider = new LegacyProvider(filename);
                // For the legacy format, the check passes only when the first decrypted line ends
                // with "prideza", compared without regard to case.
                if (legacyProvider.CheckPassword())
                {
                    logger.Log("Detected PrideZa legacy database", StatusMessage.StatusMessageType.Success);
                    return legacyProvider;
                }
                logger.Log("Invalid password or not a legacy database", StatusMessage.StatusMessageType.Error);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                logger.Log("Invalid password or not a legacy database", StatusMessage.StatusMessageType.Error);
            }

            // PrideZa Legacy XML File
            LegacyXMLParser parser;
            try
            {
                logger.Log("Trying PrideZa legacy XML provider...", StatusMessage.StatusMessageType.Other);
                // The two XML readers in this block and the next one also receive the logger.
                parser = new LegacyXMLParser(filename, logger);
                // These readers are tested with CanLoadContents instead of CheckPassword.
                if (parser.CanLoadContents())
                {
                    logger.Log("Detected PrideZa legacy XML database", StatusMessage.StatusMessageType.Success);
                    return parser;
                }
                logger.Log("Invalid password or not a legacy XML database", StatusMessage.StatusMessageType.Error);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                logger.Log("Not a legacy XML database", StatusMessage.StatusMessageType.Error);
            }

            // Keepass 2.x XML File
            Keepass2xParser keepass2x;
            try
            {
                logger.Log("Trying Keepass 2.x XML File provider...", StatusMessage.StatusMessageType.Other);
                keepass2x = new Keepass2xParser(filename, logger);
                if (keepass2x.CanLoadContents())
                {
                    logger.Log("Detected Keepass 2.x XML File", StatusMessage.StatusMessageType.Success);
                    return keepass2x;
                }
                logger.Log("Invalid password or not a Keepass 2.x XML File", StatusMessage.StatusMessageType.Error);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                logger.Log("Not a Keepass 2.x XML File", StatusMessage.StatusMessageType.Error);
            }

            logger.Log("File type not recognized", StatusMessage.StatusMessageType.Error);
            // Reached only after all seven attempts have failed or thrown.
            return null;
        }
    }
}
