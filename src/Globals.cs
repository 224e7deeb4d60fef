using Microsoft.Xna.Framework;

namespace DragonChess
{
    /// <summary>
    /// Game-wide state shared as static fields, so every screen and piece reads and writes the same
    /// values; nothing here resets them between games.
    /// </summary>
    static class Globals
    {
        public static Vector2 promotionLocation; //Where we move the board on a promotion
        public static int promotePlayer;

        public enum pieces
        {
            WhiteBishop,
            WhiteDragon,
            WhiteKing,
            WhiteKnight,
            WhitePawn,
            WhiteQueen,
            WhiteRook,
            BlackBishop,
            BlackDragon,
            BlackKing,
            BlackKnight,
            BlackPawn,
            BlackQueen,
            BlackRook
        }

        //Player stuff
        public static bool[] playerIsHuman = new bool[2]; //0 = Player 1, 1 = Player 2
        /// <summary>
        /// -1 means no piece has been taken.
        /// </summary>
        public static int pieceTaken = -1;
        public static bool promotion = false; //If we can promote

        public static bool holdPose = false;
        
        /// <summary>
        /// Three slots while playerIsHuman has two, so per-player indexing differs between these
        /// arrays.
        /// </summary>
        public static int[] numMoves = new int[3]; //Counts the number of moves the player has taken

        //Controlling board
        public static PlayerIndex[] playerIndexes;
        public static PlayerIndex P1Index;
        public static PlayerIndex P2Index;
        /// <summary>
        /// Flags say whether P1Index and P2Index have been assigned yet.
        /// </summary>
        public static bool haveP1Index = false;
        public static bool haveP2Index = false;
        public static int playerWhoPaused;
    }
}
