/*
 * Holds the state shared by human and computer players: a game clock, sound effects, avatar,
 * camera, tile selection and the current move animation. Called repeatedly, updateAnimation
 * applies any second move to the Board once and, when the animation ends, plays a sound chosen by
 * the moving and captured piece, then clears the animation. changeAnimations sets the avatar
 * animation of both this player and playerOponent, so the opponent must be assigned first.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;


namespace DragonChess {
    abstract class Player {
        protected Random ran = new Random();

        public int playerColour;
        public bool centerBoard = true; // default to true so it will center board on first update
        protected SoundEffect[] collide = new SoundEffect[7];
        protected SoundEffect[] select = new SoundEffect[14];
        protected SoundEffect[] place = new SoundEffect[10];
        protected SoundEffect[] dragonSound = new SoundEffect[2];
        public String name;
        public AvatarDescription avatarDescription;
        public AvatarRenderer avatarRenderer;
        public AvatarAnimation avatarAnimation;
        public CameraManager camera;
        protected bool isHuman;
        protected bool thinking;
        
        public bool animating;
        public Animation animation;

        public Vector2 selectedTile = Vector2.Zero;
        public Player playerOponent; // used in both human and AI
        protected bool prevXdown;
        public double lastButPressTime; // used for either animation or AI to press a button later on
        public bool animateCameraShift;

        protected LinkedList<Vector2> possibleDestinations = new LinkedList<Vector2>();
        protected double minRemain;
        protected double secRemain;

        public abstract void Update(GameTime gameTime, Board board, bool playerTurn, int cameraAngle);
        public abstract void setThinking(bool thinking);
        public abstract Vector2 getPreviousSelected();
        public abstract double getTimeOfNewSelection();

        public bool isThinking() {
            return thinking;
        }

        protected void updateTime(GameTime gameTime) {
            TimeSpan elapsed = gameTime.ElapsedGameTime;
            // Frames lasting 0.5 seconds or more are ignored, so time spent paused is not added to
            // the clock.
            if (elapsed.TotalSeconds < 0.5) // so we don't get game paused skipping, we should ignore if they paused
            {
                secRemain += gameTime.ElapsedGameTime.TotalSeconds;
                // Reaching 60 resets seconds to 0 and drops any fraction: 59.98 plus 0.03 gives 0
                // seconds and one more minute.
                if (secRemain >= 60) {
                    secRemain = 0;
                    minRemain++;
                }
            }
        }

        public void updateAnimation(GameTime gameTime, Board board) {
            // The second move of a two-part animation is put on the board only once, guarded by
            // secondPieceAcknowledged, whether or not the animation is still running.
            if (animation != null && animation.run2 && !animation.secondPieceAcknowledged) {
                board.movePiece(animation.move2);
                animation.secondPieceAcknowledged = true;
            }
            if (animation != null && !animation.stillAnimating(gameTime)) {
                // Piece codes 1 and 8 are the white and black dragons in Board's piece numbering;
                // destroyedPiece of -1 means nothing was captured.
                if (animation.movingPiece == 1 || animation.movingPiece == 8) { // white or black dragon
                    if (animation.destroyedPiece == -1) {
                        dragonSound[0].Play(1.0f, 0.5f, 0.5f);
                    }
                    else {
                        dragonSound[1].Play(1.0f, 0.5f, 0.5f);
                    }
                }
                else {
                    if (animation.destroyedPiece == -1) {
                        // Random.Next excludes its upper bound, so indices 0 to 9 match the ten
                        // place sounds, and 0 to 6 the seven collide sounds.
                        place[ran.Next(0, 10)].Play(1.0f, 0.5f, 0.5f);
                    }
                    else {
                        collide[ran.Next(0, 7)].Play(1.0f, 0.5f, 0.5f);
                    }
                }
                animating = false;
                // Setting animation to null makes later calls skip both blocks until a new
                // animation is assigned.
                animation = null;
            }
        }

        protected void changeAnimations(int destroyedPiece) {
            if (destroyedPiece == -1) { // a regular move
                changeAnimationsNeutral();
            }
            else { // a good move
                changeAnimationsGoodForYou();
            }
        }

        protected void changeAnimationsGoodForYou() {
            // Also sets the opponent's animation, so playerOponent must not be null.
            avatarAnimation = new AvatarAnimation((AvatarAnimationPreset)27);
            playerOponent.avatarAnimation = new AvatarAnimation((AvatarAnimationPreset)25);
        }

        protected void changeAnimationsNeutral() {
            avatarAnimation = new AvatarAnimation((AvatarAnimationPreset)23);
            playerOponent.avatarAnimation = new AvatarAnimation((AvatarAnimationPreset)11);
        }

        // used for GUI stuff and animations
        public string getTimeAsString() {
            // Seconds under ten get a leading zero: 2 minutes and 5.7 seconds gives "2:05".
            if (secRemain < 10) {
                return ((int)minRemain + ":0" + (int)secRemain);
            }
            return ((int)minRemain + ":" + (int)secRemain);
        }
        public LinkedList<Vector2> getDesitinations() { // used for GUI
            return possibleDestinations;
        }
        public Animation getAnimation() { // used for GUI
            return animation;
        }
    }
}
