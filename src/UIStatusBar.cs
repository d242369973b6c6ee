/// <summary>
/// The bar over the purgatory and menu screens that shows the player's health and money while it
/// exists (FPSPlayer updates it).
/// </summary>
public class UIStatusBar : CachedMonoBehaviour
{
	public static UIStatusBar Instance;

	public UILabel HealthLabel;
	public UILabel SoftCurrencyLabel;
	public UILabel HardCurrencyLabel;

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		UpdateHealth();
		UpdateSoftCurrency();
		UpdateHardCurrency();
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public void UpdateHealth()
	{
		PlayerData playerData = GameClient.player.PlayerData;
		HealthLabel.text = UnityEngine.Mathf.RoundToInt(playerData.HP) + "/" + UnityEngine.Mathf.RoundToInt(playerData.MaxHP);
	}

	public void UpdateSoftCurrency()
	{
		SoftCurrencyLabel.text = GameClient.player.Account.Gold.ToString();
	}

	public void UpdateHardCurrency()
	{
		HardCurrencyLabel.text = GameClient.player.Account.Crystals.ToString();
	}
}
