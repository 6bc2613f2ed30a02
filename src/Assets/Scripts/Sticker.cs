/*
 * Pairs a texture with two keys; stacked pieces match when the lower sticker's up key equals the
 * upper's down key.
 */
using UnityEngine;

public class Sticker
{
    public int upKey;
    public int downKey;
    public Texture2D texture;

    public Sticker(int up, int down, Texture2D texture)
    {
        this.upKey = up;
        this.downKey = down;
        this.texture = texture;
    }

    public int getUpKey()
    {
        return upKey;
    }

    public int getDownKey()
    {
        return downKey;
    }
}
