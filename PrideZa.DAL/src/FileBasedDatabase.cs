namespace PrideZa.DAL
{
    /// <summary>
    /// Provides a base class for databases that rely on a file being accessible 
    /// through a file system.
    /// </summary>
    public abstract class FileBasedDatabase
    {
        /// <summary>
        /// The filename or unique identifier to use.
        /// </summary>
        protected string _filename;

        /// <summary>
        /// Gets or sets the name of the file being used by the
        /// database instance.
        /// </summary>
        public string FileName
        {
            get { return _filename; }
            set { _filename = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileBasedDatabase"/> class.
        /// </summary>
        protected FileBasedDatabase(string fileName)
        {
            // The name is stored as given; null or empty is not rejected here, and CheckPassword
            // reports false for it.
            _filename = fileName;
        }
    }
}
