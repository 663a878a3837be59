/*
 * Holds a table as rows of cells of raw tokens, with each level caching the union box of its
 * children when it is constructed. Contains answers whether a token belongs to the table. The
 * caller descends table, row and cell, skipping any level whose box does not overlap the token,
 * and finally matches the token by exact box equality.
 */
using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.Data.Utils;
using System.Collections.Immutable;
using UiPath.TorvaVio.Digitization.Tokenization.Raw;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM.Builders.TableDetection
{
    internal struct TokenTable
    {
        public readonly ImmutableArray<Row> Rows;
        public readonly Box Box;
        /// <summary>
        /// Width is the cell count of the first row, so it reads Rows[0].
        /// </summary>
        public int Width => Rows[0].Width;

        public TokenTable(ImmutableArray<Row> rows)
        {
            Rows = rows;
            Box = FastBoxUnion.Union(rows);
        }

        public int TokenCount
        {
            get
            {
                var count = 0;
                foreach (var row in Rows)
                {
                    foreach (var cell in row.Cells)
                    {
                        // A cell holding only a single space token is not counted; every other
                        // cell adds all of its tokens, spaces included.
                        if (cell.Tokens.Length > 1 || cell.Tokens[0].Token.Char != Token.Space.Char)
                        {
                            count += cell.Tokens.Length;
                        }
                    }
                }

                return count;
            }
        }

        public bool Contains(RawToken token)
        {
            // The cached box is checked first so that tokens outside the table skip the row and
            // cell scans.
            if (Box.IsOverlapping(token.Token.Box) == false)
            {
                return false;
            }

            foreach (var row in Rows)
            {
                if (row.Contains(token))
                {
                    return true;
                }
            }
            return false;
        }

        internal struct Row
        {
            public readonly ImmutableArray<Cell> Cells;
            public readonly Box Box;
            public int Width => Cells.Length;

            public Row(ImmutableArray<Cell> cells)
            {
                Cells = cells;
                Box = FastBoxUnion.Union(cells);
            }

            public bool Contains(RawToken token)
            {
                if (Box.IsOverlapping(token.Token.Box) == false)
                {
                    return false;
                }

                foreach (var cell in Cells)
                {
                    if (cell.Contains(token))
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        internal struct Cell
        {
            public readonly Box Box;
            public readonly ImmutableArray<RawToken> Tokens;

            public Cell(ImmutableArray<RawToken> tokens)
            {
                Tokens = tokens;
                Box = FastBoxUnion.Union(tokens);
            }

            public bool Contains(RawToken rawToken)
            {
                if (Box.IsOverlapping(rawToken.Token.Box) == false)
                {
                    return false;
                }

                foreach (var token in Tokens)
                {
                    // Membership is by equal box, not by reference, so a token from another result
                    // with the same box still counts as contained.
                    if (token.Token.Box == rawToken.Token.Box)
                    {
                        return true;
                    }
                }

                return false;
            }
        }
    }
}
