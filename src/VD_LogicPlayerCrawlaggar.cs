/*
 * Controls the player in this minigame and acts as a singleton, set in Awake, that boxes, coins
 * and the void sprite reach through Instance. InitializeCrawlaggar must run before Reset or
 * UpdateState, since it stores the point values and fetches the physics, sprite, physics manager
 * and minigame controller. Jump and Attack change state directly. UpdateState pins x each frame
 * and returns to Walk when a jump lands or an attack animation ends. A box hit while attacking
 * scores, and any other box hit or spike contact leads to Die.
 */
using UnityEngine;

public class VD_LogicPlayerCrawlaggar : VD_LogicWithGraphicsDisplacementController
{
    public static VD_LogicPlayerCrawlaggar Instance;
    //Components
    protected VD_PhysicsCharacter physicsComponent;
    protected VD_PhysicsManager physicsManager;

    protected VD_GraphicsSpriteWithMultipleAtlas sprite;

    private VD_MiniGameController minigameController;

    private float mPlayerPositionX;

    int mPointsBox;
    int mPointsCoin;

    void Awake()
    {
        Instance = this;
    }

    public void InitializeCrawlaggar(int aPointsBox, int aPointsCoin)
    {
        mPointsBox = aPointsBox;
        mPointsCoin = aPointsCoin;

        physicsComponent = (VD_PhysicsCharacter)this.transform.GetComponentInChildren(typeof(VD_PhysicsCharacter));

        // The starting x is kept so UpdateState can hold the character there, leaving only y to
        // the physics.
        mPlayerPositionX = physicsComponent.transform.position.x;

        physicsManager = VD_PhysicsManager.Instance;

        sprite = (VD_GraphicsSpriteWithMultipleAtlas)this.transform.GetComponentInChildren(typeof(VD_GraphicsSpriteWithMultipleAtlas));

        minigameController = VD_MiniGameController.Instance;
    }

    public override void Reset()
    {
        sprite.Enable();

        base.Reset();

        physicsComponent.Enable();
        sprite.SetRandomFrame();
        physicsComponent.SetIgnoreObjectsCollisions(false);
        GetComponentInChildren<Renderer>().enabled = true;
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

    public void Jump()
    {
        // Jumping is allowed only from the ground, so mid-air calls do nothing.
        if (!physicsComponent.IsOnAir())
        {
            physicsComponent.Jump();
            ChangeState(LogicState.JumpStart);
        }
    }

    public void Attack()
    {
        // The guard keeps a repeated Attack from calling SetAnimation and PlayFx again.
        if (currentState != LogicState.Attack)
        {
            ChangeState(LogicState.Attack);
        }
    }

    /// <summary>
    /// The spikes trigger calls this by name through SendMessageUpwards, which is why it can be
    /// private; the guard prevents a second Die.
    /// </summary>
    void PinchitoMoruno()
    {
        if (currentState != LogicState.Die)
        {
            ChangeState(LogicState.Die);
        }
    }

    public void ChocaConCaja()
    {
        // While attacking, the hit passes mPointsBox to SetPuntuation; otherwise the box kills the
        // player.
        if (currentState == LogicState.Attack)
        {
            gameWorldManager.PlayFx("Box_crash", GetFxGameObject());
            minigameController.SetPuntuation(mPointsBox);
        }
        else
        {
            ChangeState(LogicState.Die);
        }
    }

    public void ChocaConBonus()
    {
        gameWorldManager.PlayFx("Flower_grab2", GetFxGameObject());
        minigameController.SetPuntuation(mPointsCoin);
    }

    //METODOS DEL LOGIC
    protected override LogicState UpdateState()
    {
        Vector3 v = physicsComponent.transform.position;

        // Reset every frame, so horizontal movement from physics never builds up.
        physicsComponent.transform.position = new Vector3(mPlayerPositionX, v.y, v.z);

        switch (currentState)
        {
            case LogicState.Walk:
                break;
            case LogicState.IceWalkLoop:
                break;
            case LogicState.JumpStart:
                if (!physicsComponent.IsOnAir())
                {
                    return LogicState.Walk;
                }
                break;
            case LogicState.Attack:
                if (sprite.IsAnimationDone())
                {
                    return LogicState.Walk;
                }
                break;
            case LogicState.Die:
                if (sprite.IsAnimationDone())
                {
                    // After the death animation the sprite and renderer are hidden, and the state
                    // stays Die.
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
            case LogicState.IceWalkLoop:
                sprite.SetAnimation("Walk", true);
                break;
            case LogicState.JumpStart:
                sprite.SetAnimation("IceChase", true);
                gameWorldManager.PlayFx("Mandakkar charges", GetFxGameObject());
                break;
            case LogicState.Attack:
                sprite.SetAnimation("AttackMinigame", true);
                gameWorldManager.PlayFx("Crawlaggar_bite_minigame", GetFxGameObject());
                break;
            case LogicState.Die:
                // Entering Die ends the minigame at once, before the death animation plays, and
                // disables physics so the character stops colliding.
                minigameController.FinishMinigame();
                gameWorldManager.PlayFx("Crawlaggar_dies", GetFxGameObject());
                sprite.SetAnimation("DieMorphed", true);
                physicsComponent.Disable();
                break;
            default:
                break;
        }

        base.ChangeState(newState);
    }
}
