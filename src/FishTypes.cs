/// <summary>
/// What bites on the fishing rod; WEED is a catch that is no fish.
/// </summary>
public enum FishTypes
{
	SMALL,
	LARGE,
	POISONOUS,
	WEED
}
