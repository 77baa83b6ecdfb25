/*
 * Starts the void screen effect once the player singleton is in Die. Reset also returns the effect
 * to its initial state after the base reset.
 */
using UnityEngine;

public class VD_LogicVoidSpriteCrawlaggar : VD_LogicVoidSprite
{
    VD_LogicPlayerCrawlaggar crawlaggar;

    public override void Initialize()
    {
        base.Initialize();
        crawlaggar = VD_LogicPlayerCrawlaggar.Instance;
    }

    protected override bool ChangeToVoidEatScreenState()
    {
        return crawlaggar.GetCurrentState() == LogicState.Die;
    }

    public override void Reset()
    {
        base.Reset();

        ResetToInitialState();
    }
}
