using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The world's jobs (issue 8) after a new story game, as the start plays them.
	/// </summary>
	public class WorldJobTests : GameTest
	{
		public WorldJobTests()
		{
			Engine.LoadScene(Host.Program.FirstScene);
			Engine.Frame();
			Run("click StatesListView/ItemPrefab0", "click LeftButton", "wait 5", "click StoryIntroWindow/ActionButton", "click UIInfoBox/ActionButton", "wait 1");
		}

		static Player player { get { return GameClient.player; } }
		static Transform body { get { return FPSPlayer.Instance.CachedTransform; } }

		static void Press(string key, int frames)
		{
			for (int i = 0; i < frames; i++)
				Run("key " + key);
		}

		/// <summary>A shop's item given to the player, as a pickup or a purchase gives it.</summary>
		static T Give<T>(int id, int amount = 1) where T : Item
		{
			player.Inventory.AddClonedItem(ShopsManager.S.GetAnyShopItem(id), amount);
			List<Item> items = player.Inventory.GetItemsByID(id);
			return (T)items[items.Count - 1];
		}

		/// <summary>Equips a weapon and takes it in hand, as the HUD's weapon selector does.</summary>
		static void Wield(WeaponItem weapon)
		{
			player.InventorySlots.InsertItem(weapon, player.InventorySlots.GetSlotID(weapon.EquipmentType), true);
			player.InventorySlots.SetWeapon(weapon);
			Run("wait 0.5");
		}

		/// <summary>A creature's body in front of the player's eyes.</summary>
		static CharacterDamage Creature(float distance)
		{
			Transform eyes = FPSPlayer.Instance.mainCamTransform;
			GameObject go = new GameObject("Creature");
			go.transform.position = eyes.position + eyes.forward * distance;
			go.AddComponent<BoxCollider>();
			CharacterDamage creature = go.AddComponent<CharacterDamage>();
			creature.ID = 1;
			return creature;
		}

		[Fact]
		public void TheMovementKeysWalkThePlayerOnTheGround()
		{
			Vector3 start = body.position;
			Press("W", 30);
			Press("D", 15);
			Run("wait 1");

			Vector3 walked = body.position - start;
			Assert.InRange(walked.z, 3.5f, 4.1f);
			Assert.InRange(walked.x, 1.6f, 2.1f);
			Assert.InRange(walked.y, -0.05f, 0.05f);
		}

		[Fact]
		public void AKnifeSwingHurtsACreatureAndWearsTheKnife()
		{
			WeaponItem knife = (WeaponItem)player.Inventory.GetItemsByID(101)[0];
			Wield(knife);
			CharacterDamage creature = Creature(1.5f);

			Run("key Mouse0", "wait 1");

			Assert.Equal(75f, creature.hitPoints);
			Assert.True(knife.Durability < 1f);
		}

		[Fact]
		public void APistolReloadsFromItsAmmoAndShootsAFarCreatureDead()
		{
			Wield(Give<WeaponItem>(102));
			Item ammo = Give<Item>(103, 10);
			CharacterDamage creature = Creature(30f);

			for (int i = 0; i < 5; i++)
				Run("key Mouse0", "wait 2.5");

			Assert.True(creature == null);
			Assert.Equal(2, ammo.Amount);
			Assert.Equal(1, player.PlayerStatistics.TotalMobsKilled);
		}
	}
}
