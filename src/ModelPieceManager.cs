/*
 * Loads the fourteen piece models once and returns each by integer ID, along with a matching
 * display name. IDs 0 to 6 are white and 7 to 13 black, both in the order Bishop, Dragon, King,
 * Knight, Pawn, Queen, Rook, so subtracting 7 from a black ID gives its white counterpart.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace DragonChess
{
    class ModelPieceManager
    {
        /// <summary>
        /// Both arrays share one index, so pieces[i] and names[i] describe the same piece.
        /// </summary>
        Model[] pieces = new Model[14];
        string[] names = new string[14];

        public ModelPieceManager(ContentManager content)
        {
            // Each asset path is the colour prefix plus a suffix: "_Bishop" gives
            // "Models/White_Bishop", while the Dragon and Pawn suffixes have no underscore and
            // give "Models/WhiteDragon" and "Models/WhitePawn".
            String p = "Models/White";
            pieces[0] = content.Load<Model>(p+"_Bishop");
            pieces[1] = content.Load<Model>(p+"Dragon");
            pieces[2] = content.Load<Model>(p+"_King");
            pieces[3] = content.Load<Model>(p+"_Knight");
            pieces[4] = content.Load<Model>(p+"Pawn");
            pieces[5] = content.Load<Model>(p+"_Queen");
            pieces[6] = content.Load<Model>(p+"_Rook");

            p = "Models/Black";
            pieces[7] = content.Load<Model>(p + "_Bishop");
            pieces[8] = content.Load<Model>(p + "Dragon");
            pieces[9] = content.Load<Model>(p + "_King");
            pieces[10] = content.Load<Model>(p + "_Knight");
            pieces[11] = content.Load<Model>(p + "Pawn");
            pieces[12] = content.Load<Model>(p + "_Queen");
            pieces[13] = content.Load<Model>(p + "_Rook");

            names[0] = "White Bishop";
            names[1] = "White Dragon";
            names[2] = "White King";
            names[3] = "White Knight";
            names[4] = "White Pawn";
            names[5] = "White Queen";
            names[6] = "White Rook";

            names[7] = "Black Bishop";
            names[8] = "Black Dragon";
            names[9] = "Black King";
            names[10] = "Black Knight";
            names[11] = "Black Pawn";
            names[12] = "Black Queen";
            names[13] = "Black Rook";
        }

        public Model getPiece(int pieceID)
        {
            // Out-of-range IDs return null rather than throwing; for example, 9 gives the black
            // king and 14 gives null.
            if (pieceID < 0 || pieceID >= pieces.Length)
            {
                return null;
            }
            return pieces[pieceID];
        }

        public String getName(int pieceID)
        {
            // The check uses pieces.Length, which equals names.Length, so an invalid ID yields an
            // empty string.
            if (pieceID < 0 || pieceID >= pieces.Length)
            {
                return "";
            }
            return names[pieceID];
        }
    }
}
