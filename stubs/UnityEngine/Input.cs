// Stands in for the Unity engine's Input (for running the game's scripts here). There is no mouse
// or touch screen on this machine: the host sets the pointer (usually through
// EventSystems.PointerInput), and a button's down and up states last the one frame that follows.
namespace UnityEngine
{
    public struct Touch
    {
        public Vector2 position;
    }

    public static class Input
    {
        static bool pressed, pressedThisFrame, releasedThisFrame;

        static Input()
        {
            Engine.frameEnded += EndFrame;
        }

        public static Vector3 mousePosition { get; private set; }

        /// <summary>The host's part: the object the host says lies under the pointer. 2D ray
        /// hits and the EventSystem's raycasts report it.</summary>
        public static GameObject objectUnderPointer { get; set; }

        /// <summary>The host's part: moves the mouse and sets its (left) button.</summary>
        public static void SetMouse(Vector3 position, bool down)
        {
            mousePosition = position;
            if (down && !pressed) pressedThisFrame = true;
            if (!down && pressed) releasedThisFrame = true;
            pressed = down;
        }

        // Called by the engine after each frame: a press or release is seen for one frame.
        static void EndFrame()
        {
            pressedThisFrame = false;
            releasedThisFrame = false;
        }

        public static bool GetMouseButton(int button) { return button == 0 && pressed; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && pressedThisFrame; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && releasedThisFrame; }

        // No touch screen: no touches, and asking for one fails as in the engine.
        public static int touchCount { get { return 0; } }

        public static Touch GetTouch(int index) { throw new System.ArgumentException("Index out of bounds."); }

        // No wheel or joystick here: every axis rests at 0.
        public static float GetAxis(string axisName) { return 0f; }
    }
}
