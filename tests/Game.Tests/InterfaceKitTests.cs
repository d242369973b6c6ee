/*
 * Exercises the shared UI toolkit without a running game. The constructor builds a root object
 * with UIRoot and UICamera for every test's controls, and Create instantiates a named prefab from
 * the Tests resources folder. The tests cover the windows manager's closing animation and its end
 * callback, and grouped check buttons. They also cover a list that binds a fixed pool of row
 * controls to whichever items are in view, and the clamping of a progress bar.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class InterfaceKitTests : GameTest
	{
		public class FirstWindow : UIWindow { }

		public class SecondWindow : UIWindow { }

		/// <summary>
		/// Each row's UniqueID is also written into the control's label, so assertions can read
		/// which item a pooled control currently shows.
		/// </summary>
		class RowConfigurator : UIListItemConfigurator<UICharacteristic>
		{
			public override void UpdateData(UICharacteristic control, bool bForced)
			{
				base.UpdateData(control, bForced);
				// The cast needs UniqueID to hold a string, and every row added here is given one.
				control.NameLabel.text = (string)UniqueID;
			}
		}

		public InterfaceKitTests()
		{
			GameObject root = new GameObject("UI Root");
			root.AddComponent<UIRoot>();
			root.AddComponent<UICamera>();
		}

		static T Create<T>(string name, Transform parent = null) where T : Component
		{
			// Loads the prefab from "Tests/" plus the name, then renames the instance to that
			// plain name so that lookups and paths can use it.
			GameObject go = Object.Instantiate(Resources.Load<GameObject>("Tests/" + name));
			go.name = name;
			if (parent != null)
				go.transform.SetParent(parent, false);
			return go.GetComponent<T>();
		}

		[Fact]
		public void AnimationsEndCallbackRunsOnceWhenTheClosingAnimationEnds()
		{
			UIWindowsManager.OpenWindow<FirstWindow>(UIWindow.AnimationTypes.NONE);
			UIWindowsManager.OpenWindow<SecondWindow>(UIWindow.AnimationTypes.NONE, null, false);
			int calls = 0;
			// The callback is set only after both windows opened with no animation, so only the
			// closing animation can trigger it.
			UIWindowsManager.OnAnimationsEnd = () => calls++;
			UIWindowsManager.CloseAllWindows(UIWindow.AnimationTypes.FADE_AND_SCALE, true);
			Assert.True(UIWindowsManager.IsAnimating);
			Assert.Equal(0, calls);

			// One simulated second covers the fade-and-scale close. By then the callback has run
			// exactly once and the manager has cleared it back to null.
			Engine.Run(1f);
			Assert.Null(UIWindowsManager.TopWindow);
			Assert.Equal(1, calls);
			Assert.Null(UIWindowsManager.OnAnimationsEnd);
		}

		[Fact]
		public void CheckButtonsOfAGroupActAsRadioButtons()
		{
			Transform group = new GameObject("Group").transform;
			UICheckButton first = Create<UICheckButton>("First", group);
			UICheckButton second = Create<UICheckButton>("Second", group);
			// Group 1 links the two buttons, so checking one unchecks the other. The counter
			// gathers callbacks from both buttons across all three clicks.
			first.Group = second.Group = 1;
			int changes = 0;
			first.onCheckAction = second.onCheckAction = button => changes++;

			UICamera.Click(first.gameObject);
			UICamera.Click(second.gameObject);
			UICamera.Click(second.gameObject);

			Assert.False(first.IsChecked);
			Assert.True(second.IsChecked);
			Assert.Equal(3, changes);
		}

		[Fact]
		public void ListBindsControlsOnlyToTheItemsInView()
		{
			UIListView view = Create<UIListView>("View");
			// Three rows means exactly three pooled controls, however many items the list holds.
			// With no items, the first control is hidden.
			view.Rows = 3;
			UIList<UICharacteristic, RowConfigurator> list = new UIList<UICharacteristic, RowConfigurator>(view);
			Assert.Equal(3, list.ControlsList.size);
			Assert.False(list.ControlsList[0].Visible);
			// While the list is locked, added items are not bound to controls, so item 0 has no
			// cached control until the lock is lifted.
			list.IsLocked = true;
			for (int i = 0; i < 5; i++)
				list.Add(new RowConfigurator { UniqueID = "row" + i });
			Assert.Null(list[0].CachedControl);

			list.IsLocked = false;
			Assert.Equal("row0", list.ControlsList[0].NameLabel.text);
			// The items take indexes 0 to 4, so index 5 yields null.
			Assert.Null(list[5]);

			// With three rows, scrolling to row4 puts row2, row3 and row4 in view. Row0 loses its
			// control, and row4 takes the third pooled control (index 2).
			list.ScrollToItem(list.GetItemByID("row4"));
			Assert.Equal("row2", (string)list.VisibleItemsList[0].UniqueID);
			Assert.Null(list[0].CachedControl);
			Assert.Same(list.ControlsList[2], list[4].CachedControl);
		}

		[Fact]
		public void ProgressBarShowsTheValueWithinItsRangeClamped()
		{
			UICustomProgressBar bar = Create<UICustomProgressBar>("Bar");
			bar.SetProgress(5f, 0f, 10f, false);
			Assert.Equal(0.5f, bar.Bar.fillAmount, 3);
			bar.SetProgress(20f, 0f, 10f, false);
			Assert.Equal(1f, bar.Bar.fillAmount, 3);
		}
	}
}
