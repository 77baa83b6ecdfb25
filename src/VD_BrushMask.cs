/*
 * Holds a flat char buffer that Initialize sizes to width × height.
 */
using UnityEngine;


public class VD_BrushMask {

    public char[] mask;

    public VD_BrushMask() { }

    public void Initialize(int width, int height)
    {
        mask = new char[width * height];
    }
}
