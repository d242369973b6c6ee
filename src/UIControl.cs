using UnityEngine;
using System;

/** Base NGUI scene component. Contain common fields and methods */
public class UIControl : UIWidgetContainer, IEventsListener
{
    /// <summary>
    /// Serialized but hidden from the Inspector so the phase and visibility set at runtime persist
    /// with the object.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    protected int curPhase = 0;
    [HideInInspector]
    [SerializeField]
    protected bool bVisible = true;
    
	private BoxCollider boxCollision3D;
	private BoxCollider2D boxCollision;
    private PolygonCollider2D polygonCollision;
    private bool bCheckPolygonCollision = true;
    private IEventsListener dragAndDropEventsListener   = null;
    private bool bBlockedInput                          = false;

    public Action OnClicked;
    public Action OnBecameInvisible;

    public virtual bool IsDisabled { get; set; }
    public virtual bool IsClickable { get; set; }
    public virtual bool Visible
    {
        set
        {
            bVisible = value;

            onVisibilityChange();
        }
        get
        {
            return bVisible;
        }
    }
    
    public virtual int Depth
    {
        get
        {
            return 0;
        }
    }
    
    /** Drag-and-drop listener, if drag isn't allowed it will return that control itself. */
    public IEventsListener DragAndDropEventsListener
    {
        get
        {
            // With no listener assigned, the control handles drag and drop itself, so this getter
            // never returns null.
            if (dragAndDropEventsListener == null)
            {
                dragAndDropEventsListener = this;
            }

            return dragAndDropEventsListener;
        }
        set { dragAndDropEventsListener = value; }
    }
    
    /** Communication event phase set/get method (redefined in derived class, because more info needed). */
    public virtual int Phase
    {
        set
        {
			if(curPhase != value)
			{
                curPhase = value;
			}
        }
        get
        {
            return curPhase;
        }
    }
	
    /** BoxCollider3D component. */
	public BoxCollider BoxCollision3D
    {
		get
		{
			if(boxCollision3D == null)
			{
				boxCollision3D = GetComponent<BoxCollider>();
			}
			return boxCollision3D;
		}
	}
	
    /** BoxCollider2D component. */
	public BoxCollider2D BoxCollision
    {
		get
		{
			if(boxCollision == null)
			{
				boxCollision = GetComponent<BoxCollider2D>();
			}
            return boxCollision;
		}
	}

    /** PolygonCollider2D component. */
    public PolygonCollider2D PolygonCollision
    {
        get
        {
            // If check for polygon collider is not disabled then get it
            if (bCheckPolygonCollision)
            {
                polygonCollision = GetComponent<PolygonCollider2D>();
                bCheckPolygonCollision = false;
            }
            return polygonCollision;
        }
    }

    /** Set/reset input blocking on this control (blocking prevents its interactivity). */
    public bool IsInputBlocked
    {
        set
        {
            // The blocking hook runs only when the value actually changes.
            if(bBlockedInput != value)
            {
                bBlockedInput = value;
                onInputBlockingChanged();
            }
        }
        get
        {
            return bBlockedInput;
        }
    }

    protected virtual void Awake()
    {
        // Registers with UICamera so input events reach this control; OnDestroy removes it again.
        UICamera.RegisterEventListener(CachedGameObject, this);
		// Clickable by default; subclasses that override this must set it after calling
		// base.Awake.
		IsClickable = true;
    }

    protected virtual void OnDestroy()
    {
        UICamera.RemoveEventListener(CachedGameObject);
    }

    protected virtual void onVisibilityChange()
    {
        // Only the transition to hidden is reported; becoming visible raises nothing.
        if (OnBecameInvisible != null && !Visible)
        {
            OnBecameInvisible();
        }
    }

    protected virtual void onInputBlockingChanged()
    { }

    /** Number of labels (accessible with getLabel(index) methods). */
    public virtual int GetLabelsCount()
    {
        return 0;
    }

    /** Use that method to get corresponding phase key by index. For example, string description for
     * each phase (it can be retreived with locale.getphase() method.
     * Return null if there is no phase description or string with description instead.
    */
    public virtual string GetPhaseDescription(int phase)
    {
        return null;
    }

    public virtual void onPress(bool bPressed)
    { }

    public virtual void onClick()
    {
        if (OnClicked != null)
        {
            OnClicked();
        }
    }

    public virtual void onDoubleClick()
    { }

    public virtual void onDrag(GameObject draggedObject, Vector2 delta)
    { }

    /// <summary>
    /// By default a drop here cancels the current drag and drop globally; targets that accept drops
    /// override this.
    /// </summary>
    public virtual void onDrop(GameObject draggedObject)
    {
        // Cancel the event when there are no control that want to drop on it
        UICamera.ProcessGlobalEvent(UICamera.UIEventType.DND_CANCEL, null, null);
    }

    public virtual void onPressUpWhenBlocked()
    { }
}
