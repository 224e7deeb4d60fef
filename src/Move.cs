/*
 * Carries one move as from and to board coordinates, plus codes for the piece moved and taken.
 */
using System.Linq;

using Microsoft.Xna.Framework;

namespace DragonChess
{
    class Move
    {
        public Vector2 from;
        public Vector2 to;
        public int pieceTaken;
        public int pieceMoved;

        public Move(Vector2 from, Vector2 to)
        {
            this.from = from;
            this.to = to;
        }
    }
}
