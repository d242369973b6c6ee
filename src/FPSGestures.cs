/// <summary>
/// The first-person swipe and tap gestures' shared state.
/// </summary>
public static class FPSGestures
{
	/// <summary>
	/// Set while a window or a sequence must not let gestures turn the view or act.
	/// </summary>
	public static bool AreGesturesBlocked;
}
