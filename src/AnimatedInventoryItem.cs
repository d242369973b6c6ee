/*
 * Animates an inventory item rising from its starting local Y toward the local Y of
 * AnimationEndPosition while its icon and both labels fade out. StartAnimation sets the label
 * texts, resets alpha and starts a curve-driven interpolator that is created once and then reused.
 * Update moves and fades the item each frame until the interpolator ends, then calls StopAnimation
 * to hide it.
 */
using UnityEngine;

public class AnimatedInventoryItem : CachedMonoBehaviour
{
    public UISprite Icon;
    public UILabel PrefixLabel;
    public UILabel PostfixLabel;
    public Transform AnimationEndPosition;
    CustomInterpolator interpolator;
    bool bAnimating;
    float yStart;
    /// <summary>
    /// Starts true, so the setter treats the widgets as visible until a change is pushed to them.
    /// </summary>
    bool bVisible = true;
    public bool Visible
    {
        get
        {
            return bVisible;
        }
        set
        {
            if (bVisible != value)
            {
                bVisible = value;
                Icon.Visible = bVisible;
                PrefixLabel.Visible = bVisible;
                PostfixLabel.Visible = bVisible;
            }
        }
    }

    public void StartAnimation(string prefix, string postfix)
    {
        // Stopping first lets a restart in mid-animation cancel the running interpolator before
        // its state is reset.
        StopAnimation();

        PrefixLabel.text = prefix;
        PostfixLabel.text = postfix;

        Icon.alpha = 1f;
        PrefixLabel.alpha = 1f;
        PostfixLabel.alpha = 1f;

        if (interpolator == null)
        {
            interpolator = new CustomInterpolator(UIAnimationCurves.Instance.ShopPurchaseAnimationCurve, true);
        }

        // Duration is read on every start, so a changed setting applies to the next animation.
        interpolator.Duration = GameSettings.S.UIInventoryExchangeAnimationDuration;

        interpolator.Start();

        Visible = true;
        bAnimating = true;
    }

    public void StopAnimation()
    {
        if (interpolator != null)
        {
            interpolator.Stop();
        }
        Visible = false;
        bAnimating = false;
    }


    void Awake()
    {
        // Captured once, so every animation starts from this Y, not from where the previous one
        // ended.
        yStart = CachedTransform.localPosition.y;
    }

    void OnDestroy()
    {
        StopAnimation();
    }

    void Update()
    {
        if (!bAnimating)
        {
            return;
        }

        if (interpolator.IsActive)
        {
            float value = interpolator.GetValue(0f);

            // With yStart 0, end Y 50 and value 0.4, the item sits at Y 20 and its alpha is 0.6.
            Useful.RepositionY(CachedTransform, yStart + (AnimationEndPosition.localPosition.y - yStart) * value, true);
            Icon.alpha = 1f - value;
            PrefixLabel.alpha = 1f - value;
            PostfixLabel.alpha = 1f - value;
        }
        else if (bAnimating)
        {
            // Once the interpolator finishes, the item is hidden and Update returns early until
            // the next start.
            StopAnimation();
        }
    }

}
