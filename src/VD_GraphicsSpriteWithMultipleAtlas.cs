/*
 * Animated sprite whose frames do not fit in one texture: like VD_GraphicsSprite, but its cells are
 * spread over several atlases, each a grid of columns x rows equal cells. Cells are numbered across
 * the atlases in order: the first columns x rows are in atlases[0], the next ones in atlases[1], and
 * so on, so an animation may run from one atlas into the next. The atlas of the cell shown becomes
 * the texture of the renderer's material, which keeps its colours.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class VD_GraphicsSpriteWithMultipleAtlas : VD_GraphicsComponent
{
	#region ATTRIBUTES
	public float								width = 1.0f;
	public float								height = 1.0f;
	public int									columns = 1;
	public int									rows = 1;
	public Texture[]							atlases = new Texture[0];
	public VD_GraphicsSprite.TSpriteAnimation[]	animations = new VD_GraphicsSprite.TSpriteAnimation[0];

	private Mesh								mesh;
	private int									currentAtlas = -1;
	private VD_GraphicsSprite.TSpriteAnimation	currentAnimation;
	private string								currentAnimationName = string.Empty;
	/// <summary>
	/// Frame shown, counted from the first frame of the animation.
	/// </summary>
	private int									currentFrame;
	private float								currentFrameTime;
	private bool								isAnimationDone = true;
	private bool								isLookingRight = true;
	private bool								isReverse;
	#endregion

	#region INITIALIZATION
	/// <summary>
	/// If nobody asked for an animation yet, starts the first one.
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();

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

	public string GetCurrentAnimation()
	{
		return currentAnimationName;
	}

	/// <summary>
	/// Frame shown, counted from the first frame of the animation.
	/// </summary>
	public int GetCurrentFrame()
	{
		return currentFrame;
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
		if (currentAnimation == null || IsPaused())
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

	public void SetColor(Color color)
	{
		renderer.material.color = color;
	}
	#endregion

	#region MESH
	/// <summary>
	/// Builds the quad (the first time), sets its corners and the uv of the cell shown, and puts
	/// that cell's atlas on the material when it is not there yet.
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

		int atlas = cell / (columns * rows);
		if (atlas != currentAtlas)
		{
			renderer.material.mainTexture = atlases[atlas];
			currentAtlas = atlas;
		}
		cell = cell % (columns * rows);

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
