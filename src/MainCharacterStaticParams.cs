namespace MainCharacter
{
    /// <summary>
    /// Parameters of the main character kept for the whole game.
    /// </summary>
    public static class StaticParams
    {
        // Which character the player plays.
        public static int CharID { get; private set; }

        public static void SetCharID(int id)
        {
            CharID = id;
        }
    }
}
