/// <summary>
/// One line of an item's description: a title, its value and, when compared with another item, the old value.
/// </summary>
public class ItemCharacteristic
{
	public string Title = string.Empty;
	public string Value = string.Empty;
	public string OldValue = string.Empty;

	public ItemCharacteristic()
	{
	}

	public ItemCharacteristic(string title, string value)
	{
		Title = title;
		Value = value;
	}
}
