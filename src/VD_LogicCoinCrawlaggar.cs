/*
 * Drives a bonus pickup. The first trigger entry after Reset runs the base trigger handling, calls
 * the player singleton's ChocaConBonus and sets mCrash. UpdateState then turns mCrash into a move
 * from Idle to Crash, which plays the Glow animation and hides the renderer when it ends.
 */
using UnityEngine;

public class VD_LogicCoinCrawlaggar : VD_LogicTrigger
{
    //Components
    private VD_GraphicsSprite sprite;

    VD_LogicPlayerCrawlaggar mPlayer;
    private bool mCrash;

    public override void Initialize()
    {
        sprite = (VD_GraphicsSprite)this.transform.GetComponentInChildren(typeof(VD_GraphicsSprite));
        sprite.transform.position = new Vector3(sprite.transform.position.x, sprite.transform.position.y, -6.7f);

        mPlayer = VD_LogicPlayerCrawlaggar.Instance;

        base.Initialize();
    }

    public override void Reset()
    {
        mCrash = false;

        base.Reset();
    }

    //METODOS DEL LOGIC

    protected override void PhysicsTriggerEnter(VD_Physics col)
    {
        // mCrash makes later entries do nothing until Reset clears it, so one pickup gives its
        // points once.
        if (!mCrash)
        {
            base.PhysicsTriggerEnter(col);
            mPlayer.ChocaConBonus();
            mCrash = true;
        }
    }

    protected override LogicState UpdateState()
    {
        switch (currentState)
        {
            case LogicState.Idle:
                if (mCrash) return LogicState.Crash;
                break;
            case LogicState.Crash:
                if (sprite.IsAnimationDone())
                {
                    renderer.enabled = false;
                }
                break;

            default:
                break;
        }
        return currentState;
    }

    protected override void ChangeState(LogicState newState)
    {
        switch (newState)
        {
            case LogicState.Idle:
                sprite.SetAnimation("Idle");
                break;
            case LogicState.Crash:
                sprite.SetAnimation("Glow");
                break;

            default:
                break;
        }

        base.ChangeState(newState);
    }
}
