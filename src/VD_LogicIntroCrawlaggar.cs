/*
 * Moves an intro sprite along x on a fixed quadratic path, then plays its death. Reset puts it
 * back at its start, picks a random frame and launch speed, and clears mDisappear. In Walk the x
 * offset follows v*t - a*t²/2, so the sprite moves forward, slows, stops and comes back. Once
 * SetDisappear(true) has been called and x falls below -270, it switches to Die and hides after
 * the DieMorphed animation.
 */
using UnityEngine;

public class VD_LogicIntroCrawlaggar : VD_Logic
{
    //Components
    protected VD_GraphicsSpriteWithMultipleAtlas sprite;

    float mVelocity, mAcceleration, mTimer;

    bool mDisappear;

    Vector3 mInitialPosition;

    Vector3 lPos;

    public override void Initialize()
    {
        sprite = (VD_GraphicsSpriteWithMultipleAtlas)this.transform.GetComponentInChildren(typeof(VD_GraphicsSpriteWithMultipleAtlas));

        mInitialPosition = transform.position;

        base.Initialize();
    }

    public override void Reset()
    {
        sprite.Enable();

        base.Reset();

        sprite.SetRandomFrame();

        mDisappear = false;

        // Random.value is in 0..1, so speed runs from 120 to 180. With 150 and acceleration 50,
        // the offset peaks at t = 3 s at 450 - 225 = 225 and is back at 0 at t = 6 s.
        mVelocity = Random.value * 60 + 120;
        mAcceleration = 50;
        transform.position = mInitialPosition;
        mTimer = 0;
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
    protected override LogicState UpdateState()
    {
        if (mDisappear)
        {
            // This check runs before the switch and returns early, so Walk movement is skipped on
            // that frame; the state guard stops Die from being returned again.
            if (transform.position.x < -270 && currentState != LogicState.Die)
            {
                return LogicState.Die;
            }
        }

        switch (currentState)
        {
            case LogicState.Walk:
                mTimer += Time.deltaTime;
                float v = mVelocity * mTimer - 0.5f * mAcceleration * Mathf.Pow(mTimer, 2);
                transform.position = new Vector3(mInitialPosition.x + v, transform.position.y, transform.position.z);
                break;
            case LogicState.Die:
                if (sprite.IsAnimationDone())
                {
                    sprite.Disable();
                    GetComponentInChildren<Renderer>().enabled = false;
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
            case LogicState.Walk:
                sprite.SetAnimation("Chase", false);
                break;
            case LogicState.Die:
                gameWorldManager.PlayFx("Crawlaggar_dies", GetFxGameObject());
                sprite.SetAnimation("DieMorphed", true);
                break;
            default:
                break;
        }

        base.ChangeState(newState);
    }

    public void SetDisappear(bool aDisappear)
    {
        mDisappear = aDisappear;
    }
}
