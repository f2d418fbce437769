/*
 * Carves a grid maze with a depth-first backtracker and answers neighbor queries about the result.
 * The byte grid is two tiles larger than requested on each axis for a solid border. Every cell
 * starts at 255 (wall), carved cells become 0, and GetNextSolution follows cells that callers set
 * to 1. The constructor validates the start tile and pushes it onto the stack that CreateMaze
 * drains: each step carves the current tile, raises MazeChanged, then moves to a random valid
 * neighbor or backtracks. Dead ends update FurthestPoint with the deepest stack seen, the tile
 * farthest along the tunnels from the start.
 */
using UnityEngine;
using System;
using System.Collections;

using System.Collections.Generic;
using System.Linq;

namespace MazeCreator
{
    public class MazeCreator
    {
        Stack<Vector2> _tiletoTry = new Stack<Vector2>();
        int _longestPathSoFar;
       
        public List<Vector2> NSEW = new List<Vector2> { new Vector2(0, 1), new Vector2(0, -1),
                                               new Vector2(1, 0), new Vector2(-1, 0) };
        public Stack<Vector2> junctions = new Stack<Vector2>();
        public Stack<Vector2> nodes = new Stack<Vector2>();
        public Vector2 PreviousPoint;

        /// <summary>
        /// Shared by all instances because it is static, so setting Seed on one generator reseeds
        /// the others too.
        /// </summary>
        static System.Random rnd = new System.Random();
        int _width, _height;
        Vector2 _currentTile;
        int _seed;

        public Vector2 FurthestPoint { get; private set; }
        public Vector2 StartingPoint { get; private set; }
        public Vector3 displayOffset { get; private set; }
        /// <summary>
        /// Gets or sets a value indicating whether diagonal tunneling is allowed
        /// </summary>
        /// <value><c>true</c> if diagonal tunneling allowed; otherwise, <c>false</c>.</value>
        public bool DiagonalTunnelingAllowed { get; private set; }
        /// <summary>
        /// Gets the maze array. This is the array where the solution gets stored, 
        /// and the actual overall "maze"
        /// </summary>
        /// <value>The maze array.</value>
        public byte[,] Maze { get; private set; }
        /// <summary>
        /// Gets or sets the seed the maze generator is using for its random number generation. If zero, the seed will be randomly selected.
        /// </summary>
        /// <value>The seed value.</value>
        public int Seed
        {
            get { return _seed; }
            set
            {
                _seed = value;
                // A positive seed gives a repeatable maze; zero or a negative value picks a fresh
                // unseeded generator.
                if (value > 0)
                {
                    rnd = new Mono.Random(_seed);
                }
                else
                {
                    rnd = new System.Random();
                }
            }
        }

        public int longestPath
        {
            get { return _longestPathSoFar; }
        }

        /// <summary>
        /// Gets or sets the width of the maze. The maze will have two more tiles 
        /// than the width, as we make a one tile border all around to make detection 
        /// easier.
        /// </summary>
        /// <value>The width of the maze.</value>
        public int Width
        {
            private set
            {
                // Checked on the bordered size, so the constructor accepts any width of 1 or more.
                if (value < 3)
                {
                    throw new ArgumentException("Width must be larger than two for the generator to work");
                }
                _width = value;
                // With width 9 the stored width is 11, so x becomes 11/2 - 0.5 = 5, the center
                // tile.
                this.displayOffset = new Vector3(_width / 2f - 0.5f, this.displayOffset.y, this.displayOffset.z);
            }
            get { return _width; }
        }
        /// <summary>
        /// Gets or sets the height of the maze. The maze will have two more tiles 
        /// than the height, as we make a one tile border all around to make detection 
        /// easier.
        /// </summary>
        /// <value>The height of the maze.</value>
        public int Height
        {
            private set
            {
                if (value < 3)
                {
                    throw new ArgumentException("Height must be larger than two for the generator to work");
                }
                _height = value;
                this.displayOffset = new Vector3(this.displayOffset.x, this.displayOffset.y, _height / 2f - 0.5f);
            }
            get { return _height; }

        }
        /// <summary>
        /// Gets or sets the current tile.
        /// </summary>
        /// <value>The current tile.</value>
        public Vector2 CurrentTile
        {
            get { return _currentTile; }
            set
            {
                // Keeps the tile off the border ring: with stored width 11, x must lie in 1..9.
                if (value.x < 1 || value.x >= this.Width - 1 || value.y < 1 || value.y >= this.Height - 1)
                {
                    throw new ArgumentException("CurrentTile must be within the one tile border all around the maze");
                }
                // this is what keeps us from tunneling diagonally by accident
                if (value.x % 2 == 1 || value.y % 2 == 1 || DiagonalTunnelingAllowed == true)
                {
                    _currentTile = value;
                }
                else
                {
                    throw new ArgumentException("The current square must not be both on an even X-axis and an even Y-axis when DiagonalTunnelingAllowed is false, to ensure we can get walls around all tunnels");
                }
            }
        }

        /// <summary>
        /// Raised once for each tile CreateMaze carves, with that tile's position.
        /// </summary>
        public event Action<MazeCreator, Vector2> MazeChanged;
        protected void OnTileDeleted(Vector2 p)
        {
            if (MazeChanged != null)
                MazeChanged(this, p);
        }

        #region Constructors

        public MazeCreator(int width, int height)
            : this(width, height, new Vector2(1, 1))
        { }

        public MazeCreator(int width, int height, Vector2 startingPosition)
            : this(width, height, startingPosition, false)
        { }

        public MazeCreator(int width, int height, Vector2 startingPosition, bool diagonalTunnelingAllowed)
        {
            this.displayOffset = Vector3.zero;
            // Two extra tiles per axis form the border that GetValidNeighbors never carves.
            this.Width = width + 2;
            this.Height = height + 2;
            this.DiagonalTunnelingAllowed = diagonalTunnelingAllowed;
            // we'll need to move this logic elsewhere if we add a resize method
            Maze = new byte[Width, Height];
            for (int x = 0; x < Width; x++)
            {
                for (int y = 0; y < Height; y++)
                {
                    Maze[x, y] = 255;
                }
            }
            junctions.Clear();
            nodes.Clear();
            // The start goes through the CurrentTile checks, so an out-of-range or both-even start
            // throws here; pushing it gives CreateMaze a non-empty stack.
            this.StartingPoint = this.CurrentTile = startingPosition;
            _tiletoTry.Push(this.CurrentTile);
        }

        #endregion


        #region Maze creation

        /// <summary>
        /// Generates a maze of the width and height specified, starting from the given position.
        /// </summary>
        /// <returns>The maze.</returns>

        public byte[,] CreateMaze()
        {

            junctions.Clear();
            nodes.Clear();
            
            // Loops until every branch has backtracked to the start; a second call finds the stack
            // empty and returns the grid unchanged.
            while (_tiletoTry.Count > 0)
            {
                Maze[(int)CurrentTile.x, (int)CurrentTile.y] = 0;
                this.OnTileDeleted(CurrentTile);
               
                List<Vector2> neighbors = GetValidNeighbors(this.CurrentTile);
                if (neighbors.Count > 0)
                {
                    // Pushing the tile before moving lets the branch return here once it reaches a
                    // dead end, which is the backtracking.
                    _tiletoTry.Push(CurrentTile); 
                    CurrentTile = neighbors[rnd.Next(neighbors.Count)];
                    continue;
                }
                // At a dead end the stack depth equals the tunnel length back to the start, so it
                // is compared before popping.
                this.UpdateFurthestPoint();
                CurrentTile = _tiletoTry.Pop();
                continue;
            }
            return Maze;
        }


        private void UpdateFurthestPoint()
        {
          
            // Strictly greater, so among dead ends of equal depth the first one found is kept.
            if (_tiletoTry.Count > _longestPathSoFar)
            {
                _longestPathSoFar = _tiletoTry.Count;
                FurthestPoint = CurrentTile;
            }
        }

        public void ResetJunctions()
        {
            junctions.Clear();
        }


        public Vector2 GetNextSolution(Vector2 p, out MazeManager.Directions direction)
        {
            int i = 0;
            // Same order as NSEW, so index i maps offset (0,1) to North, (0,-1) to South, (1,0) to
            // East and (-1,0) to West.
            MazeManager.Directions[] d = new MazeManager.Directions[] { MazeManager.Directions.North, MazeManager.Directions.South,
                                                             MazeManager.Directions.East,  MazeManager.Directions.West };
            direction = MazeManager.Directions.Stopped;
            foreach (Vector2 c in NSEW)
            {
                Vector2 temp = p + c;
                // Returns the first neighbor holding 1 in that order, whatever tile p was reached
                // from; if none matches, p comes back with Stopped.
                if (IsInside(temp) && GetCell(temp) == 1)
                {

                    direction = d[i];
                    return temp;
                }
                i++;
            }
            Debug.Log("No valid move found!");
            return p;
        }

        public List<Vector2> GetExitsFromCurrent(bool notBlankValid)
        {
            List<Vector2> exits = new List<Vector2>();
            foreach (Vector2 c in NSEW)
            {
                Vector2 temp = new Vector2(_currentTile.x + c.x, _currentTile.y + c.y);
                // No bounds check, because CurrentTile stays at least one tile inside, so its
                // neighbors always index the grid. With false only carved 0 cells count; with true
                // anything but wall counts, such as 1.
                if (!notBlankValid && Maze[(int)temp.x, (int)temp.y] == 0 || notBlankValid && Maze[(int)temp.x, (int)temp.y] != 255)
                    exits.Add(temp);
            }
            return exits;
        }

        public List<Vector2> GetExitsFromCell(Vector2 point)
        {
            List<Vector2> exits = new List<Vector2>();
            foreach (Vector2 c in NSEW)
            {
                Vector2 temp = new Vector2(point.x + c.x, point.y + c.y);
                // Any point may be passed here, so neighbors outside the grid are filtered out.
                if (IsInside(temp) && Maze[(int)temp.x, (int)temp.y] != 255)
                    exits.Add(temp);
            }
            return exits;
        }

        /// <summary>
        /// Bit mask of wall neighbors: 1 north, 2 south, 4 east, 8 west, so walls north and east
        /// give 5. Cells outside the grid do not count as walls.
        /// </summary>
        public int GetBitsForNeighbors(Vector2 point)
        {
            int val = 0;
            int bit = 1;
            foreach (Vector2 c in NSEW)
            {
                Vector2 temp = point + c;
                if (IsInside(temp) && GetCell(temp) == 255)
                    val |= bit;
                bit <<= 1;
            }
            return val;
        }

        private List<Vector2> GetValidNeighbors(Vector2 centerTile)
        {
            List<Vector2> neighbors = new List<Vector2>();
            foreach (Vector2 direction in NSEW)
            {
                Vector2 checkingTile = new Vector2(centerTile.x + direction.x, centerTile.y + direction.y);
                // Tiles with both coordinates even are never carved unless diagonal tunneling is
                // on, so they stay as wall posts between corridors.
                if (checkingTile.x % 2 == 1 || checkingTile.y % 2 == 1 || this.DiagonalTunnelingAllowed == true)
                {
                    if (Maze[(int)checkingTile.x, (int)checkingTile.y] == 255)
                    {
                        // Exactly three walls means the only open side is the tile we came from,
                        // so a new tunnel never touches an existing one.
                        if (this.HasThreeWallsIntact(checkingTile))
                        {
                            neighbors.Add(checkingTile);
                        }
                    }
                }
            }
            return neighbors;
        }

        private bool HasThreeWallsIntact(Vector2 pointToCheck)
        {
            int wallCounter = 0;
            foreach (Vector2 direction in NSEW)
            {
                Vector2 neighbor = new Vector2(pointToCheck.x + direction.x, pointToCheck.y + direction.y);
                // Cells outside the grid do not count, so a border tile beside a corridor, e.g.
                // (0,1) next to carved (1,1), sees only two walls and is never carved.
                if (this.IsInside(neighbor) == true && Maze[(int)neighbor.x, (int)neighbor.y] == 255)
                {
                    wallCounter += 1;
                }
            }
            if (wallCounter == 3)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

        public bool IsInside(Vector2 p)
        {
            return p.x >= 0 && p.y >= 0 && p.x < Width && p.y < Height;
        }

        public byte GetCell(Vector2 p)
        {
            // No bounds check; an outside point throws IndexOutOfRangeException.
            return Maze[(int)p.x, (int)p.y];
        }

        public void SetCell(Vector2 p, byte value)
        {
            // Outside points are ignored silently.
            if (IsInside(p))
            {
                Maze[(int)p.x, (int)p.y] = value;
            }
        }
    }
}
