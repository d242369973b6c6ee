using UnityEngine;

/// <summary>
/// A notice in the HUD's debuffs row: a debuff or buff the player has (with how many of its kind),
/// a mob's clicker sound or a custom indicator. The background's phase tells debuff (0) from buff (1).
/// </summary>
public class UIDebuffButton : UIControl
{
	private const int DebuffPhase = 0;
	private const int BuffPhase = 1;

	public UISprite Background;
	public UITexture DynamicTexture;
	public UILabel CountLabel;

	public float ClickerSoundPeriod;
	public float ClickerSoundStartTime;

	private Debuffs.BaseDebuff debuff;
	private Transform mobController;
	private int count;
	private float alpha = 1f;

	#region Properties
	public override bool Visible
	{
		get
		{
			return base.Visible;
		}
		set
		{
			Background.Visible = value;
			DynamicTexture.Visible = value;
			CountLabel.Visible = value;
			base.Visible = value;
		}
	}

	public Debuffs.BaseDebuff Debuff
	{
		get
		{
			return debuff;
		}
		set
		{
			debuff = value;
			if (debuff != null)
			{
				showIcon("/Debuffs/" + debuff.type, debuff.isBuff ? BuffPhase : DebuffPhase);
			}
		}
	}

	/// <summary>The mob whose clicker sound the notice shows; setting one shows the clicker icon.</summary>
	public Transform MobController
	{
		get
		{
			return mobController;
		}
		set
		{
			mobController = value;
			if (mobController != null)
			{
				SetCustomTexture("ClickerIndicator");
			}
		}
	}

	/// <summary>How many debuffs of the kind; the label shows it from 2 up.</summary>
	public int Count
	{
		get
		{
			return count;
		}
		set
		{
			count = value;
			CountLabel.text = count > 1 ? "x" + count : string.Empty;
		}
	}

	public float Alpha
	{
		get
		{
			return alpha;
		}
		set
		{
			alpha = value;
			Background.alpha = value;
			DynamicTexture.alpha = value;
			CountLabel.alpha = value;
		}
	}
	#endregion

	#region Methods
	/// <summary>Whether the HUD has an icon for the debuff's kind.</summary>
	public static bool IsDebuffSupported(Debuffs.BaseDebuff debuff)
	{
		return debuff.type != Debuffs.DebuffType.NONE && debuff.type != Debuffs.DebuffType.NOTYETIMPLEMENTED && debuff.type != Debuffs.DebuffType.CANCELLER;
	}

	/// <summary>Shows a HUD icon on a debuff background.</summary>
	public void SetCustomTexture(string iconName)
	{
		showIcon("/HUD/" + iconName, DebuffPhase);
	}

	/// <summary>Shows a HUD icon on a buff background.</summary>
	public void SetCustomBuffTexture(string iconName)
	{
		showIcon("/HUD/" + iconName, BuffPhase);
	}

	private void showIcon(string path, int phase)
	{
		Phase = phase;
		Background.Phase = phase;
		UI.LoadDynamicTexture(DynamicTexture, path);
		DynamicTexture.Visible = Visible;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		UITexturesManager.Unload(DynamicTexture);
	}
	#endregion
}
