namespace CyneVik.Utils
{
    public static class Godmode
    {
        /// <summary>
        /// True only when the saved godMode flag is set.
        /// </summary>
        public static bool AmIGod()
        {
            return PlayerPrefsX.GetBool("godMode", false);
        }
    }
}
