using UnityEngine;

using System;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Builds a stack of m_NumBlocks pieces with m_NumSides stickers each, and reports whether the
/// facing stickers of neighbouring pieces line up.
/// </summary>
public class Level : MonoBehaviour
{
    public int m_NumBlocks;
    public int m_NumSides;

    public Transform TotemTemplateSquare;
    public Transform TotemTemplateTriangle;
    public Transform TotemBase;

    public IList<TotemPiece> pieces;


    public List<Sticker> chosenStickers;
    public List<Sticker> allStickers;

    private Color m_TotemColor;

    // Use this for initialization
    void Start()
    {
        SetupLevel();
    }

    /// <summary>
    /// Setup the current level.
    /// 
    /// </summary>
    public void SetupLevel()
    {
        // Load in all the stickers
        allStickers = loadStickerTextures();

        // Select stickers at random
        chosenStickers = PopulatePool();

        pieces = new List<TotemPiece>();

        // Pick the colour of the totem randomly
        Color[] colors = LevelManager.singleton.colors;
        // The integer Random.Range excludes its upper bound, so r is always a valid index into
        // colors.
        int r = UnityEngine.Random.Range(0, colors.Length);
        m_TotemColor = colors[r];

        for (int i = 0; i < m_NumBlocks; i++)
        {
            Transform block;

            switch (m_NumSides)
            {
                // a triangle is 3 sides
                case 3:
                    block = Instantiate(TotemTemplateTriangle);
                    break;
                // a square is 4 sides
                case 4:
                    block = Instantiate(TotemTemplateSquare);
                    break;
                // Any side count other than 3 uses the square template.
                default:
                    block = Instantiate(TotemTemplateSquare);
                    break;
            }


            // The piece is parented before its localPosition is set, so the height i + 1 is
            // measured from TotemBase.
            block.parent = TotemBase;

            var piece = block.GetComponent<TotemPiece>();

            // Select stickers for this piece
            var pieceStickers = chosenStickers.GetRange(i * m_NumSides, m_NumSides);
            piece.AddStickers(pieceStickers, m_TotemColor);

            pieces.Add(piece);

            // Move the block into place
            block.localPosition = new Vector3(0, i + 1, 0);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public Color TotemColor()
    {
        return m_TotemColor;
    }

    /// <summary>
    /// Randomly select stickers so that there are at least one matching pair available to combine the blocks.
    /// </summary>
    /// <returns></returns>
    private List<Sticker> PopulatePool()
    {
        // For example, 3 blocks of 4 sides give 12 stickers, which exactly fills every GetRange
        // slice taken in SetupLevel.
        int numStickersNeeded = m_NumBlocks * m_NumSides;
        var stickers = new List<Sticker>();

        // make the first block's stickers random
        int rand = UnityEngine.Random.Range(0, allStickers.Count);
        Sticker sticker = allStickers.ElementAt(rand);

        int last = sticker.upKey;

        // The first sticker of every block is its side 0. Each block's side 0 is chosen so that
        // its downKey equals the upKey of the previous block's side 0, so turning every piece to
        // side 0 always solves the level.
        stickers.Add(sticker); // these two will align so that we can have at least one match
        for (int i = 1; i < m_NumSides; i++)
        {
            stickers.Add(allStickers.ElementAt(UnityEngine.Random.Range(0, allStickers.Count)));
        }

        numStickersNeeded--;

        for (int i = 1; i < m_NumBlocks; i++)
        {
            sticker = allStickers.ElementAt(UnityEngine.Random.Range(0, allStickers.Count));

            // The loop only advances once a drawn sticker's downKey equals last. It keeps drawing
            // until some loaded sticker has that downKey.
            if (sticker.downKey == last)
            {
                last = sticker.upKey;

                stickers.Add(sticker); // adds the first match to previous stack
                numStickersNeeded--;
                for (int j = 1; j < m_NumSides; j++)
                {
                    stickers.Add(allStickers.ElementAt(UnityEngine.Random.Range(0, allStickers.Count)));
                }
            }
            else
            {
                // if the sticker is not a match, try again
                i--;
            }
        }



        return stickers;
    }






    private List<Sticker> loadStickerTextures()
    {


        UnityEngine.Object[] load = Resources.LoadAll("Stickers");

        if (load == null || load.Length == 0)
        {
            Debug.Log("Error: No stickers found.");
            // Callers get null here, not an empty list.
            return null;
        }

        var stickers = new List<Sticker>();
        foreach (UnityEngine.Object obj in load)
        {
            // Every asset under Resources/Stickers is cast to Texture2D, so any other asset type
            // there throws.
            Texture2D t2d = (Texture2D)obj;
            
            // the numbers are at index 1 and 3 of the filename eg. s3_7
            int top = int.Parse(t2d.name[1].ToString());
            // Only single digits are read, so keys run from 0 to 9, and a name shorter than four
            // characters throws.
            int bot = int.Parse(t2d.name[3].ToString());
            var sticker = new Sticker(top, bot, t2d);
            stickers.Add(sticker);
        }


        return stickers;
    }

    /// <summary>
    /// Check if the stickers on each piece are aligned correctly.
    /// </summary>
    public bool IsMatch()
    {
        // pieces[0] is the bottom block. Each piece's facing upKey must equal the facing downKey
        // of the piece directly above it.
        for (int i = 0; i < m_NumBlocks - 1; i++)
        {
            int up = pieces[i].CurrentSticker().getUpKey();
            int down = pieces[i + 1].CurrentSticker().getDownKey();

            if (down != up)
            {
                return false;
            }

        }
        return true;
    }
}
