using UnityEngine;

namespace XUtility
{
    /// <summary>
    /// The player's input as the game polls it. A tap is a click (mouse button 0, which is also
    /// the first touch on a phone) or, off a touch screen, the Space key. A swipe is an arrow key.
    /// The boost button of the Fight screen latches speedupStart/speedupEnd and steers through
    /// TouchDeltaPosition.
    /// </summary>
    public static class XInput
    {
        /// <summary>
        /// Whether only touches count (a phone); when false the keyboard plays too. Launcher
        /// clears it.
        /// </summary>
        public static bool IsTouch;

        /// <summary>
        /// Set while the pointer is over a screen widget: taps then do not reach the game.
        /// </summary>
        public static bool OnGUI;

        /// <summary>
        /// Set by the Fight screen while a dodge prompt waits for a swipe.
        /// </summary>
        public static bool UseTouchDelta;

        /// <summary>
        /// Vertical drag of the boost button this frame; float.MaxValue when there is none.
        /// </summary>
        public static float TouchDeltaPosition = float.MaxValue;

        public static bool speedupStart;
        public static bool speedupEnd;

        /// <summary>
        /// Screen position of the pointer.
        /// </summary>
        public static Vector3 TouchPosition
        {
            get { return Input.mousePosition; }
        }

        /// <summary>
        /// The swipe made this frame: one unit towards the arrow key pressed, else zero.
        /// </summary>
        public static Vector2 DeltaPosition
        {
            get
            {
                if (Input.GetKeyDown(KeyCode.UpArrow))
                {
                    return new Vector2(0, 1);
                }
                if (Input.GetKeyDown(KeyCode.DownArrow))
                {
                    return new Vector2(0, -1);
                }
                if (Input.GetKeyDown(KeyCode.LeftArrow))
                {
                    return new Vector2(-1, 0);
                }
                if (Input.GetKeyDown(KeyCode.RightArrow))
                {
                    return new Vector2(1, 0);
                }
                return Vector2.zero;
            }
        }

        public static bool Jump()
        {
            return Tap();
        }

        /// <summary>
        /// The same tap: while boosting it lifts the player instead of jumping.
        /// </summary>
        public static bool SmallJump()
        {
            return Tap();
        }

        /// <summary>
        /// A tap at a point of the screen (TouchPosition), as the battle's jets need.
        /// </summary>
        public static bool PressDown()
        {
            return !OnGUI && Input.GetKeyDown(KeyCode.Mouse0);
        }

        public static bool SpeedupStart()
        {
            bool value = speedupStart;
            speedupStart = false;
            return value;
        }

        public static bool SpeedupEnd()
        {
            bool value = speedupEnd;
            speedupEnd = false;
            return value;
        }

        private static bool Tap()
        {
            return !OnGUI && (Input.GetKeyDown(KeyCode.Mouse0) || (!IsTouch && Input.GetKeyDown(KeyCode.Space)));
        }
    }
}
