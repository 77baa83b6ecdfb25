/*
 * Tints a sprite with the current world's asset colour, keeping the alpha the base fade passes in,
 * and on every logic update places it at the Born's x and y and 0.05 below its z.
 */
using UnityEngine;

public class VD_CutSceneTutorialParticles : VD_CutSceneScreenWithSprite
{
    public float rotationSpeed = 1;
    public float radiumFactor = 0.006f;

    protected override void SetCurrentAlpha(float alpha)
    {
        Color worldBaseColor = gameWorldManager.GetAssetColor(gameWorldManager.GetWorldColor());
        sprite.SetColor(new Color(worldBaseColor.r, worldBaseColor.g, worldBaseColor.b, alpha));
    }

    public override void Reset()
    {
        base.Reset();
        Color worldBaseColor = gameWorldManager.GetAssetColor(gameWorldManager.GetWorldColor());
        sprite.SetColor(worldBaseColor);
    }

    public override void UpdateLogic()
    {
        base.UpdateLogic();
        transform.position   = new Vector3(gameWorldManager.GetBornPosition().x, gameWorldManager.GetBornPosition().y, gameWorldManager.GetBornPosition().z - 0.05f);
    }
}
