using UnityEngine;

/// <summary>
/// A scrolling list of items (configurators) shown in a UIListView. Only the items in view have a
/// control: the list keeps a pool of controls made from the view's ItemPrefab and binds them to the
/// items in view, each configurator filling its control from its data. While locked, changes are
/// only recorded; unlocking shows them.
/// </summary>
public class UIList<TControl, TConfigurator>
	where TControl : UIControl
	where TConfigurator : UIListItemConfigurator<TControl>
{
	public readonly UIListView View;

	/// <summary>The pool of controls, bound or not.</summary>
	public readonly BetterList<TControl> ControlsList = new BetterList<TControl>();

	/// <summary>The items in view, in order, each bound to a control.</summary>
	public readonly BetterList<TConfigurator> VisibleItemsList = new BetterList<TConfigurator>();

	private readonly BetterList<TConfigurator> items = new BetterList<TConfigurator>();
	private float scrollPosition;
	private float savedScrollPosition;
	private bool bLocked;
	private bool bVisible = true;

	/// <summary>
	/// The view's rows of controls are made at once, hidden until bound, so that callers can hook
	/// their callbacks on ControlsList right after making the list.
	/// </summary>
	public UIList(UIListView view)
	{
		View = view;
		View.OnDragged = delta =>
		{
			scrollPosition += delta.y;
			refresh(false);
		};
		addControls(Mathf.Max(1, View.Rows));
		for (int i = 0; i < ControlsList.size; i++)
		{
			ControlsList.buffer[i].Visible = false;
		}
	}

	#region Properties
	public int ItemsCount { get { return items.size; } }

	public float ItemHeight { get { return View.ItemHeight; } }

	/// <summary>The item at the index, or null past the ends.</summary>
	public TConfigurator this[int index]
	{
		get { return index >= 0 && index < items.size ? items.buffer[index] : null; }
	}

	public bool IsLocked
	{
		get
		{
			return bLocked;
		}
		set
		{
			bLocked = value;
			refresh(false);
		}
	}

	public bool Visible
	{
		get
		{
			return bVisible;
		}
		set
		{
			bVisible = value;
			View.Visible = value;
			refresh(false);
		}
	}
	#endregion

	#region Methods
	public void Add(TConfigurator item)
	{
		items.Add(item);
		refresh(false);
	}

	public void Clear()
	{
		items.Clear();
		refresh(false);
	}

	/// <summary>The item whose UniqueID equals id, or null.</summary>
	public TConfigurator GetItemByID(object id)
	{
		for (int i = 0; i < items.size; i++)
		{
			if (Equals(items.buffer[i].UniqueID, id))
				return items.buffer[i];
		}
		return null;
	}

	/// <summary>Redraws the item if it is in view.</summary>
	public void UpdateItem(TConfigurator item, bool bForced = false)
	{
		if (item.CachedControl != null && VisibleItemsList.Contains(item))
		{
			item.UpdateData(item.CachedControl, bForced);
		}
	}

	public void UpdateItems(bool bForced)
	{
		for (int i = 0; i < VisibleItemsList.size; i++)
		{
			TConfigurator item = VisibleItemsList.buffer[i];
			item.UpdateData(item.CachedControl, bForced);
		}
	}

	/// <summary>Lays the list out again (after the view changed size), from the top with bResetScrolling.</summary>
	public void Reinitialize(bool bResetScrolling)
	{
		if (bResetScrolling)
		{
			scrollPosition = 0f;
		}
		refresh(true);
	}

	public void ResetScrolling()
	{
		scrollPosition = 0f;
		refresh(false);
	}

	public void SaveScrollingPosition()
	{
		savedScrollPosition = scrollPosition;
	}

	public void RestoreScrollingPosition()
	{
		scrollPosition = savedScrollPosition;
		refresh(false);
	}

	/// <summary>Scrolls so that the item is the first in view (or as near as the end allows).</summary>
	public void ScrollToItem(TConfigurator item)
	{
		for (int i = 0; i < items.size; i++)
		{
			if (items.buffer[i] == item)
			{
				scrollPosition = i * ItemHeight;
				refresh(false);
				return;
			}
		}
	}

	private void addControls(int count)
	{
		while (ControlsList.size < count)
		{
			GameObject go = Object.Instantiate(View.ItemPrefab);
			go.name = View.ItemPrefab.name + ControlsList.size;
			go.transform.SetParent(View.CachedTransform, false);
			ControlsList.Add(go.GetComponent<TControl>());
		}
	}

	/// <summary>Binds the items in view to controls and places them; nothing while locked.</summary>
	private void refresh(bool bForced)
	{
		if (bLocked)
		{
			return;
		}
		int rows = Mathf.Max(1, View.Rows);
		float maxScroll = Mathf.Max(0, items.size - rows) * ItemHeight;
		scrollPosition = Mathf.Clamp(scrollPosition, 0f, maxScroll);
		int first = ItemHeight > 0f ? Mathf.FloorToInt(scrollPosition / ItemHeight) : 0;
		int count = bVisible ? Mathf.Min(rows, items.size - first) : 0;

		addControls(count);

		for (int i = 0; i < VisibleItemsList.size; i++)
		{
			VisibleItemsList.buffer[i].CachedControl = null;
		}
		VisibleItemsList.Clear();

		for (int i = 0; i < ControlsList.size; i++)
		{
			TControl control = ControlsList.buffer[i];
			if (i >= count)
			{
				control.Visible = false;
				continue;
			}
			TConfigurator item = items.buffer[first + i];
			VisibleItemsList.Add(item);
			Vector3 position = control.CachedTransform.localPosition;
			position.y = scrollPosition - (first + i) * ItemHeight;
			control.CachedTransform.localPosition = position;
			control.Visible = true;
			item.UpdateData(control, bForced);
		}

		if (View.ScrollBar != null)
		{
			View.ScrollBar.SetValue(maxScroll > 0f ? scrollPosition / maxScroll : 0f);
		}
	}
	#endregion
}
