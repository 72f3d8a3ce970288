namespace irdbTest
{
    /// <summary>
    /// The names that the subprograms print and the database files' extension.
    /// </summary>
    public static class DBConfig
    {
        public const string TestProg = "irdbTest";
        public const string DatabaseFileDesc = "irdb";
        public const string FileExt = ".irdb";
    }
}
