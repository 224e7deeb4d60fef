/*
 * One board square holding a piece code, its model and an accessibility flag set at construction.
 */
using Microsoft.Xna.Framework.Graphics;

namespace DragonChess
{
    class Tile
    {
        public int piece;
        public Model tileModel;
        bool accessible;
        public Tile(Model tileModel, bool accessible)
        {
            this.tileModel = tileModel;
            this.accessible = accessible;
        }
    }
}
