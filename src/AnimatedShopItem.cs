/*
 * Animates a purchased shop item moving from yStart to yEnd while its dynamic texture fades out,
 * with an optional price shown as a currency or skill-point icon and label. The setters show the
 * price widgets only for positive amounts. StartAnimation stores the range and scales the
 * duration, Update drives position and fade, and StopAnimation hides every widget and unloads the
 * texture.
 */
using UnityEngine;

public class AnimatedShopItem : CachedMonoBehaviour
{
    const int SkillPointsPhase = 2;
    public UISprite CurrencyIcon;
    public UILabel CurrencyLabel;
    public UITexture DynamicTexture;
    CustomInterpolator interpolator;

    bool bAnimating;

    float yStart;
    float yEnd;

    public void SetCurrency(Item.CurrencyTypes currencyType, long price)
    {
        // A zero or negative price hides both widgets, and the text is then left unchanged.
        CurrencyIcon.Visible = price > 0L;
        CurrencyLabel.Visible = price > 0L;

        if (CurrencyIcon.Visible)
        {
            // The icon phase is the integer value of the currency type.
            CurrencyIcon.Phase = (int)currencyType;
            CurrencyLabel.text = price.ToString();
        }
    }

    public void SetSkillPointsCost(int cost)
    {
        CurrencyIcon.Visible = cost > 0;
        CurrencyLabel.Visible = cost > 0;

        if (CurrencyIcon.Visible)
        {
            // Skill points use a fixed phase, separate from the currency phases.
            CurrencyIcon.Phase = SkillPointsPhase;
            CurrencyLabel.text = cost.ToString();
        }
    }

    public void StartAnimation(float yStart, float yEnd, float yOffset)
    {
        this.yStart = yStart;
        this.yEnd = yEnd;

        if (interpolator == null)
        {
            interpolator = new CustomInterpolator(UIAnimationCurves.Instance.ShopPurchaseAnimationCurve, true);
        }

        // The duration grows with the offset relative to the distance: a base of 1 s, yStart 0,
        // yEnd 100 and yOffset 50 give 1.5 s.
        interpolator.Duration = GameSettings.S.UIShopPurchaseAnimationDuration * (1f + yOffset / (yEnd - yStart));

        interpolator.Start();
        bAnimating = true;
    }

    public void StopAnimation()
    {
        if (interpolator != null)
        {
            interpolator.Stop();
        }
        CurrencyIcon.Visible = false;
        CurrencyLabel.Visible = false;
        DynamicTexture.Visible = false;
        // Unloading here releases the texture both when the animation ends and when the object is
        // destroyed.
        UITexturesManager.Unload(DynamicTexture);
        bAnimating = false;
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

            Useful.RepositionY(CachedTransform, yStart + (yEnd - yStart) * value, true);
            // Only the texture fades, and the currency icon and label keep their alpha.
            DynamicTexture.alpha = 1f - value;
        }
        else if (bAnimating)
        {
            StopAnimation();
        }
    }
}
