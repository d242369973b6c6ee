using System.Linq;
using UnityEngine;

namespace Game.Tests
{
	/// <summary>Tests that start from a new story game, as a new user does, with the intro and its info box dismissed.</summary>
	public abstract class StoryGameTest : GameTest
	{
		protected StoryGameTest()
		{
			Engine.LoadScene(Host.Program.FirstScene);
			Engine.Frame();
			Run("click StatesListView/ItemPrefab0", "click LeftButton", "wait 5",
				"click StoryIntroWindow/ActionButton", "wait 1", "click UIInfoBox/ActionButton", "wait 1");
		}

		protected static Player Player { get { return GameClient.player; } }

		/// <summary>An amount of a shop item or artifact, picked up as a pickup in the world gives it, and equipped if it can be.</summary>
		protected static Item PickUp(int itemID, int amount)
		{
			Item item = (ShopsManager.S.GetAnyShopItem(itemID) ?? ArtifactsDescriptions.S.GetItemByID(itemID)).Clone();
			item.Amount = amount;
			Player.PickUpItem(item, -1);
			FPSPlayer.Instance.OnItemPickup(item, amount, false);
			Item picked = Player.Inventory.GetItemsByID(itemID).Last();
			Player.AutoEquipItem(picked);
			return picked;
		}

		/// <summary>A tap on a control that the start's paths cannot name alone (rows made from one prefab), then a frame.</summary>
		protected static void Tap(Component control)
		{
			UICamera.Click(control.gameObject);
			Engine.Frame();
		}

		/// <summary>The shown control of type T whose label of the given field reads the text.</summary>
		protected static T Shown<T>(System.Func<T, string> label, string text) where T : Component
		{
			return Engine.AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).First(c => label(c) == text);
		}
	}
}
