namespace irdbTest
{
    public static class StringExtensions
    {
        /// <summary>
        /// The last n characters, or the whole string when it is shorter.
        /// </summary>
        public static string Right(this string s, int n)
        {
            return s.Length <= n ? s : s.Substring(s.Length - n);
        }
    }
}
