/*
 * Shows a single arrow texture beside one HUD control chosen by a quest task's element type, and
 * the static Instance and linkedControl allow only one such highlight at a time. AddToScene
 * destroys any previous highlight, finds the control, and creates the arrow under the control's
 * parent. It then offsets and rotates the arrow to the requested side and hooks the control's
 * click and visibility events. The arrow goes away on a click, on the control hiding, when an
 * optional timeout passes, or on RemoveFromScene. In each case onSelfDestruct unhooks the events,
 * unloads the texture and clears Instance.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIHilight : CachedMonoBehaviour {
	
	public static UIHilight Instance { get; private set; }
	/// <summary>
	/// Static, like Instance, so it describes the one live highlight. AddToScene sets it, and
	/// onSelfDestruct unhooks and clears it.
	/// </summary>
	private static UIControl linkedControl = null;
	
	public UITexture DynamicTexture;
	public float AdditionalOffset;
	
	/// <summary>
	/// The Time.time at which Update removes the highlight; 0 means there is no timeout.
	/// </summary>
	private float deathTime;
	
	[SerializeField][HideInInspector]
	public float TextureScaleFactor = -1.0f;
	private Vector2 defaultDynamicTextureSize = Vector2.zero;
	
	[HideInInspector][SerializeField]
	public QuestTaskDescriptor.UIHilightedElementTypes HilightedElementType;
	
	public static bool AddToScene( QuestTaskDescriptor.UIHilightedElementTypes hilightedElementType, QuestTaskDescriptor.UIHilightTypes hilightType, int targetID, float timeout ) {
		
		bool linkControlToTop = false;
		
		if( Instance != null ) {
			GameObject oldGo = Instance.CachedGameObject;
			Instance.onSelfDestruct();
			// onSelfDestruct first unhooks the old control and clears Instance. DestroyImmediate
			// then runs the old object's OnDestroy right away, before Instance is reassigned
			// below.
			DestroyImmediate( oldGo );
		}
		
		// Reset so that an unmatched type, or a control that is missing or hidden, reaches the
		// null check and returns false.
		linkedControl = null;
		
		switch( hilightedElementType ) {
			
			case QuestTaskDescriptor.UIHilightedElementTypes.HUD_FIRE_BUTTON:
				if( HUD.Instance != null && HUD.Instance.FireButton.Visible ) {
					linkedControl = HUD.Instance.FireButton;
				}
				break;
				
			case QuestTaskDescriptor.UIHilightedElementTypes.HUD_FIRST_BELT_SLOT:
				if( HUD.Instance != null ) {
					UIBeltButton beltButton = HUD.Instance.GetSlotButton( 0 );
					if( beltButton != null && beltButton.Visible ) {
						linkedControl = beltButton;
					}
				}
				break;
				
			case QuestTaskDescriptor.UIHilightedElementTypes.HUD_FIRST_CRAFT_SHORTCUT:
				if( HUD.Instance != null ) {					
					UICustomButton craftButton = HUD.Instance.GetFirstVisbileShortcutButton();
					if( craftButton != null ) {
						linkedControl = craftButton;
					}
				}
				break;
				
			case QuestTaskDescriptor.UIHilightedElementTypes.HUD_FIRST_FILLED_BELT_SLOT:
				if( HUD.Instance != null ) {
					UIBeltButton beltButton = HUD.Instance.GetFirstFilledSlotButton();
					if( beltButton != null ) {
						linkedControl = beltButton;
					}
				}
				break;
			
			case QuestTaskDescriptor.UIHilightedElementTypes.HUD_FIRST_CAMPFIRE_FUEL_BUTTON:
				if( HUD.Instance != null ) {
					UICustomButton fuelButton = HUD.Instance.GetFirstVisbileCampfireFuelButton();
					if( fuelButton != null ) {
						linkedControl = fuelButton;
					}
				}
				break;
			
			case QuestTaskDescriptor.UIHilightedElementTypes.HUD_INVENTORY_BUTTON:
				if( HUD.Instance != null && HUD.Instance.InventoryButton.Visible ) {
					linkedControl = HUD.Instance.InventoryButton;
				}
				break;
				
			case QuestTaskDescriptor.UIHilightedElementTypes.HUD_QUEST_SELECTOR:
				if( HUD.Instance != null && HUD.Instance.ActiveTaskCheckButton.Visible ) {
					linkedControl = HUD.Instance.ActiveTaskCheckButton;
				}
				break;
				
			case QuestTaskDescriptor.UIHilightedElementTypes.HUD_RECIPES_BUTTON:
				if( HUD.Instance != null && HUD.Instance.StoreButton.Visible ) {
					linkedControl = HUD.Instance.StoreButton;
					// Only the recipes, settings and tasks buttons ask for the arrow's panel to be
					// drawn above the control's panel.
					linkControlToTop = true;
				}
				break;
				
			case QuestTaskDescriptor.UIHilightedElementTypes.HUD_SETTINGS_BUTTON:
				if( HUD.Instance != null && HUD.Instance.SettingsButton.Visible ) {
					linkedControl = HUD.Instance.SettingsButton;
					linkControlToTop = true;
				}
				break;
				
			case QuestTaskDescriptor.UIHilightedElementTypes.HUD_TARGET_BELT_SLOT:
				if( HUD.Instance != null ) {
					UICustomButton beltButton = HUD.Instance.GetSpecificSlotButton( targetID );
					if( beltButton != null ) {
						linkedControl = beltButton;
					}
				}
				break;
				
			case QuestTaskDescriptor.UIHilightedElementTypes.HUD_TASKS_BUTTON:
				if( HUD.Instance != null && HUD.Instance.GlobalTasksButton.Visible ) {
					linkedControl = HUD.Instance.GlobalTasksButton;
					linkControlToTop = true;	
				}
				break;
			
			case QuestTaskDescriptor.UIHilightedElementTypes.HUD_THROW_BUTTON:
				if( HUD.Instance != null && HUD.Instance.ThrowableButtons[0].Visible ) {
					linkedControl = HUD.Instance.ThrowableButtons[0];
				}
				break;
		}
		
		if( linkedControl == null ) {
			Debug.LogError( "Can't hilight UI element " + hilightedElementType + ", because it is not available!" );
			return false;
		}

		// Parenting to the control's parent puts the arrow in the same local space as the control,
		// so the control's localPosition can be used directly.
		Instance = UI.AddUIObject<UIHilight>( UICamera.list[0].CachedGameObject, "UI/Global/UIHilight" );
		Instance.CachedTransform.parent = linkedControl.CachedTransform.parent;

		Instance.HilightedElementType = hilightedElementType;

		// The offsets are the control's full width and height. They come from its 2D collider size
		// or, without a collider, from the sprite GetSprite(0) returns times the local scale, and
		// they stay 0 otherwise. Halving them below reaches the control's edge.
		BoxCollider2D boxCollider2D = linkedControl.BoxCollision;
		float hilightOffsetX = 0.0f;
		float hilightOffsetY = 0.0f;

		if( boxCollider2D != null ) {
		
			hilightOffsetX = boxCollider2D.size.x;
			hilightOffsetY = boxCollider2D.size.y;						
		} else {

			UICustomButton uiCustomButton = linkedControl as UICustomButton;
			
			if( uiCustomButton != null ) {
				
				UISprite sprite = uiCustomButton.GetSprite( 0 );

				hilightOffsetX = sprite.width * linkedControl.CachedTransform.localScale.x;
				hilightOffsetY = sprite.height * linkedControl.CachedTransform.localScale.y;				
			}
		}

		Vector2 textureSize = new Vector2( Instance.DynamicTexture.width, Instance.DynamicTexture.height );

		float posX = linkedControl.CachedTransform.localPosition.x;
		float posY = linkedControl.CachedTransform.localPosition.y;
		float rotZ = 0.0f;
		
		// Moves the arrow past the control's edge by half the control, half the texture and
		// AdditionalOffset. For BOTTOM, with a control 80 high, a texture 40 high and an offset of
		// 10, posY drops by 40 + 20 + 10 = 70. Unlisted types leave the arrow centred with no
		// rotation.
		switch( hilightType ) {
		
			case QuestTaskDescriptor.UIHilightTypes.BOTTOM:
			
				posY -= hilightOffsetY * 0.5f + textureSize.y * 0.5f + Instance.AdditionalOffset;
				
				// TOP and BOTTOM clear the depth request, so the panel depth is raised only for
				// LEFT, RIGHT or unlisted placements.
				linkControlToTop = false;
				
				break;

			case QuestTaskDescriptor.UIHilightTypes.LEFT:
			
				posX -= hilightOffsetX * 0.5f + textureSize.x * 0.5f + Instance.AdditionalOffset;
				rotZ = -90.0f;
			
				break;

			case QuestTaskDescriptor.UIHilightTypes.RIGHT:
			
				posX += hilightOffsetX * 0.5f + textureSize.x * 0.5f + Instance.AdditionalOffset;
				rotZ = 90.0f;
			
				break;

			case QuestTaskDescriptor.UIHilightTypes.TOP:
			
				posY += hilightOffsetY * 0.5f + textureSize.y * 0.5f + Instance.AdditionalOffset;
				
				linkControlToTop = false;
				
				rotZ = 180.0f;
			
				break;
		}

		if( linkControlToTop ) {
			
			UIWidget uiWidget = linkedControl.GetComponentInChildren<UIWidget>();
			
			if( uiWidget != null && uiWidget.panel != null ) {
				
				UIPanel uiPanel = Instance.GetComponent<UIPanel>();
				// Set one above the panel of the first UIWidget found on the control or its
				// children, so the arrow draws over it.
				uiPanel.depth = uiWidget.panel.depth + 1;
			} else {
				
				Debug.LogWarning( "Failed to calculate UI highlight depth" );
			}
		}

		Useful.RepositionXY( Instance.CachedTransform, posX, posY, true );
		Useful.SetRotationZ( Instance.CachedTransform, rotZ );
		
		linkedControl.OnClicked += Instance.onLinkedControlClick;
		linkedControl.OnBecameInvisible += Instance.onLinkedControlBecameInvisible;

		// A timeout of 0 or less leaves deathTime at 0, so the highlight stays until the control
		// is clicked or hidden, or RemoveFromScene is called.
		if( timeout > 0 ) {
			Instance.deathTime = Time.time + timeout;
		}
		
		return true;
	}
	
	/// <summary>
	/// Does nothing when no highlight exists. onSelfDestruct clears Instance at once, while Destroy
	/// takes effect only at the end of the frame.
	/// </summary>
	public static void RemoveFromScene() {
		
		if( Instance != null ) {
			
			GameObject go = Instance.CachedGameObject;
			
			Instance.onSelfDestruct();
			
			Destroy( go );
		}
	}
	
	private void onLinkedControlClick() {
		RemoveFromScene();
	}
	
	private void onLinkedControlBecameInvisible() {
		RemoveFromScene();
	}
	
	private void Awake() {

		UI.LoadDynamicTexture( DynamicTexture, "/HUD/HilightArrow" );
		// Captured after the load so it holds the loaded texture size that TextureScaleFactor
		// multiplies.
		defaultDynamicTextureSize = new Vector2( DynamicTexture.width, DynamicTexture.height );
	}
	
	private void Update() {
	
		if( deathTime != 0.0f && Time.time >= deathTime ) {
			deathTime = 0.0f;
			
			RemoveFromScene();
		}
		
		if( TextureScaleFactor != -1.0f ) {
			
			DynamicTexture.width = Mathf.RoundToInt( defaultDynamicTextureSize.x * TextureScaleFactor );
			DynamicTexture.height = Mathf.RoundToInt( defaultDynamicTextureSize.y * TextureScaleFactor );
		}
	}
	
	private void OnDestroy() {
		// Also covers destruction that does not go through RemoveFromScene, such as unloading the
		// scene.
		onSelfDestruct();
	}
	
	private void onSelfDestruct() {
		
		if( linkedControl != null ) {
			linkedControl.OnClicked -= Instance.onLinkedControlClick;
			linkedControl.OnBecameInvisible -= Instance.onLinkedControlBecameInvisible;
		
			linkedControl = null;
		}
		
		UITexturesManager.Unload( DynamicTexture );
		
		Instance = null;
	}
}
