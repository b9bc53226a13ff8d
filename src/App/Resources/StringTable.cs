// Stand-in for the program's hidden string table, whose data is not in the repository: every
// lookup returns the id itself as text (GetString(9754) is "9754"), so captions and messages show
// numbers while two lookups of the same id still compare equal.
namespace App.Resources
{
    internal static class StringTable
    {
        public static string Get(int id)
        {
            return id.ToString();
        }

        public static string GetString(int id)
        {
            return Get(id);
        }

        public static string c4456793570587412cb22392b3187db61(int id)
        {
            return Get(id);
        }
    }
}
