/*
 * Plays weapon modifiers and the artifact laboratory through a running story game. Tests give the
 * player artifacts and money, open the laboratory from the inventory, and click its artifact
 * buttons. They read money, crystals and button labels from the Run("show") screen dump. An
 * artifact being activated sits in the player's warehouse. It comes back to the inventory as
 * active once sped up with crystals, or once its activation time has passed and the laboratory is
 * opened again.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// A weapon's modifiers, the artifact laboratory and plasm, from a new story game.
	/// </summary>
	public class LaboratoryJobTests : StoryGameTest
	{
		const int Knife = 101, Silencer = 107, MoonStone = 701;

		/// <summary>
		/// Each call dumps the screen afresh, so assertions see the state after the latest click.
		/// </summary>
		static string Screen() { return Run("show"); }

		/// <summary>The inventory's laboratory button opens the laboratory in its place.</summary>
		static void OpenLaboratory()
		{
			Run("click InventoryButton", "wait 1", "click LaboratoryButton", "wait 1");
		}

		[Fact]
		public void AWeaponsInfoOpensItsModifiersWhichADragInstallsAndTheActionRemoves()
		{
			PickUp(Silencer, 1);
			WeaponItem knife = (WeaponItem)Player.Inventory.GetItemsByID(Knife)[0];
			Run("click InventoryButton", "wait 1");
			Tap(Shown<UIInventoryButton>(b => b.TitleLabel.text, "Knife").InfoButton);
			Run("click ItemInfoWindow/ModifiersButton", "wait 1");
			Assert.Contains("WeaponInfoWindow/TitleLabel: Knife", Screen());
			Assert.Contains("ModifiersListView/ItemPrefab0/ActionButton/Label: Install modifier", Screen());

			// Dragging the silencer's row installs it on the knife and takes it out of the
			// inventory. The row's action then offers removal, which gives the silencer back.
			Run("drag ModifiersListView/ItemPrefab0 50 0");
			Assert.Equal(Silencer, knife.GetModifier(WeaponModifierItem.Types.SILENCER).ID);
			Assert.Null(Player.Inventory.GetItemsByID(Silencer));
			Assert.Contains("ModifiersListView/ItemPrefab0/ActionButton/Label: Remove modifier", Screen());

			Run("click ModifiersListView/ItemPrefab0/ActionButton");
			Assert.Null(knife.GetModifier(WeaponModifierItem.Types.SILENCER));
			Assert.Equal(1, Player.Inventory.GetTotalAmount(Silencer));
			Assert.Contains("ModifiersListView/ItemPrefab0/ActionButton/Label: Install modifier", Screen());
		}

		[Fact]
		public void TheLaboratoryActivatesSpeedsUpAndTransmutesArtifactsForTheirPrices()
		{
			// Two moon stones, 700 money and 50 crystals are enough for an activation, a speed-up
			// and a transmutation.
			Player.PickupArtifact(MoonStone, status => { });
			Player.PickupArtifact(MoonStone, status => { });
			Player.PlayerData.AddMoney(Item.CurrencyTypes.Ingame, 700);
			Player.PlayerData.AddMoney(Item.CurrencyTypes.Real, 50);
			OpenLaboratory();
			Assert.Contains("LaboratoryWindow/MoneyLabel: Money: 700  Crystals: 50", Screen());
			Assert.Contains("ArtifactButtonPrefab#1/ActionButton/Label: Activate for 20 money", Screen());

			// Activating costs 20 money (700 to 680). The stone moves to the warehouse as being
			// activated, leaving one in the inventory.
			Run("click ArtifactButtonPrefab#1/ActionButton");
			ArtifactItem activated = (ArtifactItem)Player.Warehouse.GetItemsByID(MoonStone)[0];
			Assert.Equal(ArtifactItem.States.BEING_ACTIVATED, activated.State);
			Assert.Equal(1, Player.Inventory.GetTotalAmount(MoonStone));
			Assert.Contains("Money: 680  Crystals: 50", Screen());
			Assert.Contains("ArtifactButtonPrefab#2/ActionButton/Label: Speed up for 20 crystals (10 min left)", Screen());

			// Speeding up costs 20 crystals (50 to 30). It empties the warehouse and brings the
			// stone back to the inventory as active, at index 1.
			Run("click ArtifactButtonPrefab#2/ActionButton");
			Assert.Null(Player.Warehouse.GetItemsByID(MoonStone));
			Assert.Equal(ArtifactItem.States.ACTIVE, ((ArtifactItem)Player.Inventory.GetItemsByID(MoonStone)[1]).State);
			Assert.Contains("Money: 680  Crystals: 30", Screen());

			// Selecting both stones offers a transmutation for 40 money. They leave the inventory,
			// and one new stone goes to the warehouse being activated, with 10 stamina; money
			// falls from 680 to 640.
			Run("click ArtifactsGroup/ArtifactButtonPrefab#1", "click ArtifactsGroup/ArtifactButtonPrefab#2");
			Assert.Contains("TransmuteButton/Label: Transmute for 40 money", Screen());
			Run("click TransmuteButton");
			Assert.Null(Player.Inventory.GetItemsByID(MoonStone));
			ArtifactItem transmuted = (ArtifactItem)Player.Warehouse.GetItemsByID(MoonStone)[0];
			Assert.Equal(ArtifactItem.States.BEING_ACTIVATED, transmuted.State);
			Assert.Equal(10f, transmuted.Stats[ArtifactStatName.STAMINA]);
			Assert.Contains("Money: 640  Crystals: 30", Screen());
		}

		[Fact]
		public void TheLaboratoryRefusesWhatThePlayerCannotPayAndAnActivationEndsInItsTime()
		{
			Player.PickupArtifact(MoonStone, status => { });
			OpenLaboratory();
			// With no money the activation is refused, so the stone never reaches the warehouse.
			Run("click ArtifactButtonPrefab/ActionButton");
			Assert.Contains("UIMessageBox/MessageLabel: Not enough money.", Screen());
			Assert.Null(Player.Warehouse.GetItemsByID(MoonStone));

			Run("click UIMessageBox/LeftButton", "wait 1");
			Player.PlayerData.AddMoney(Item.CurrencyTypes.Ingame, 20);
			// With exactly 20 money the first click activates the stone. The second click, a
			// speed-up, fails for lack of crystals.
			Run("click ArtifactButtonPrefab/ActionButton", "click ArtifactButtonPrefab/ActionButton");
			Assert.Contains("UIMessageBox/MessageLabel: Not enough crystals.", Screen());
			ArtifactItem activated = (ArtifactItem)Player.Warehouse.GetItemsByID(MoonStone)[0];

			Run("click UIMessageBox/LeftButton", "click LaboratoryWindow/CloseButton", "wait 1");
			// Moving the activation time one second into the past makes the next laboratory
			// opening complete the activation.
			activated.ActivationTime = DateTime.UtcNow.AddSeconds(-1);
			OpenLaboratory();
			Assert.Null(Player.Warehouse.GetItemsByID(MoonStone));
			Assert.Equal(ArtifactItem.States.ACTIVE, ((ArtifactItem)Player.Inventory.GetItemsByID(MoonStone)[0]).State);
		}

		[Fact]
		public void TheAnomalyFieldsStonesAndPlasmPayForAnActivationAndATransmutation()
		{
			// Moves the player onto each pickup in the field (x above 10, z below -10). ToArray
			// takes a snapshot before collected pickups vanish.
			foreach (PickupObject pickup in UnityEngine.Object.FindObjectsOfType<PickupObject>().Where(p => p.transform.position.x > 10f && p.transform.position.z < -10f).ToArray())
				Run(string.Format(System.Globalization.CultureInfo.InvariantCulture, "move Player {0} 1 {1}", pickup.transform.position.x, pickup.transform.position.z), "wait 1");
			Assert.Equal(3, Player.Inventory.GetTotalAmount(MoonStone));
			int plasm = Player.PlayerData.CurrentPlasm;
			OpenLaboratory();
			Run("click ArtifactsGroup/ArtifactButtonPrefab#1", "click ArtifactsGroup/ArtifactButtonPrefab#2", "click TransmuteButton");
			// With no money, transmuting two of the three stones is refused.
			Assert.Contains("UIMessageBox/MessageLabel: Not enough money.", Screen());

			// Exchanging the plasm for money pays for activating one stone and then transmuting
			// the other two. The money left is the plasm less 20 and 40, and the warehouse ends
			// with two stones.
			Run("click UIMessageBox/LeftButton", "click ArtifactButtonPrefab#1", "click ExchangeForMoneyButton", "click ArtifactButtonPrefab#1/ActionButton");
			Assert.Equal(ArtifactItem.States.BEING_ACTIVATED, ((ArtifactItem)Player.Warehouse.GetItemsByID(MoonStone).Single()).State);
			Run("click ArtifactsGroup/ArtifactButtonPrefab#1", "click ArtifactsGroup/ArtifactButtonPrefab#2", "click TransmuteButton");
			Assert.Null(Player.Inventory.GetItemsByID(MoonStone));
			Assert.Equal(2, Player.Warehouse.GetItemsByID(MoonStone).Count);
			Assert.Contains("Money: " + (plasm - 60) + "  Crystals: 0", Screen());
		}

		[Fact]
		public void PlasmCollectedInTheAnomalyFieldShowsOnTheHUDAndTheLaboratoryExchangesItForMoney()
		{
			// Single requires exactly one loot cache in the field.
			LootPickup cache = UnityEngine.Object.FindObjectsOfType<LootPickup>().Single(p => p.transform.position.x > 10f && p.transform.position.z < -10f);
			Vector3 place = cache.transform.position;
			Run(string.Format("move Player {0} 1 {1}", place.x, place.z), "wait 1");
			int plasm = Player.PlayerData.CurrentPlasm;
			// The cache yields between 60 and 80 plasm. Exchanging it all pays that much money,
			// leaves zero plasm, and relabels the button.
			Assert.InRange(plasm, 60, 80);
			Assert.Contains("HUD/PlasmaAmountLabel: Plasma " + plasm, Screen());

			OpenLaboratory();
			Run("click ExchangeForMoneyButton");
			Assert.Equal(0, Player.PlayerData.CurrentPlasm);
			Assert.Contains("Money: " + plasm + "  Crystals: 0", Screen());
			Assert.Contains("ExchangeForMoneyButton/Label: Exchange 0 plasma for money", Screen());
		}
	}
}
