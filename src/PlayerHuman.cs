/*
 * Drives a human player's turn from one gamepad: a cursor moves over the board, the own piece
 * under it previews its destinations, and A commits selections and moves. Update runs input only
 * while thinking, records the tile before input, and starts a camera shift with a timestamp
 * whenever the cursor changes. A move to a listed destination ends thinking, sets animating,
 * builds an Animation (with a second castle run for castling) and hands the Move to the board.
 * Globals.holdPose is shared state: while it is set, the per-frame preview is skipped and the held
 * piece's destinations stay shown.
 */
using System;
using System.Collections.Generic;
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
    class PlayerHuman : Player
    {
        Vector2 chosenPiece;
        Vector2 prevChosenTile;

        double selectedTime;
        PlayerIndex playerIndex;

        /// <summary>
        /// Edge flags for A and B so each acts once, on release.
        /// </summary>
        private bool butAprevDown;

        private bool butBprevDown;

        /// <summary>
        /// Set while the right stick is held so a click changes the camera once.
        /// </summary>
        private bool rightStickCliked;

        /// <summary>
        /// Stick tilt past 0.5 on an axis counts as a direction, both for moving and for
        /// anyButtonPressed.
        /// </summary>
        private float sensitivity = 0.5f;

        public PlayerHuman(int playerColour, PlayerIndex playerIndex, ContentManager content)
        {
            isHuman = true;

            // Names are zero-padded to two digits: i 0 loads -01 and i 9 loads -10. Only -01 to
            // -07 load for collisions.
            for (int i = 0; i < 7; ++i)
                if (i < 9)
                    collide[i] = content.Load<SoundEffect>("Sounds/Final/std_collision-0" + (i + 1));
                else
                    collide[i] = content.Load<SoundEffect>("Sounds/Final/std_collision-" + (i + 1));

            for (int i = 0; i < 14; ++i)
                if (i < 9)
                    select[i] = content.Load<SoundEffect>("Sounds/Final/std_pick-0" + (i + 1));
                else
                    select[i] = content.Load<SoundEffect>("Sounds/Final/std_pick-" + (i + 1));

            for (int i = 0; i < 10; ++i)
                if (i < 9)
                    place[i] = content.Load<SoundEffect>("Sounds/Final/std_place-0" + (i + 1));
                else
                    place[i] = content.Load<SoundEffect>("Sounds/Final/std_place-" + (i + 1));
            dragonSound[0] = content.Load<SoundEffect>("Sounds/dce_dragon-footstep2");

            dragonSound[1] = content.Load<SoundEffect>("Sounds/dce_dragon-attack-roar");

            this.playerColour = playerColour;
            this.playerIndex = playerIndex;
            // The cursor starts at tile (4, 4).
            selectedTile.X = 4;
            selectedTile.Y = 4;
        }

        /// <summary>
        /// Order matters: checkInBounds indexes its turn table by (int)dir.
        /// </summary>
        enum direction
        {
            left,
            right,
            up,
            down,
        };

        public override void Update(GameTime gameTime, Board board, bool playerTurn, int cameraAngle)
        {
            avatarAnimation.Update(gameTime.ElapsedGameTime, true);
            if (playerTurn)
            {
                if (thinking)
                {
                    updateTime(gameTime);
                    // Repeat delay for a held direction: 150 ms with the centred view, 185 ms
                    // otherwise.
                    if (centerBoard)
                        waitTime = 150;
                    else
                        waitTime = 185;


                    // During a camera shift prevChosenTile keeps the tile the shift started from,
                    // which getPreviousSelected returns.
                    if (!animateCameraShift)
                        prevChosenTile = new Vector2(selectedTile.X, selectedTile.Y);
                    handleGameInput(gameTime, board, cameraAngle);
                    
                    if (!animateCameraShift)
                    {
                        // A cursor change starts a shift, stamped in selectedTime for
                        // getTimeOfNewSelection.
                        if ((prevChosenTile.X != selectedTile.X || prevChosenTile.Y != selectedTile.Y))
                        {

                            selectedTime = gameTime.TotalGameTime.TotalMilliseconds;
                            animateCameraShift = true;
                        }
                    }

                }
                if (animating)
                    updateAnimation(gameTime, board);
            }
        }

        public override void setThinking(bool thinking)
        {
            this.thinking = thinking;
        }

        int waitTime = 150;

        private void handleGameInput(GameTime gameTime, Board board, int cameraAngle)
        {
            //Grab the current button state/pressed btuttons
            GamePadState gps = GamePad.GetState(playerIndex);
            GamePadButtons buttonCurrentState = gps.Buttons;
            
            // X toggles centerBoard on release, so holding it flips the view once.
            if (buttonCurrentState.X == ButtonState.Pressed)
                prevXdown = true;

            //If x button is pressed then the camera will shift to see over the board
            if (prevXdown && buttonCurrentState.X == ButtonState.Released)
            {
                prevXdown = false;
                centerBoard = !centerBoard;
            }
            // Preview only: while no piece is held, the own piece under the cursor shows its
            // destinations each frame, without sound or a move.
            if (!Globals.holdPose)
                checkPieceSelected(board, gameTime.TotalGameTime.TotalMilliseconds, false);

            // A acts on the frame it is seen released, committing a selection or a move.
            if (buttonCurrentState.A == ButtonState.Pressed)
                butAprevDown = true;
            else if (butAprevDown)
            {
                //Not guaranteed, but small lag will work just as well
                butAprevDown = false;
                checkPieceSelected(board, gameTime.TotalGameTime.TotalMilliseconds, true);
            }

            // Releasing B drops the held piece and clears the shown destinations.
            if (gps.Buttons.B == ButtonState.Pressed)
                butBprevDown = true;
            else if (butBprevDown == true)
            {
                butBprevDown = false;
                Globals.holdPose = false;
                possibleDestinations = new LinkedList<Vector2>();
            }

            if (gps.IsButtonDown(Buttons.RightStick))
            {
                if (!rightStickCliked)
                {
                    // playerColour 1 snaps to the black camera; any other value snaps to the white
                    // one.
                    if (playerColour == 1)
                    {
                        camera.changeToBlackCamera();
                    }
                    else
                    {
                        camera.changeToWhiteCamera();
                    }
                }
                rightStickCliked = true;
            }
            else
            {
                rightStickCliked = false;
            }

            // With no direction held the delay resets, so the next push moves at once. While a
            // direction is held, the cursor steps once per waitTime, for example every 185 ms off
            // the centred view.
            if (!anyButtonPressed(gps))
                lastButPressTime = 0;

            if ((gameTime.TotalGameTime.TotalMilliseconds - lastButPressTime) < waitTime)
            {
                return;
            }

            // Screen directions map to board axes by the camera quarter: down is X+1 at angle 0,
            // Y-1 at 1, X-1 at 2 and Y+1 at 3, and the other directions turn the same way. The
            // vertical and horizontal blocks both run in one frame, so a diagonal tilt moves both
            // axes; an angle outside 0 to 3 moves nothing.
            if (gps.DPad.Down == ButtonState.Pressed || gps.ThumbSticks.Left.Y < -sensitivity)
            {
                lastButPressTime = gameTime.TotalGameTime.TotalMilliseconds;
                if (cameraAngle == 0)
                    selectedTile.X += 1;
                else if (cameraAngle == 1)
                    selectedTile.Y -= 1;
                else if (cameraAngle == 2)
                    selectedTile.X -= 1;
                else if (cameraAngle == 3)
                    selectedTile.Y += 1;
                checkInBounds(board, direction.down, cameraAngle);
            }

            if (gps.DPad.Up == ButtonState.Pressed || gps.ThumbSticks.Left.Y > sensitivity)
            {
                lastButPressTime = gameTime.TotalGameTime.TotalMilliseconds;
                if (cameraAngle == 0)
                    selectedTile.X -= 1;
                else if (cameraAngle == 1)
                    selectedTile.Y += 1;
                else if (cameraAngle == 2)
                    selectedTile.X += 1;
                else if (cameraAngle == 3)
                    selectedTile.Y -= 1;
                checkInBounds(board, direction.up, cameraAngle);
            }

            if (gps.DPad.Left == ButtonState.Pressed || gps.ThumbSticks.Left.X < -sensitivity)
            {
                lastButPressTime = gameTime.TotalGameTime.TotalMilliseconds;
                if (cameraAngle == 0)
                    selectedTile.Y -= 1;
                else if (cameraAngle == 1)
                    selectedTile.X -= 1;
                else if (cameraAngle == 2)
                    selectedTile.Y += 1;
                else if (cameraAngle == 3)
                    selectedTile.X += 1;
                checkInBounds(board, direction.left, cameraAngle);
            }

            if (gps.DPad.Right == ButtonState.Pressed || gps.ThumbSticks.Left.X > sensitivity)
            {
                lastButPressTime = gameTime.TotalGameTime.TotalMilliseconds;
                if (cameraAngle == 0)
                    selectedTile.Y += 1;
                else if (cameraAngle == 1)
                    selectedTile.X += 1;
                else if (cameraAngle == 2)
                    selectedTile.Y -= 1;
                else if (cameraAngle == 3)
                    selectedTile.X -= 1;
                checkInBounds(board, direction.right, cameraAngle);
            }
        }

        /// <summary>
        /// Wraps the cursor to the opposite edge, then, if it lands on a tile that is null (no tile
        /// there), snaps it to a fixed row or column chosen by the move direction. The snaps are
        /// those of White's camera quarter (3), so dir is first turned into that quarter.
        /// </summary>
        private void checkInBounds(Board board, direction dir, int cameraAngle)
        {
            // The row is cameraAngle and the column is (int)dir; for example, down (3) at angle 0
            // becomes left.
            direction[][] turned = {
                new[] { direction.up, direction.down, direction.right, direction.left },
                new[] { direction.right, direction.left, direction.down, direction.up },
                new[] { direction.down, direction.up, direction.left, direction.right } };
            if (cameraAngle < 3)
                dir = turned[cameraAngle][(int)dir];
            // Wrap first so the tile lookup below stays in range: X equal to the width goes to 0,
            // -1 goes to width - 1, and Y does likewise with the height.
            if (selectedTile.X >= board.getWidth())
                selectedTile.X = 0;
            else if (selectedTile.X < 0)
                selectedTile.X = board.getWidth() - 1;
            if (selectedTile.Y >= board.getHeight())
                selectedTile.Y = 0;
            else if (selectedTile.Y < 0)
                selectedTile.Y = board.getHeight() - 1;
            if (board.getTiles()[(int)selectedTile.X, (int)selectedTile.Y] == null)
            {
                if (dir == direction.left)
                    selectedTile.X = 3;
                else if (dir == direction.right)
                    selectedTile.X = 12;
                else if (dir == direction.up)
                    selectedTile.Y = 6;
                else
                    selectedTile.Y = 3;
            }
        }

        public override Vector2 getPreviousSelected()
        {
            return prevChosenTile;
        }

        public override double getTimeOfNewSelection()
        {
            return selectedTime;
        }

        private void checkPieceSelected(Board board, double startTime, bool movePiece)
        {
            int x = (int)selectedTile.X;
            int y = (int)selectedTile.Y;
            int piece = board.getPiecePositionsAsArray()[x, y];
            // Own piece: White holds codes 0 to 6, Black 7 and above; a negative code is an empty
            // square.
            if ((playerColour == 0 && piece < 7 && piece >= 0) || (playerColour == 1 && piece >= 7))
            {
                // Any own piece replaces chosenPiece and the destinations, even while one is held,
                // so A on another own piece switches the selection.
                possibleDestinations = board.getDestinations(selectedTile);

                chosenPiece = selectedTile;
                if (movePiece)
                {
                    // Plays one of the 14 pick sounds at random; holdPose then freezes the preview
                    // in handleGameInput.
                    select[ran.Next(14)].Play(1, 0.0f, 0.0f);
                    Globals.holdPose = true;
                }
                    
            }
            else if (piece < 0 && !Globals.holdPose)
            {
                // Reached for an empty square when no piece is held; the shown destinations are
                // cleared.
                possibleDestinations = new LinkedList<Vector2>();
                if (movePiece)
                {
                    Globals.holdPose = false;
                }
            }
            else if (possibleDestinations.Count > 0)
            {
                //this code checks if the selected empty tile in the list of tiles the piece can move to
                if (movePiece)
                {
                    // Reached for an enemy piece, or for an empty square while a piece is held;
                    // the move happens only if the cursor tile is in the list.
                    foreach (Vector2 possible in possibleDestinations)
                    {
                        if (possible.Equals(selectedTile))
                        {

                            Globals.holdPose = false;
                            thinking = false;
                            animating = true;
                            Move move = new Move(chosenPiece, possible);
                            animation = new Animation();

                            // Piece code 2 or 9 at the start may castle: a move of two or more
                            // columns adds a second run for the castle, coded 13 when starting on
                            // row Y 0 and 6 otherwise. Example: from (4,0) to (6,0) gives 4 - 6 =
                            // -2, so move2 runs (8,0) to (5,0); to (2,0) gives 2, so move2 runs
                            // (1,0) to (3,0).
                            if (board.getTiles()[(int)move.from.X, (int)move.from.Y].piece == 2 || board.getTiles()[(int)move.from.X, (int)move.from.Y].piece == 9)
                            {
                                if ((int)move.from.Y == 0)
                                    animation.castle = 13;
                                else
                                    animation.castle = 6;
                                if ((int)move.from.X - (int)move.to.X < -1)
                                {
                                    animation.move2 = new Move(new Vector2(move.from.X + 4, move.from.Y), new Vector2(move.from.X + 1, move.from.Y));
                                    animation.castling = true;
                                }
                                else if ((int)move.from.X - (int)move.to.X > 1)
                                {
                                    animation.move2 = new Move(new Vector2(move.from.X - 3, move.from.Y), new Vector2(move.from.X - 1, move.from.Y));
                                    animation.castling = true;
                                }
                            }
                            // Each run lasts 1000 ms.
                            animation.duration = 1000f;
                            animation.move = move;
                            // Both squares are read before board.movePiece is called, so they hold
                            // the codes from before the move; for an empty target, destroyedPiece
                            // is that square's negative code.
                            animation.movingPiece = board.getTiles()[(int)chosenPiece.X, (int)chosenPiece.Y].piece;

                            animation.destroyedPiece = board.getTiles()[(int)possible.X, (int)possible.Y].piece;
                            Globals.pieceTaken = animation.destroyedPiece;
                            changeAnimations(animation.destroyedPiece);
                            board.movePiece(new Move(chosenPiece, possible));
                            possibleDestinations = new LinkedList<Vector2>();
                            // Stops after the first match; the list was just replaced with an
                            // empty one.
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counts only D-pad and stick directions, so holding A, B or X does not keep the repeat
        /// delay armed.
        /// </summary>
        private bool anyButtonPressed(GamePadState gps)
        {
            if (gps.DPad.Down == ButtonState.Pressed || gps.ThumbSticks.Left.Y < -sensitivity)
                return true;

            if (gps.DPad.Up == ButtonState.Pressed || gps.ThumbSticks.Left.Y > sensitivity)
                return true;

            if (gps.DPad.Left == ButtonState.Pressed || gps.ThumbSticks.Left.X < -sensitivity)
                return true;

            if (gps.DPad.Right == ButtonState.Pressed || gps.ThumbSticks.Left.X > sensitivity)
                return true;
            
            return false;
        }
    }
}
