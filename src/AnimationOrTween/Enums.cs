namespace AnimationOrTween
{
	/// <summary>
	/// Trigger may be used to dictate how a particular animation is triggered with OnClick() events attached.
	/// </summary>

	public enum Trigger
	{
		OnClick,	// Default behaviour of handling OnClick messages
		OnHover,	// Equivalent to OnHover (isOver == true)
		OnPress,	// Equivalent to OnPress (isPressed == true)
		OnHoverTrue,	// Equivalent to OnHover (isOver == true)
		OnHoverFalse,	// Equivalent to OnHover (isOver == false)
		OnPressTrue,	// Equivalent to OnPress (isPressed == true)
		OnPressFalse,	// Equivalent to OnPress (isPressed == false)
		OnActivate,	// Equivalent to OnActivate (true or false)
		OnActivateTrue,	// Equivalent to OnActivate (true)
		OnActivateFalse,	// Equivalent to OnActivate (false)
		OnDoubleClick,	// Equivalent to OnDoubleClick ()
		OnSelect,	// Equivalent to OnSelect (true or false)
		OnSelectTrue,	// Equivalent to OnSelect (true)
		OnSelectFalse,	// Equivalent to OnSelect (false)
	}

	/// <summary>
	/// Direction allows you to specify whether you want to play the animation forward, reverse, or toggle
	/// based on where it currently is. It's used by functions such as Toggle(), Open(), Close(), etc.
	/// </summary>

	public enum Direction
	{
		/// <summary>
		/// Numeric values are signed so a direction can be multiplied into tween progress.
		/// </summary>
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}

	/// <summary>
	/// Whether you want the animation to gameObject.SetActive(false) the game object when it finishes playing
	/// or disable it after it finishes playing.
	/// </summary>

	public enum DisableCondition
	{
		DisableAfterReverse = -1,	// Disable if the animation finished in the reverse direction
		DoNotDisable = 0,	// Do not disable the game object
		DisableAfterForward = 1,	// Disable if the animation finished in the forward direction
	}

	/// <summary>
	/// Whether or not to enable a game object prior to playing the animation.
	/// </summary>

	public enum EnableCondition
	{
		/// <summary>
		/// Value 0 leaves the object as is; 1 enables it before playing.
		/// </summary>
		DoNothing = 0,	// The game object is enabled if it's disabled, and the direction is made forward
		EnableThenPlay = 1,	// The game object is enabled if it's disabled, and the direction is set to reverse
	}
}
