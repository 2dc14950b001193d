using System.Collections.Generic;
using Config;
using UnityEngine;

// The board of the "Play" scene and the card deck, as plain tables.
// One track of 181 positions: a BASERUNNER walks it out from base 1 (position 1) to base 12 (91), turns
// KILLER there and walks the same tiles back to base 1 (181), so the tile at position p also stands at
// 182 - p and is named "Tile_p_<182-p>" (base 12 alone: "Tile_91"). BoardData reads the name; baseTiles
// then holds 23 entries with base 12 in the middle (index 11).
public static class BoardLayout
{
    public const int TotalTiles = 181;
    public const int Base12Position = 91;
    public const float TileSpacing = 0.12f;

    // Position of base n (index n - 1) on the way out.
    public static readonly int[] BasePositions = { 1, 9, 17, 25, 33, 41, 49, 57, 66, 74, 83, 91 };

    // The spaces between base n and base n + 1: S simple, C collect 100, D collect 200, J jail zone space,
    // T travel zone space.
    static readonly string[] Segments =
    {
        "SCSSTSS", "SSJSCSS", "SCSTSSS", "SSCSJSS", "STSCSSS", "SSCSSJS",
        "SDSTSSS", "SSJSDSSS", "SDSSTSS", "SSDSJSSS", "STSDSSS"
    };

    public struct TileSpec
    {
        public string name;
        public TileType type;
        public int baseNumber, collectAmount, turnAngle;
        public bool isReverseTile;
        public Vector3 position;
    }

    // The 91 tiles of the track, in position order on the way out.
    public static List<TileSpec> Tiles()
    {
        var tiles = new List<TileSpec>();
        Vector3 pos = new Vector3(-4 * TileSpacing, 0.2f, -21 * TileSpacing);
        for (int n = 1; n <= BasePositions.Length; n++)
        {
            int heading = Heading(n);
            tiles.Add(Spec(BasePositions[n - 1], TileType.BASE, n, 0, n == 12 ? (Heading(11) + 180) % 360 : heading, pos, false));
            if (n == 12)
                break;
            string spaces = Segments[n - 1];
            Vector3 step = new Vector3(heading == 90 ? TileSpacing : heading == 270 ? -TileSpacing : 0, 0, heading == 0 ? TileSpacing : 0);
            for (int i = 0; i < spaces.Length; i++)
            {
                pos += step;
                char c = spaces[i];
                TileType type = c == 'C' || c == 'D' ? TileType.COLLECT_SPACE : c == 'J' ? TileType.JAIL_ZONE_SPACE
                    : c == 'T' ? TileType.TRAVEL_ZONE_SPACE : TileType.SIMPLE_SPACE;
                tiles.Add(Spec(BasePositions[n - 1] + i + 1, type, 0, c == 'C' ? 100 : c == 'D' ? 200 : 0, 0, pos, heading % 180 != 0));
            }
            pos += step;
        }
        return tiles;
    }

    // Direction of the way out after base n (degrees about y): a serpentine, +x, +z, -x, +z, +x ...
    static int Heading(int n)
    {
        return n % 2 == 0 ? 0 : n % 4 == 1 ? 90 : 270;
    }

    static TileSpec Spec(int p, TileType type, int baseNumber, int amount, int angle, Vector3 pos, bool reverse)
    {
        return new TileSpec
        {
            name = p == Base12Position ? "Tile_" + p : "Tile_" + p + "_" + (TotalTiles + 1 - p),
            type = type, baseNumber = baseNumber, collectAmount = amount, turnAngle = angle,
            isReverseTile = reverse, position = pos
        };
    }

    // The card deck (GameModel.cards): six of each kind; GameModel shuffles it into the silver and gold
    // decks.
    public static List<CardType> Cards()
    {
        var cards = new List<CardType>();
        foreach (CardType type in System.Enum.GetValues(typeof(CardType)))
            for (int i = 0; i < 6; i++)
                cards.Add(type);
        return cards;
    }
}
