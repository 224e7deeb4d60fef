/*
 * Moves one piece along a straight line over a fixed duration while lifting it on a sine arc. For
 * castling, it chains a second run for the castle piece. startTime holds -111 until
 * getMovingPiecePosition starts the clock on its first call. stillAnimating reports progress and,
 * when the first run of a castling ends, swaps in move2 and resets the clock.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace DragonChess
{
    class Animation
    {
        public Move move;
        public float duration;
        public int movingPiece;
        public int destroyedPiece;
        public CameraManager camera;
        public Move move2;
        public bool castling;
        public bool run2;
        public int castle;
        public bool secondPieceAcknowledged;

        /// <summary>
        /// -111 marks a clock not yet started; stillAnimating treats it as still running.
        /// </summary>
        public double startTime = -111;
        public double rotateTime = 500;

        private double angleWhite = 4.69593668;
        private double angleBlack = 1.56352079;

        private float px;
        private float py;
        private float pz;

        public Vector3 getMovingPiecePosition(GameTime gameTime)
        {
            // After the animation ends, the last computed position is returned so the piece rests
            // where it finished. The clock is started after this test, which restarts it for the
            // castle's run.
            if (!stillAnimating(gameTime))
                return new Vector3(px, py, pz);
            if (startTime == -111)
                startTime = gameTime.TotalGameTime.TotalMilliseconds;

            float numberOfStepsInXDirection = move.to.X - move.from.X;
            float numberOfStepsInYDirection = move.to.Y - move.from.Y;
            float knightPower = 150f;
            if (run2)
                knightPower = 210f;

            // Fraction of the run elapsed, from 0 up to below 1 here, since stillAnimating has
            // just confirmed time remains. Example: 500 ms into a 1000 ms run from (4,0) to (6,0)
            // gives px 5 and pz 150 * sin(pi/2) = 150, the top of the arc.
            float timeFraction = (float)(gameTime.TotalGameTime.TotalMilliseconds - startTime) / duration;
            px = numberOfStepsInXDirection * timeFraction + move.from.X;
            py = numberOfStepsInYDirection * timeFraction + move.from.Y;
            pz = knightPower * (float)Math.Sin(Math.PI * timeFraction);
            return new Vector3(px, py, pz);
        }

        public bool stillAnimating(GameTime gameTime)
        {
            if (startTime == -111)
                return true;

            if (castling && !run2 && (gameTime.TotalGameTime.TotalMilliseconds - startTime > duration))
            {
                run2 = true;
                startTime = -111;
                move = move2;
                movingPiece = castle;
                // destroyedPiece becomes -1 so the castle's run captures nothing.
                destroyedPiece = -1;
                return true;
            }

            return (gameTime.TotalGameTime.TotalMilliseconds - startTime < duration);
        }
    }
}
