using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace DragonChess {
    /// <summary>
    /// Holds the board's tiles and the game state needed to judge moves: captured pieces, the king
    /// and rook moved flags for castling, and the pawn double step for en passant.
    /// </summary>
    class Board {
        /// <summary>
        /// The order of these values matters. Values 0-6 are white and 7-13 are black, and a black
        /// piece is always its white counterpart plus 7. The colour tests and findKing depend on
        /// this layout.
        /// </summary>
        private enum pieces {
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
        /// <summary>
        /// Player numbers as playerColour uses them: White is player 0 and Black is player 1.
        /// </summary>
        public enum playersEnm { White = 0, Black = 1 }
        public int height;
        public int width;
        private Tile[,] tiles;
        /// <summary>
        /// Each prison has 18 slots, one per captured piece, and -1 marks a free slot. Despite the
        /// names, movePiece puts black pieces (value above 6) in whitePrison and white pieces in
        /// blackPrison.
        /// </summary>
        public int[] whitePrison = new int[18];
        public int[] blackPrison = new int[18];
        private bool whiteKingMoved;
        private bool whiteRook1Moved;
        private bool whiteRook2Moved;
        private bool blackKingMoved;
        private bool blackRook1Moved;
        private bool blackRook2Moved;

        /// <summary>
        /// Creates the tiles and places the pieces.
        /// </summary>
        /// <param name="width">the width of the board (tiles)</param>
        /// <param name="height">the height of the board (tiles)</param>
        public Board(ContentManager content, int width, int height) {
            this.height = height;
            this.width = width;
            tiles = new Tile[this.width, this.height];

            whiteKingMoved = false;
            blackKingMoved = false;

            for (int i = 0; i < 18; i++) {
                whitePrison[i] = -1;
                blackPrison[i] = -1;
            }

            // A width of 16 alone selects the dragon layout, and the castling code uses the same
            // test.
            if (width == 16) {
                createDragonTiles(content);
                loadDragonPieces();
            }
            else {
                createBasicTiles(content);
                loadPieces();
            }
        }

        /// <summary>
        /// Sets the tiles(model) to their starting color and state.
        /// (white and active(not-null))
        /// </summary>
        private void createBasicTiles(ContentManager content) {
            // The colour is flipped but never given to Tile, so every tile is built alike.
            bool color = false;
            Model model = content.Load<Model>("Tiles\\Tile");

            for (int i = 0; i < height; i++) {
                color = !color;
                for (int j = 0; j < width; j++) {
                    tiles[j, i] = new Tile(model, true);
                    color = !color;
                }
            }
        }

        private void createDragonTiles(ContentManager content) {
            bool color = false;
            Model model = content.Load<Model>("Tiles\\Tile");

            for (int i = 0; i < height; i++) {
                color = !color;
                for (int j = 0; j < width; j++) {
                    tiles[j, i] = new Tile(model, true);
                    color = !color;
                }
            }

            //white center left
            for (int i = 0; i < 3; i++) {
                for (int j = 0; j < 3; j++) {
                    tiles[i, j] = null;
                }
            }
            //white center right
            for (int i = 13; i < 16; i++) {
                for (int j = 0; j < 3; j++) {
                    tiles[i, j] = null;
                }
            }
            //black center left
            for (int i = 0; i < 3; i++) {
                for (int j = 7; j < 10; j++) {
                    tiles[i, j] = null;
                }
            }
            //black center right
            for (int i = 13; i < 16; i++) {
                for (int j = 7; j < 10; j++) {
                    tiles[i, j] = null;
                }
            }
        }

        /// <summary>
        /// A helper function for the constructor.
        /// </summary>
        private void loadPieces() {
            // This assumes every tile exists. It only works for the basic board, which has no null
            // tiles.
            for (int i = 0; i < height; i++) {
                for (int j = 0; j < width; j++) {
                    tiles[j, i].piece = -1;
                }
            }
            //black
            for (int i = 0; i < width; i++) {
                tiles[i, 1].piece = (int)pieces.BlackPawn;
            }
            for (int i = 0; i < width; i++) {
                tiles[i, height - 2].piece = (int)pieces.WhitePawn;
            }

            // White sits on the last row (height-1) and moves toward row 0. The king is at column
            // 3 and the queen at column 4.
            tiles[0, height - 1].piece = (int)pieces.WhiteRook;
            tiles[7, height - 1].piece = (int)pieces.WhiteRook;
            tiles[1, height - 1].piece = (int)pieces.WhiteKnight;
            tiles[6, height - 1].piece = (int)pieces.WhiteKnight;
            tiles[2, height - 1].piece = (int)pieces.WhiteBishop;
            tiles[5, height - 1].piece = (int)pieces.WhiteBishop;
            tiles[4, height - 1].piece = (int)pieces.WhiteQueen;
            tiles[3, height - 1].piece = (int)pieces.WhiteKing;

            tiles[0, 0].piece = (int)pieces.BlackRook;
            tiles[7, 0].piece = (int)pieces.BlackRook;
            tiles[1, 0].piece = (int)pieces.BlackKnight;
            tiles[6, 0].piece = (int)pieces.BlackKnight;
            tiles[2, 0].piece = (int)pieces.BlackBishop;
            tiles[5, 0].piece = (int)pieces.BlackBishop;
            tiles[4, 0].piece = (int)pieces.BlackQueen;
            tiles[3, 0].piece = (int)pieces.BlackKing;
        }

        private void loadDragonPieces() {
            for (int i = 0; i < height; i++) {
                for (int j = 0; j < width; j++) {
                    if (tiles[j, i] != null) {
                        tiles[j, i].piece = -1;
                    }
                }
            }
            //black
            for (int i = 3; i < width - 3; i++) {
                tiles[i, 1].piece = (int)pieces.BlackPawn;
            }
            for (int i = 3; i < width - 3; i++) {
                tiles[i, height - 2].piece = (int)pieces.WhitePawn;
            }

            // The back row is the standard layout shifted right by 4 columns, with a dragon on
            // each outer end at columns 3 and 12.
            tiles[4, height - 1].piece = (int)pieces.WhiteRook;
            tiles[11, height - 1].piece = (int)pieces.WhiteRook;
            tiles[5, height - 1].piece = (int)pieces.WhiteKnight;
            tiles[10, height - 1].piece = (int)pieces.WhiteKnight;
            tiles[6, height - 1].piece = (int)pieces.WhiteBishop;
            tiles[9, height - 1].piece = (int)pieces.WhiteBishop;
            tiles[8, height - 1].piece = (int)pieces.WhiteQueen;
            tiles[7, height - 1].piece = (int)pieces.WhiteKing;
            tiles[3, height - 1].piece = (int)pieces.WhiteDragon;
            tiles[12, height - 1].piece = (int)pieces.WhiteDragon;

            tiles[4, 0].piece = (int)pieces.BlackRook;
            tiles[11, 0].piece = (int)pieces.BlackRook;
            tiles[5, 0].piece = (int)pieces.BlackKnight;
            tiles[10, 0].piece = (int)pieces.BlackKnight;
            tiles[6, 0].piece = (int)pieces.BlackBishop;
            tiles[9, 0].piece = (int)pieces.BlackBishop;
            tiles[8, 0].piece = (int)pieces.BlackQueen;
            tiles[7, 0].piece = (int)pieces.BlackKing;
            tiles[3, 0].piece = (int)pieces.BlackDragon;
            tiles[12, 0].piece = (int)pieces.BlackDragon;
        }

        /// <returns>the array of tiles</returns>
        public Tile[,] getTiles() {
            return tiles;
        }

        public bool whiteKingHasMoved() {
            return whiteKingMoved;
        }
        public bool blackKingHasMoved() {
            return blackKingMoved;
        }

        /// <returns>the width of the board</returns>
        public int getWidth() {
            return width;
        }

        /// <returns>the height of the board</returns>
        public int getHeight() {
            return height;
        }

        
        /// <returns>an array of the piece positions on the board</returns>
        public int[,] getPiecePositionsAsArray() {
            // Cell codes are -2 for a tile that does not exist, -1 for an empty tile, and 0 to 13
            // for a piece. Move search works on this copy so it can test moves without touching
            // the tiles.
            int[,] board = new int[width, height];
            for (int i = 0; i < height; i++) {
                for (int j = 0; j < width; j++) {
                    if (tiles[j, i] != null) {
                        board[j, i] = tiles[j, i].piece;
                    }
                    else {
                        board[j, i] = -2;
                    }
                }
            }

            return board;
        }

        /// <summary>
        /// Moves the piece and updates all the neccesary variables
        /// about the game state.
        /// </summary>
        public void movePiece(Move move) {
            // The captured piece has to be filed in a prison before the overloaded movePiece
            // overwrites the destination square. A capture made by en passant is not filed here,
            // because the destination square is empty at this point.
            if (tiles[(int)move.to.X, (int)move.to.Y].piece > -1) // if we are capturing a piece
            {
                if (tiles[(int)move.to.X, (int)move.to.Y].piece > 6) // white
                {
                    // If all 18 slots are full, the captured piece is not recorded.
                    for (int i = 0; i < 18; i++) { // find a spot to put the piece (the first spot that is empty)
                        if (whitePrison[i] == -1) {
                            whitePrison[i] = tiles[(int)move.to.X, (int)move.to.Y].piece;
                            break;
                        }
                    }
                }
                else // black
                {
                    for (int i = 0; i < 18; i++) { // find a spot to put the piece (the first spot that is empty)
                        if (blackPrison[i] == -1) {
                            blackPrison[i] = tiles[(int)move.to.X, (int)move.to.Y].piece;
                            break;
                        }
                    }
                }
            }
            
            movePiece(move.from, move.to);
        }

        public void movePiece(Vector2 from, Vector2 to) {
            // The en passant removal must happen before the move is copied, because it reads the
            // moving piece from the origin square.
            if (prevMovePawnDoubleJump) { // this checks if the last move was a pawn moving 2 squares
                int piece = tiles[(int)from.X, (int)from.Y].piece;
                if ((int)to.X == doubleJumpCol) {
                    // 4 is WhitePawn and 11 is BlackPawn. A white pawn taking en passant lands on
                    // row 2, and the captured black pawn is on the row behind it (to.Y+1).
                    if (piece == 4) { // if a pawn is moving to the same column
                        if ((int)to.Y == 2) { // and is in a position for en passant
                            tiles[(int)to.X, (int)to.Y + 1].piece = -1; // capture the pawn by destroying it
                        }
                    }
                    else if (piece == 11) // if black pawn
                    {
                        if ((int)to.Y == height - 3) {
                            tiles[(int)to.X, (int)to.Y - 1].piece = -1;
                        }
                    }
                }
            }

            // The bookkeeping below reads the piece at its new square, so it must run after this
            // copy.
            tiles[(int)to.X, (int)to.Y].piece = tiles[(int)from.X, (int)from.Y].piece;
            tiles[(int)from.X, (int)from.Y].piece = -1;

            Move move = new Move(from, to);
            updateCastlingSettings(move);
            setPromotionState(move);
            // This runs last and replaces the previous move's double step flag, so an en passant
            // chance lasts for only one reply.
            updateEnPassantSettings(from, to);
        }

        // for en passant
        bool prevMovePawnDoubleJump;
        int doubleJumpCol;

        /// <summary>
        /// Updates the variables that allow us to do an enpassant move next turn
        /// </summary>
        private void updateEnPassantSettings(Vector2 from, Vector2 to) {
            prevMovePawnDoubleJump = enPassantPossible(from, to);
            if (prevMovePawnDoubleJump) {
                // from.X equals to.X for a double step, so either value gives the column.
                doubleJumpCol = (int)from.X;
            }
        }

        /// <summary>
        /// returns if enpassant is possible. very self explanitory! :D
        /// </summary>
        private bool enPassantPossible(Vector2 from, Vector2 to) {
            // This only tracks that a pawn made a double step. Adjacency to an enemy pawn is
            // checked later, in getDestinations.
            return (
                (tiles[(int)to.X, (int)to.Y].piece == (int)pieces.WhitePawn ||
                tiles[(int)to.X, (int)to.Y].piece == (int)pieces.BlackPawn) &&
                    (from.X == to.X &&
                    (int)Math.Abs(from.Y - to.Y) == 2)
            );
        }

        /// <summary>
        /// Updates the variables that let us know if castling is possible
        /// </summary>
        private void updateCastlingSettings(Move move) {
            // This reads the destination square, which is why it must be called after the piece
            // has moved.
            if (tiles[(int)move.to.X, (int)move.to.Y].piece == (int)pieces.WhiteKing) {
                whiteKingMoved = true;
            }
            else if (tiles[(int)move.to.X, (int)move.to.Y].piece == (int)pieces.BlackKing) {
                blackKingMoved = true;
            }
            else if (tiles[(int)move.to.X, (int)move.to.Y].piece == (int)pieces.WhiteRook) {
                // A rook only counts as moved when it leaves its starting row. The X coordinate
                // tells which side it came from: column 4 or 0 sets rook2 and column 11 or 7 sets
                // rook1.
                if ((int)move.from.Y == height - 1) {
                    if (width == 16) {
                        if ((int)move.from.X == 4) {
                            whiteRook2Moved = true;
                        }
                        else if ((int)move.from.X == 11) {
                            whiteRook1Moved = true;
                        }
                    }
                    else {
                        if ((int)move.from.X == 0) {
                            whiteRook2Moved = true;
                        }
                        else if ((int)move.from.X == 7) {
                            whiteRook1Moved = true;
                        }
                    }
                }
            }
            else if (tiles[(int)move.to.X, (int)move.to.Y].piece == (int)pieces.BlackRook) {
                if ((int)move.from.Y == 0) {
                    if (width == 16) {
                        if ((int)move.from.X == 4) {
                            blackRook2Moved = true;
                        }
                        else if ((int)move.from.X == 11) {
                            blackRook1Moved = true;
                        }
                    }
                    else {
                        if ((int)move.from.X == 0) {
                            blackRook2Moved = true;
                        }
                        else if ((int)move.from.X == 7) {
                            blackRook1Moved = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// sets the promotion state of the game whether the last move created a promotable pawn
        /// </summary>
        private void setPromotionState(Move move) {
            // A human player chooses the promotion piece through Globals. A computer player is
            // promoted to a queen here straight away.
            if (tiles[(int)move.to.X, (int)move.to.Y].piece == (int)pieces.WhitePawn && move.to.Y == 0) // if the piece is a pawn, and it is at its opposite end of the board
            {
                if (Globals.playerIsHuman[0]) // if the white player is human
                {
                    Globals.promotion = true;
                    Globals.promotionLocation = move.to;
                    Globals.promotePlayer = 0; // white player promotes
                }
                else {
                    tiles[(int)move.to.X, (int)move.to.Y].piece = (int)pieces.WhiteQueen;
                }
            }
            else if (tiles[(int)move.to.X, (int)move.to.Y].piece == (int)pieces.BlackPawn && move.to.Y == height - 1) {
                if (Globals.playerIsHuman[1]) {
                    Globals.promotion = true;
                    Globals.promotionLocation = move.to;
                    Globals.promotePlayer = 1; // black player promotes
                }
                else {
                    tiles[(int)move.to.X, (int)move.to.Y].piece = (int)pieces.BlackQueen;
                }
            }
        }
        /// <summary>
        /// Used in second (recursive) version of getMoveValue.
        /// </summary>
        public int[,] movePieceOnBoard(Move move, int[,] board) {
            return movePieceOnBoard(move.from, move.to, board);
        }
        /// <summary>
        /// Used in second (recursive) version of getMoveValue.
        /// </summary>
        public int[,] movePieceOnBoard(Vector2 from, Vector2 to, int[,] board) {
            // This changes the board passed in and returns that same array. It does not handle
            // captures into a prison, en passant, or any flags.
            board[(int)to.X, (int)to.Y] = board[(int)from.X, (int)from.Y];
            board[(int)from.X, (int)from.Y] = -1;
            return board;
        }

        /// <returns>a linked list of legal destinations from board[x, y], using a little recycled logic(explanations included)</returns>
        public LinkedList<Vector2> getDestinations(Vector2 position) {
            return getDestinations((int)position.X, (int)position.Y);
        }

        public LinkedList<Vector2> getDestinations(int x, int y) {
            return getDestinations(x, y, getPiecePositionsAsArray(), true, true);
        }

        /// <summary>
        /// lookForCheck filters out moves that leave the player's own king attacked. lookAtCastling
        /// adds castling moves and en passant captures. The recursive check probes pass false for
        /// both, so that checking does not trigger itself without end.
        /// </summary>
        public LinkedList<Vector2> getDestinations(int x, int y, int[,] board, bool lookForCheck, bool lookAtCastling) {
            LinkedList<Vector2> moves = new LinkedList<Vector2>();
            if (board[x, y] < 0) // if it isn't a piece
            {
                return moves;
            }
            int player;
            // White is the range 0 to 6. Anything 7 or above counts as black.
            if (board[x, y] >= (int)pieces.WhiteBishop && board[x, y] <= (int)pieces.WhiteRook) {
                player = 0; // white player
            }
            else {
                player = 1; // black player
            }
            if (board[x, y] == (int)pieces.WhiteBishop || board[x, y] == (int)pieces.BlackBishop) {
                // A range of 10000 acts as unlimited, since the walk stops at the board edge
                // anyway.
                getStandardMoves(moves, -1, -1, x, y, 10000, board);
                getStandardMoves(moves, -1, 1, x, y, 10000, board);
                getStandardMoves(moves, 1, -1, x, y, 10000, board);
                getStandardMoves(moves, 1, 1, x, y, 10000, board);
            }
            else if (board[x, y] == (int)pieces.WhiteDragon || board[x, y] == (int)pieces.BlackDragon) {
                // The dragon moves like a queen but at most 3 squares.
                getStandardMoves(moves, -1, -1, x, y, 3, board);
                getStandardMoves(moves, -1, 1, x, y, 3, board);
                getStandardMoves(moves, 1, -1, x, y, 3, board);
                getStandardMoves(moves, 1, 1, x, y, 3, board);
                getStandardMoves(moves, 0, -1, x, y, 3, board);
                getStandardMoves(moves, 0, 1, x, y, 3, board);
                getStandardMoves(moves, 1, 0, x, y, 3, board);
                getStandardMoves(moves, -1, 0, x, y, 3, board);
            }
            else if (board[x, y] == (int)pieces.WhiteKing || board[x, y] == (int)pieces.BlackKing) {
                getStandardMoves(moves, -1, -1, x, y, 1, board);
                getStandardMoves(moves, -1, 1, x, y, 1, board);
                getStandardMoves(moves, 1, -1, x, y, 1, board);
                getStandardMoves(moves, 1, 1, x, y, 1, board);
                getStandardMoves(moves, 0, -1, x, y, 1, board);
                getStandardMoves(moves, 0, 1, x, y, 1, board);
                getStandardMoves(moves, 1, 0, x, y, 1, board);
                getStandardMoves(moves, -1, 0, x, y, 1, board);
                if (lookAtCastling) {
                    getCastlingMoves(moves, x, y, board);
                }
            }
            else if (board[x, y] == (int)pieces.WhiteKnight || board[x, y] == (int)pieces.BlackKnight) {
                getKnightMoves(moves, x, y, board);
            }
            else if (board[x, y] == (int)pieces.WhitePawn) {
                if (y > 0) {
                    if (board[x, y - 1] == -1) {
                        moves.AddLast(new Vector2(x, y - 1));
                        // A double step is only allowed from the starting row, height-2, and only
                        // when both squares ahead are empty.
                        if (y == height - 2 && board[x, y - 2] == -1) {
                            moves.AddLast(new Vector2(x, y - 2));
                        }
                    }
                    // WhiteRook is 6, so any value above 6 is a black piece. A -2 value is below
                    // this, which keeps missing tiles out.
                    if (x - 1 >= 0 && y - 1 >= 0 && board[x - 1, y - 1] > (int)pieces.WhiteRook) {
                        moves.AddLast(new Vector2(x - 1, y - 1));
                    }
                    if (x + 1 < width && y - 1 >= 0 && board[x + 1, y - 1] > (int)pieces.WhiteRook) {
                        moves.AddLast(new Vector2(x + 1, y - 1));
                    }
                    // This is an en passant capture. A white pawn on row 3 next to the column of
                    // the pawn that just double-stepped may move diagonally onto the square behind
                    // it.
                    if (lookAtCastling && prevMovePawnDoubleJump && y == 3 && (x == doubleJumpCol - 1 || x == doubleJumpCol + 1)) {
                        moves.AddLast(new Vector2(doubleJumpCol, y - 1));
                    }
                }
            }
            else if (board[x, y] == (int)pieces.BlackPawn) {
                // For a black pawn, the squares two rows ahead are only read when y is 1, and the
                // board must have at least 3 rows for that read to be in range.
                if (y < height - 1) {
                    if (board[x, y + 1] == -1) {
                        moves.AddLast(new Vector2(x, y + 1));
                        if (y == 1 && board[x, y + 2] == -1) {
                            moves.AddLast(new Vector2(x, y + 2));
                        }
                    }
                    if (x - 1 >= 0 && y + 1 < height && board[x - 1, y + 1] >= (int)pieces.WhiteBishop && board[x - 1, y + 1] <= (int)pieces.WhiteRook) {
                        moves.AddLast(new Vector2(x - 1, y + 1));
                    }
                    if (x + 1 < width && y + 1 < height && board[x + 1, y + 1] >= (int)pieces.WhiteBishop && board[x + 1, y + 1] <= (int)pieces.WhiteRook) {
                        moves.AddLast(new Vector2(x + 1, y + 1));
                    }
                    // This is the black mirror of the white case: the pawn must be on row
                    // height-4.
                    if (lookAtCastling && prevMovePawnDoubleJump && y == height - 4 && (x == doubleJumpCol - 1 || x == doubleJumpCol + 1)) {
                        moves.AddLast(new Vector2(doubleJumpCol, y + 1));
                    }
                }
            }
            else if (board[x, y] == (int)pieces.WhiteQueen || board[x, y] == (int)pieces.BlackQueen) {
                getStandardMoves(moves, -1, -1, x, y, 10000, board);
                getStandardMoves(moves, -1, 1, x, y, 10000, board);
                getStandardMoves(moves, 1, -1, x, y, 10000, board);
                getStandardMoves(moves, 1, 1, x, y, 10000, board);
                getStandardMoves(moves, 0, -1, x, y, 10000, board);
                getStandardMoves(moves, 0, 1, x, y, 10000, board);
                getStandardMoves(moves, 1, 0, x, y, 10000, board);
                getStandardMoves(moves, -1, 0, x, y, 10000, board);
            }
            else if (board[x, y] == (int)pieces.WhiteRook || board[x, y] == (int)pieces.BlackRook) {
                getStandardMoves(moves, 0, -1, x, y, 10000, board);
                getStandardMoves(moves, 0, 1, x, y, 10000, board);
                getStandardMoves(moves, 1, 0, x, y, 10000, board);
                getStandardMoves(moves, -1, 0, x, y, 10000, board);
            }

            if (lookForCheck) {
                LinkedList<Vector2> illegalMoves = new LinkedList<Vector2>();
                // This may be (-1,-1) if the side has no king, and then no move will ever match
                // it.
                Vector2 kingLocation = findKing(board, player);

                foreach (Vector2 dest in moves) {
                    // When the king itself moves, the square to test for attack is the king's
                    // destination, not its old square.
                    Vector2 temp = new Vector2(kingLocation.X, kingLocation.Y); // save king location in case it is the moving piece
                    int startTile = board[x, y];
                    int endTile = board[(int)dest.X, (int)dest.Y];

                    if (startTile == (int)pieces.WhiteKing && player == 0 || startTile == (int)pieces.BlackKing && player == 1) { // if this is the king's move
                        temp = dest; // update king temp position
                    }

                    // The test move changes the shared board array in place. It must be undone
                    // right after, whatever the result, or later moves would be judged against the
                    // wrong position.
                    board[x, y] = -1;
                    board[(int)dest.X, (int)dest.Y] = startTile; // test move

                    if (isCheckForPlayer(board, player, temp)) {
                        illegalMoves.AddLast(dest);
                    }

                    board[x, y] = startTile;
                    board[(int)dest.X, (int)dest.Y] = endTile; // undo test move
                }
                // Illegal moves are removed after the loop, because removing them while iterating
                // would break the foreach.
                foreach (Vector2 illegalMove in illegalMoves) {
                    moves.Remove(illegalMove);
                }
            }

            return moves;
        }

        /// <summary>
        /// Used in getDestinations, a helper method to get all moves in a line
        /// </summary>
        /// <param name="moves">a list to add to</param>
        /// <param name="dirX">X direction</param>
        /// <param name="dirY">Y direction</param>
        /// <param name="xStart">x start</param>
        /// <param name="yStart">y start</param>
        /// <param name="distance">how far the piece can travel</param>
        private void getStandardMoves(LinkedList<Vector2> moves, int dirX, int dirY, int xStart, int yStart, int distance, int[,] board) {
            int x = xStart + dirX;
            int y = yStart + dirY;
            // The walk continues over empty squares up to the distance limit. It then adds the
            // first blocking square, but only if it holds an enemy piece and the limit is not used
            // up.
            while (checkTileIsClear(x, y, board) && distance > 0) {
                moves.AddLast(new Vector2(x, y));
                distance--;
                x += dirX;
                y += dirY;
            }
            if (distance > 0 && x >= 0 && y >= 0 && x < width && y < height && checkOppositeColour(x, y, xStart, yStart, board)) {
                moves.AddLast(new Vector2(x, y));
            }
        }

        private void getCastlingMoves(LinkedList<Vector2> moves, int x, int y, int[,] board) {
            if (board[x, y] == (int)pieces.WhiteKing && !whiteKingMoved) {
                // The enemy moves are built from the array passed in, while the moved flags are the
                // live board's. Castling is refused when an enemy move reaches the king's square or
                // a square it passes through.
                LinkedList<Move> blackMoves = getAllMovesForPlayer(1, board, false, false);

                getKingCastlingMovesToRight(moves, x, y, whiteRook2Moved, blackMoves, board);
                getKingCastlingMovesToLeft(moves, x, y, whiteRook1Moved, blackMoves, board);

            }
            else if (board[x, y] == (int)pieces.BlackKing && !blackKingMoved) {
                LinkedList<Move> whiteMoves = getAllMovesForPlayer(0, board, false, false);

                getKingCastlingMovesToRight(moves, x, y, blackRook2Moved, whiteMoves, board);
                getKingCastlingMovesToLeft(moves, x, y, blackRook1Moved, whiteMoves, board);
            }
        }

        private void getKingCastlingMovesToLeft(LinkedList<Vector2> moves, int x, int y, bool rook1Moved, LinkedList<Move> opMoves, int[,] board) {
            // The rook of the king's colour is 4 piece codes above the king, and it must still
            // stand on its square: it may have been taken there without moving.
            if (!rook1Moved && board[x + 4, y] == board[x, y] + 4) {
                bool still_possible = true;
                for (int i = 1; i <= 3; i++) { // for the empty spots
                    // This needs x+3 to be inside the board. From column 3 on the 8-wide board,
                    // this covers columns 4 to 6.
                    if (board[x + i, y] != -1) {
                        still_possible = false;
                        break;
                    }
                }
                if (still_possible) { // empty spots are empty
                    foreach (Move move in opMoves) {
                        // Squares x to x+2 are the king's own square plus the two it passes, so
                        // castling while in check is also refused. The king then moves 2 squares.
                        if ((int)move.to.Y == y && (int)move.to.X >= x && (int)move.to.X <= x + 2) {
                            still_possible = false;
                            break;
                        }
                    }

                    if (still_possible) {
                        moves.AddLast(new Vector2(x + 2, y));
                    }
                }
            }
        }

        private void getKingCastlingMovesToRight(LinkedList<Vector2> moves, int x, int y, bool rook2Moved, LinkedList<Move> opMoves, int[,] board) {
            if (!rook2Moved && board[x - 3, y] == board[x, y] + 4) {
                bool still_possible = true;
                for (int i = 1; i <= 2; i++) { // for the empty spots
                    // Only 2 squares are checked toward the lower columns. This side's rook flag
                    // is rook2, the rook on the lower column.
                    if (board[x - i, y] != -1) {
                        still_possible = false;
                        break;
                    }
                }
                if (still_possible) { // empty spots are empty
                    foreach (Move move in opMoves) {
                        if ((int)move.to.Y == y && (int)move.to.X <= x && (int)move.to.X >= x - 2) {
                            still_possible = false;
                            break;
                        }
                    }

                    if (still_possible) {
                        moves.AddLast(new Vector2(x - 2, y));
                    }
                }
            }
        }

        /// <summary>
        /// Used in getDestinations, a helper method to get all knight moves
        /// </summary>
        /// <param name="moves">a linkedlist of destinated(x,y) positions</param>
        /// <param name="xStart">start tile x</param>
        /// <param name="yStart">start tile y</param>
        private void getKnightMoves(LinkedList<Vector2> moves, int xStart, int yStart, int[,] board) {
            for (int i = -2; i <= 2; i++) {
                if (i != 0) { // not 0
                    for (int j = -1; j <= 1; j += 2) {// positive or negative 1
                        // i steps over ±1 and ±2. Then 3-|i| gives the other leg, so (±1,±2) and
                        // (±2,±1) together make the 8 knight jumps.
                        int here = j * (3 - Math.Abs(i));
                        int x = xStart + i;
                        int y = yStart + here;
                        // -2 means a removed corner tile. A knight cannot land there but can jump
                        // over it.
                        if (x >= 0 && y >= 0 && x < width && y < height && board[x, y] != -2) {
                            if (board[x, y] == -1 || checkOppositeColour(xStart, yStart, x, y, board)) {
                                moves.AddLast(new Vector2(x, y));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Used in getDestinations, a helper method to test for cross-piece moves
        /// </summary>
        /// <param name="x1">tile 1 x</param>
        /// <param name="y1">tile 1 y</param>
        /// <param name="x2">tile 2 x</param>
        /// <param name="y2">tile 2 y</param>
        /// <returns>true if tiles are opposing colors</returns>
        public bool checkOppositeColour(int x1, int y1, int x2, int y2, int[,] board) {
            // An empty or missing first square (-1 or -2) always gives false.
            if (board[x1, y1] >= 0 && board[x1, y1] <= 6) {
                if (board[x2, y2] >= 7) {
                    return true;
                }
                else {
                    return false;
                }
            }
            else if (board[x1, y1] >= 7) {
                if (board[x2, y2] >= 0 && board[x2, y2] <= 6) {
                    return true;
                }
                else {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Used in getDestinations, a helper method to test if moves are out of bounds or are not clear
        /// </summary>
        /// <returns>true if the tile at [x, y] is clear</returns>
        private bool checkTileIsClear(int x, int y, int[,] board) {
            if (x < 0 || y < 0) {
                return false;
            }
            else if (x >= width || y >= height) {
                return false;
            }
            else if (board[x, y] == -2) {
                return false;
            }
            else if (board[x, y] != -1) {
                // Any square holding a piece counts as not clear, whatever its colour.
                // getStandardMoves handles captures separately.
                return false;
            }
            return true;
        }

        /// <returns>if chess piece is white</returns>
        public bool pieceIsWhite(int x, int y, int[,] board) {
            if (board[x, y] >= 0 && board[x, y] < 7) {
                return true;
            }
            return false;
        }

        /// <returns>if chess piece is black</returns>
        public bool pieceIsBlack(int x, int y, int[,] board) {
            if (board[x, y] > 6) {
                return true;
            }
            return false;
        }

        /// <returns>a linked list of every legal move on the board for one player</returns>
        public LinkedList<Move> getAllMovesForPlayer(int player, bool lookForCheck, bool lookAtCastling) { // used for AI
            return getAllMovesForPlayer(player, getPiecePositionsAsArray(), lookForCheck, lookAtCastling);
        }
        public LinkedList<Move> getAllMovesForPlayer(int player, int[,] board, bool lookForCheck, bool lookAtCastling) {
            LinkedList<Move> moves = new LinkedList<Move>();
            
            for (int i = 0; i < height; i++) {
                for (int j = 0; j < width; j++) { // for each tile,
                    if (player == 0) { // if this is whites move
                        if (pieceIsWhite(j, i, board)) { // and is white
                            // This writes into the board passed in: the test moves are applied and
                            // undone during the check filter.
                            addMovesToList(moves, j, i, board, lookForCheck, lookAtCastling); // add those moves to the list
                        }
                    }
                    else if (player == 1) { // if this is blacks move
                        if (pieceIsBlack(j, i, board)) { // and is black
                            addMovesToList(moves, j, i, board, lookForCheck, lookAtCastling); // add moves
                        }
                    }
                }
            }
            return moves;
        }

        /// <returns>if a player is in check-mate(read name)</returns>
        public bool getIsCheckMateForPlayer(int player, int[,] board) {
            // No legal moves also covers stalemate, so this returns true for stalemate as well as
            // checkmate.
            if (getAllMovesForPlayer(player, board, true, true).Count <= 0) { // no possible moves left
                return true;
            }
            else {
                return false;
            }
        }

        /// <summary>
        /// Adds all the moves for the chess piece at [x, y] to a list
        /// </summary>
        private void addMovesToList(LinkedList<Move> moves, int x, int y, int[,] board, bool lookForCheck, bool lookAtCastling) {
            LinkedList<Vector2> destinations = getDestinations(x, y, board, lookForCheck, lookAtCastling);
            Move move;
            foreach (Vector2 dest in destinations) {
                move = new Move(new Vector2(x, y), dest);
                moves.AddLast(move);
            }
        }

        /// <summary>
        /// Tests if a player is in check right this second, without hashing
        /// </summary>
        public bool isCheckForPlayer(int[,] board, int player) {
            Vector2 checkCheckLocation = findKing(board, player); // find the king for the current player

            return isCheckForPlayer(board, player, checkCheckLocation);
        }
        /// <summary>
        /// This takes the king square directly, so a hypothetical king move can be tested without
        /// searching for the king.
        /// </summary>
        public bool isCheckForPlayer(int[,] board, int player, Vector2 kingLocation) { // hashed version
            // This looks at the opponent's attacks. Castling is left out of them, which prevents
            // recursion.
            player = (player + 1) % 2; // other players move
            for (int i = 0; i < height; i++) {
                for (int j = 0; j < width; j++) { // go through each tile
                    LinkedList<Move> moves = new LinkedList<Move>();
                    if (player == 0 && pieceIsWhite(j, i, board)) { // white player
                        addMovesToList(moves, j, i, board, false, false);
                    }
                    else if (player == 1 && pieceIsBlack(j, i, board)) {
                        addMovesToList(moves, j, i, board, false, false);
                    }
                    foreach (Move move in moves) {
                        if (move.to.Equals(kingLocation)) { // king is in check
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <returns>a vector2 representing the location of the nearest player-owned king piece</returns>
        public Vector2 findKing(int[,] board, int player) {
            int kingSearch = (int)pieces.WhiteKing;
            if (player == 1) {
                // The black king is the white king plus 7, following the enum layout.
                kingSearch += 7;
            }
            int x = 0;
            int y = 0;
            for (y = 0; y < height; y++) {
                for (x = 0; x < width; x++) {
                    if (board[x, y] == kingSearch) {
                        break;
                    }
                }
                // When the inner loop breaks, x stays below width and the outer loop stops too.
                // Finishing without a break leaves x equal to width.
                if (x < width) {
                    break;
                }
            }
            if (y >= height) { // if a king doesn't exist, return an invalid x and y (used for simulation)
                return new Vector2(-1, -1);
            }
            return new Vector2(x, y); // else return the x and  y
        }
    }
}
