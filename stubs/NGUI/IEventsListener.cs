// Stand-in for the game's own addition to NGUI: what UICamera calls on a control registered for an object's input.
using UnityEngine;

/// <summary>
/// The game's own addition to NGUI: a receiver of one object's input, registered with
/// UICamera.RegisterEventListener. The game's UIControl implements it.
/// </summary>
public interface IEventsListener
{
	/// <summary>True while the control ignores input: presses and clicks are not delivered, a release is (onPressUpWhenBlocked).</summary>
	bool IsInputBlocked { get; }

	void onPress(bool bPressed);

	void onClick();

	void onDoubleClick();

	void onDrag(GameObject draggedObject, Vector2 delta);

	void onDrop(GameObject draggedObject);

	/// <summary>The release of a press on a control whose input is blocked.</summary>
	void onPressUpWhenBlocked();
}
