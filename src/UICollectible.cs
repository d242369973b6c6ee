/*
 * Shows one collected item as a sprite icon or dynamically loaded texture with a label. A click
 * runs the assigned callback and, when an item is set, picks a recipe for that item, stores it on
 * the item information window and then opens that window.
 */
using UnityEngine;
using System;

public class UICollectible : UIControl
{
	public UISprite Icon;
    public UITexture DynamicTexture;
	public UILabel Label;
	public Action OnClick;
    public Item CurrentItem;

    /// <summary>
    /// Static, so every instance shares this one list; onClick empties it before each lookup.
    /// </summary>
    private static BetterList<RecipeData> recipesList = new BetterList<RecipeData>();

    public override bool Visible
    {
        set
        {
            // Only a real change toggles the widgets, switches the 2D collider on or off with
            // them, and fires the visibility hook.
            if (bVisible != value)
            {
                bVisible = value;
                if(Icon != null)
                    Icon.Visible = bVisible;
                if (DynamicTexture != null)
                    DynamicTexture.Visible = bVisible;
                Label.Visible = bVisible;
                BoxCollider2D collider = BoxCollision;
                collider.enabled = bVisible;

                onVisibilityChange();
            }
        }
        get
        {
            return bVisible;
        }
    }

    public int ActualDepth
    {
        set
        {
            // DynamicTexture may be absent here, as in the Visible setter.
            if (DynamicTexture != null)
                DynamicTexture.depth = value;
            Label.depth = value;
        }
    }

    protected override void Awake()
	{
		base.Awake();
		// The base Awake sets IsClickable to true, so this line has to come after it to leave the
		// control unclickable.
		IsClickable = false;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
        if (DynamicTexture != null)
        {
            UITexturesManager.Unload(DynamicTexture);
        }
	}

    public override void onClick()
	{
        if(OnClick != null)
            OnClick();

        if (CurrentItem != null)
        {
            // FindRecipes fills the list by reference, so entries left over from an earlier click
            // on any instance are cleared first.
            recipesList.Clear();
            RecipesManager.S.FindRecipes(CurrentItem.ID, null, ref recipesList);

            ItemInfoWindow.CurrentItemRecipe = RecipesManager.S.SelectOptimalRecipe(ref recipesList);
            UI.ShowItemInformationWindow(CurrentItem);
        }
	}
}
