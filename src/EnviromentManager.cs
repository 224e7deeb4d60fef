/*
 * Loads the scene models once from the content pipeline and hands them out through getters, along
 * with one fixed placement point for the environment.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace DragonChess
{
    class EnviromentManager
    {
        Model enviroment;
        Model cornerTile;
        Model boardBaseLarge;
        Model boardBaseSmall;
        Model sky;
        Vector3 position = new Vector3(0,0,0);

        public EnviromentManager(ContentManager content)
        {
            enviroment = content.Load<Model>("Models/CastleTest");
            cornerTile = content.Load<Model>("Models/Corner_Tile");
            // getBoardBase returns the BoardBase asset and getRegularBoardBase returns BoardBase2.
            boardBaseLarge = content.Load<Model>("Models/BoardBase");
            boardBaseSmall = content.Load<Model>("Models/BoardBase2");
            sky = content.Load<Model>("Models/SkyPlane/Sky_Box");
            // The only change to position: it sits at (0, -15, 0), which getPosition returns by
            // value since Vector3 is a struct.
            position.Y = -15;
        }

        public Model getModel()
        {
            return enviroment;
        }

        public Model getCornerTile()
        {
            return cornerTile;
        }

        public Model getBoardBase()
        {
            return boardBaseLarge;
        }

        public Model getRegularBoardBase()
        {
            return boardBaseSmall;
        }

        public Vector3 getPosition()
        {
            return position;
        }

        public Model getSkyPlane()
        {
            return sky;
        }
    }
}
