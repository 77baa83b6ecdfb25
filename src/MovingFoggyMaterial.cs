/*
 * Makes three independent copies of one material, for fade-in, fade-out and moving, so each can
 * change without affecting the others or the source. Copies of the struct share these three.
 */
using UnityEngine;

public struct MovingFoggyMaterial{

    private Material fadeIn;
    private Material fadeOut;
    private Material moving;
    
    public MovingFoggyMaterial(Material originalMaterial)
    {
        fadeIn = new Material(originalMaterial);
        fadeOut = new Material(originalMaterial);
        moving = new Material(originalMaterial);
    }

    public Material GetFadeIn()
    {
        return fadeIn;
    }

    public Material GetFadeOut()
    {
        return fadeOut;
    }

    public Material GetMoving()
    {
        return moving;
    }
}
