/*
 * Pulses the transparency of the Light and LightPoints child materials with a sine of time and
 * scrolls the LightPoints alpha-blend texture vertically on each logic update; Initialize must run
 * first to find both children.
 */
using UnityEngine;

public class VD_GodLight : VD_Logic {

    GameObject mLight      = null;
    GameObject mLightPoints = null;
    public float mVelocityPoints;
    public float mTimeFactor = 0.0f;


    public override void Initialize() {
        mLight = transform.FindChild("Light").gameObject;
        mLightPoints = transform.FindChild("LightPoints").gameObject;

        // UpdateLight divides Time.time by this value, so zero is replaced by 0.01.
        if (mTimeFactor == 0) {
            Debug.Log("Time Factor de GodLight es 0, cuidadito!");
            mTimeFactor = 0.01f;
        }
    }

    public override void Reset() {
        base.Reset();

    }

    public override void UpdateLogic() {
        base.UpdateLogic();

        UpdateLight();
        UpdateLightPoints();
    }

    void UpdateLight()
    {
        Color lColor = mLight.renderer.material.GetColor("_Color");
        // Alpha swings between 0.6 at sine −1 and 1.1 at sine 1.
        lColor.a = (Mathf.Sin(Time.time / mTimeFactor) + 1) / 4f + 0.6f;

        mLight.renderer.material.SetColor("_Color", lColor);
        mLightPoints.renderer.material.SetColor("_Color", lColor);
    }

    void  UpdateLightPoints()
    {
        Vector2 lTextureOffset = mLightPoints.renderer.material.GetTextureOffset("_AlphaBlendTex");
        lTextureOffset.y += mVelocityPoints * Time.deltaTime;
        if (lTextureOffset.y > 1.0f)
        {
            lTextureOffset.y--;
        }
        mLightPoints.renderer.material.SetTextureOffset("_AlphaBlendTex", lTextureOffset);
    }
}
