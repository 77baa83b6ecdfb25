/*
 * Animated sprite of a creature or an object: a quad mesh of width x height centred on the object,
 * whose uv show one cell of the atlas, the texture of the renderer's material. The atlas is a grid
 * of columns x rows equal cells, numbered from 0 left to right and top to bottom. An animation is a
 * run of cells played at its own rate, once or looping, forwards or backwards, and mirrored
 * (its u swapped) when it is not looking right. Colour and alpha are the material's colour.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class VD_GraphicsSprite : VD_GraphicsComponent
{
	#region TYPES
	/// <summary>
	/// One animation: numFrames cells from firstFrame on, played at framesPerSecond.
	/// </summary>
	[System.Serializable]
	public class TSpriteAnimation
	{
		public string	name;
		public int		firstFrame;
		public int		numFrames = 1;
		public float	framesPerSecond = 15.0f;
		public bool		loop;
	}
	#endregion

	#region ATTRIBUTES
	public float				width = 1.0f;
	public float				height = 1.0f;
	public int					columns = 1;
	public int					rows = 1;
	public TSpriteAnimation[]	animations = new TSpriteAnimation[0];
	/// <summary>
	/// When false the animation goes on playing while the sprite is paused.
	/// </summary>
	public bool					pauseSpriteOnPause = true;

	private Mesh				mesh;
	private float				defaultWidth;
	private float				defaultHeight;
	private TSpriteAnimation	currentAnimation;
	private string				currentAnimationName = string.Empty;
	/// <summary>
	/// Frame shown, counted from the first frame of the animation.
	/// </summary>
	private int					currentFrame;
	private float				currentFrameTime;
	private bool				isAnimationDone = true;
	private bool				isLookingRight = true;
	private bool				isReverse;
	#endregion

	#region INITIALIZATION
	/// <summary>
	/// Takes width and height as the default dimensions and, if nobody asked for an animation yet,
	/// starts the first one.
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();

		defaultWidth = width;
		defaultHeight = height;

		if (currentAnimationName.Length == 0 && animations.Length > 0)
			SetAnimation(animations[0].name);
		else
			UpdateMesh();
	}
	#endregion

	#region ANIMATION
	public void SetAnimation(string animation)
	{
		SetAnimation(animation, true, false);
	}

	public void SetAnimation(string animation, bool lookingRight)
	{
		SetAnimation(animation, lookingRight, false);
	}

	/// <summary>
	/// Plays the animation from its first frame (its last one when reversed). Asking again for the
	/// animation that is playing, in the same direction, only changes where it looks, unless it is
	/// done: then it plays again. An animation the sprite does not have shows nothing new and is done.
	/// </summary>
	public void SetAnimation(string animation, bool lookingRight, bool reverseAnimation)
	{
		isLookingRight = lookingRight;

		if (animation != currentAnimationName || reverseAnimation != isReverse || isAnimationDone)
		{
			currentAnimationName = animation;
			currentAnimation = null;
			for (int i = 0; i < animations.Length; i++)
			{
				if (animations[i].name == animation)
					currentAnimation = animations[i];
			}

			isReverse = reverseAnimation;
			currentFrameTime = 0.0f;
			isAnimationDone = (currentAnimation == null);
			if (currentAnimation != null)
				currentFrame = isReverse ? currentAnimation.numFrames - 1 : 0;
		}

		UpdateMesh();
	}

	/// <summary>
	/// Plays the animation that follows the current one in the list.
	/// </summary>
	public void SetNextAnimation()
	{
		int next = (System.Array.IndexOf(animations, currentAnimation) + 1) % animations.Length;
		SetAnimation(animations[next].name, isLookingRight);
	}

	/// <summary>
	/// Jumps to a random frame of the current animation, so that sprites alike do not move together.
	/// </summary>
	public void SetRandomFrame()
	{
		if (currentAnimation != null)
		{
			currentFrame = Random.Range(0, currentAnimation.numFrames);
			currentFrameTime = 0.0f;
			UpdateMesh();
		}
	}

	/// <summary>
	/// Leaves the sprite with no animation playing; the next SetAnimation starts afresh.
	/// </summary>
	public void StopAnimation()
	{
		currentAnimation = null;
		currentAnimationName = string.Empty;
		isAnimationDone = true;
	}

	public string GetCurrentAnimation()
	{
		return currentAnimationName;
	}

	/// <summary>
	/// True once the animation has played to its end; a looping one then goes on playing.
	/// </summary>
	public bool IsAnimationDone()
	{
		return isAnimationDone;
	}

	public void Update()
	{
		if (currentAnimation == null || (pauseSpriteOnPause && IsPaused()))
			return;

		float frameDuration = 1.0f / currentAnimation.framesPerSecond;
		currentFrameTime += Time.deltaTime;
		bool frameChanged = false;
		while (currentFrameTime >= frameDuration && (currentAnimation.loop || !isAnimationDone))
		{
			currentFrameTime -= frameDuration;
			frameChanged = NextFrame() || frameChanged;
		}

		if (frameChanged)
			UpdateMesh();
	}

	/// <summary>
	/// Steps one frame forwards, or backwards when reversed. Past the last frame the animation is
	/// done: a looping one starts over, any other stays on its last frame. Returns whether the frame
	/// shown changed.
	/// </summary>
	private bool NextFrame()
	{
		int lastFrame = isReverse ? 0 : currentAnimation.numFrames - 1;
		if (currentFrame != lastFrame)
		{
			currentFrame += isReverse ? -1 : 1;
			return true;
		}

		isAnimationDone = true;
		if (currentAnimation.loop)
		{
			currentFrame = isReverse ? currentAnimation.numFrames - 1 : 0;
			return true;
		}
		return false;
	}
	#endregion

	#region DIMENSIONS AND COLOUR
	public float GetWidth()
	{
		return width;
	}

	public float GetHeight()
	{
		return height;
	}

	public void SetWidth(int newWidth)
	{
		width = newWidth;
		UpdateMesh();
	}

	public void SetHeight(int newHeight)
	{
		height = newHeight;
		UpdateMesh();
	}

	/// <summary>
	/// Back to the width and height the sprite had when it was initialized.
	/// </summary>
	public void ResetToDefaultDimensions()
	{
		width = defaultWidth;
		height = defaultHeight;
		UpdateMesh();
	}

	public void SetColor(Color color)
	{
		renderer.material.color = color;
	}
	#endregion

	#region MESH
	/// <summary>
	/// Builds the quad (the first time) and sets its corners and the uv of the cell shown.
	/// </summary>
	private void UpdateMesh()
	{
		if (mesh == null)
		{
			mesh = new Mesh();
			mesh.vertices = new Vector3[4];
			mesh.uv = new Vector2[4];
			mesh.triangles = new int[] { 0, 2, 1, 2, 3, 1 };
			GetComponent<MeshFilter>().mesh = mesh;
		}

		float halfWidth = width * 0.5f;
		float halfHeight = height * 0.5f;
		mesh.vertices = new Vector3[] {
			new Vector3(-halfWidth, -halfHeight, 0.0f),
			new Vector3( halfWidth, -halfHeight, 0.0f),
			new Vector3(-halfWidth,  halfHeight, 0.0f),
			new Vector3( halfWidth,  halfHeight, 0.0f) };

		int cell = 0;
		if (currentAnimation != null)
			cell = currentAnimation.firstFrame + currentFrame;

		float cellWidth = 1.0f / columns;
		float cellHeight = 1.0f / rows;
		float left = (cell % columns) * cellWidth;
		float right = left + cellWidth;
		float top = 1.0f - (cell / columns) * cellHeight;
		float bottom = top - cellHeight;
		if (!isLookingRight)
		{
			left = right;
			right = left - cellWidth;
		}

		mesh.uv = new Vector2[] {
			new Vector2(left, bottom),
			new Vector2(right, bottom),
			new Vector2(left, top),
			new Vector2(right, top) };
		mesh.RecalculateBounds();
	}
	#endregion
}
