/*
 * Animates a void through its transform's scale. GoInsideVoid grows currentScale toward maxScale
 * and GoOutsideVoid shrinks it toward normalScale at fixed rates per second, and a sine pulse is
 * always applied on top. Force jumps a running animation to its end value.
 */
using UnityEngine;

public class VD_MainMenuVoid : VD_Logic {

	public float scaleVariationPerc = 0.2f;

	public float scalingSpeed = 0.1f;

	public float goInsideSpeed = 1f;

	public float goOutsideSpeed = 1f;

	public float maxScale = 2f;

	public float normalScale = 1f;

	private Vector3 initialScale;

	private float currentScale;

	private bool goingInsideVoid;

	private bool goingOutsideVoid;

	private bool moveNormal;

	public override void Reset() {
		base.Reset();
		this.currentScale = this.normalScale;
		this.goingInsideVoid = false;
		this.goingOutsideVoid = false;
	}

	public override void Initialize() {
		base.Initialize();
        this.initialScale = this.transform.localScale;
	}

	public override void LateUpdate() {
		if(!this.IsInitialized())
		{
			return;
		}
		base.LateUpdate();

		if(this.goingInsideVoid) {
			// At the default rate of 1 per second, growing from normalScale 1 to maxScale 2 takes
			// about one second; the clamp ends the animation.
			this.currentScale += this.goInsideSpeed * Time.deltaTime;
			if(this.currentScale > this.maxScale) {
				this.currentScale = this.maxScale;
				this.goingInsideVoid = false;
			}
			this.transform.localScale = this.initialScale * this.currentScale;
		} else if(this.goingOutsideVoid) {
			this.currentScale -= this.goOutsideSpeed * Time.deltaTime;
			if(this.currentScale < this.normalScale) {
				this.currentScale = this.normalScale;
				this.goingOutsideVoid = false;
			}
			this.transform.localScale = this.initialScale * this.currentScale;
		}

		// Final scale = initialScale * currentScale * (1 + scaleVariationPerc * sin(Time.time *
		// scalingSpeed)); with currentScale 1 and the default 0.2, it swings between 0.8 and 1.2
		// times the initial scale.
		this.transform.localScale = this.initialScale * this.currentScale + this.initialScale * this.currentScale * this.scaleVariationPerc * Mathf.Sin(Time.time * this.scalingSpeed);
	}

	public void Force() {
		if(this.goingInsideVoid) {
			this.currentScale = this.maxScale;
			this.goingInsideVoid = false;
		} else if(this.goingOutsideVoid) {
			this.currentScale = this.normalScale;
			this.goingOutsideVoid = false;
		}
	}

	public bool IsDoingAnimation() {
		return this.goingInsideVoid || this.goingOutsideVoid;
	}

	public void GoInsideVoid() {
		this.goingInsideVoid = true;
		this.goingOutsideVoid = false;
	}

	public void GoOutsideVoid() {
		this.goingOutsideVoid = true;
		this.goingInsideVoid = false;
	}

}
