/*
 * Drives an obstacle box. While Idle it watches its movable solid physics for collisions with
 * objects; the first hit calls the player singleton's ChocaConCaja and moves the box to Crash.
 * mCrash latches that first hit, so the player is told only once per Reset. After Reset the box
 * ignores object collisions until EnablePhysics is called, and entering Crash ignores them again.
 * IsCrashFinished lets a caller wait for the crash animation to end.
 */
using UnityEngine;

public class VD_LogicBoxCrawlaggar : VD_Logic
{
    //Components
    private VD_PhysicsSolidMovable physics;
    private VD_GraphicsSprite sprite;

    VD_LogicPlayerCrawlaggar mPlayer;
    private bool mCrash;

    public override void Initialize()
    {
        physics = (VD_PhysicsSolidMovable)this.transform.GetComponentInChildren(typeof(VD_PhysicsSolidMovable));

        sprite = (VD_GraphicsSprite)this.transform.GetComponentInChildren(typeof(VD_GraphicsSprite));
        // Only z changes, to -6.7, and x and y stay as they were; the coin sets its sprite to the
        // same depth.
        sprite.transform.position = new Vector3(sprite.transform.position.x, sprite.transform.position.y, -6.7f);

        mPlayer = VD_LogicPlayerCrawlaggar.Instance;

        base.Initialize();
    }

    public override void Reset()
    {
        physics.Enable();
        // The box is enabled here but ignores object collisions, so the Idle check cannot fire
        // until EnablePhysics is called.
        physics.SetIgnoreObjectsCollisions(true);
        mCrash = false;

        base.Reset();
    }

    public override void Pause()
    {
        sprite.Pause();

        base.Pause();
    }

    public override void Unpause()
    {
        sprite.Unpause();

        base.Unpause();
    }

    //METODOS DEL LOGIC

    public void EnablePhysics()
    {
        physics.Enable();
        physics.SetIgnoreObjectsCollisions(false);
    }

    public void DisablePhysics()
    {
        physics.Disable();
        physics.SetIgnoreObjectsCollisions(true);
    }

    protected override LogicState UpdateState()
    {
        switch (currentState)
        {
            case LogicState.Idle:
                // The player either scores the box or dies, depending on whether it is in Attack
                // when ChocaConCaja arrives.
                if (physics.collisionInfo.HasCollisionsWithObjects() && !mCrash)
                {
                    mCrash = true;
                    mPlayer.ChocaConCaja();
                }
                if (mCrash) return LogicState.Crash;
                break;
            case LogicState.Crash:
                if (sprite.IsAnimationDone())
                {
                    // The renderer is hidden once the crash animation ends, but nothing in this
                    // class leaves Crash.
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
                sprite.SetAnimation("Crash");
                physics.SetIgnoreObjectsCollisions(true);
                break;

            default:
                break;
        }

        base.ChangeState(newState);
    }

    /// <summary>
    /// Returns false only while in Crash with its animation still playing; any other state counts
    /// as finished.
    /// </summary>
    public bool IsCrashFinished()
    {
        if (currentState == LogicState.Crash)
        {
            if (sprite.IsAnimationDone())
            {
                return true;
            }

            return false;
        }

        return true;
    }
}
