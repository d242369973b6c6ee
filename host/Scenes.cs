using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// The scene table: for each scene name the code loads, the root objects that scene holds.
	/// Only what the code needs; no art.
	/// </summary>
	public static class Scenes
	{
		/// <summary>The layer of the ground that the game's downward rays look for.</summary>
		const int GroundLayer = 10;
		/// <summary>The player's layer, which the game's triggers test.</summary>
		const int PlayerLayer = 11;
		/// <summary>Water, which the player's downward rays tell from the ground.</summary>
		const int WaterLayer = 4;
		/// <summary>The creatures' layer, which turrets and explosions look for.</summary>
		const int CreatureLayer = 13;
		/// <summary>The world objects' layer (crates, barrels), which explosions look for.</summary>
		const int ObjectLayer = 19;

		public static void Register()
		{
			Resources.RegisterLayout("UI/Global/HUD", HUDLayout);
			Resources.RegisterLayout("UI/Windows/InventoryWindow", InventoryLayout);
			foreach (ShopData shop in ShopsManager.S.ShopsMap.Values)
			{
				for (int i = 0; i < shop.ItemsList.size; i++)
				{
					if (shop.ItemsList[i].PrefabName.StartsWith("Constructions/"))
						Resources.RegisterLayout(shop.ItemsList[i].PrefabName, ConstructionLayout);
				}
			}
			// Pickups as the spawners and loot drops load them ("Pickups/" + the item's prefab name).
			foreach (ShopData shop in ShopsManager.S.ShopsMap.Values)
			{
				for (int i = 0; i < shop.ItemsList.size; i++)
					Resources.RegisterPrefab("Pickups/" + shop.ItemsList[i].PrefabName, prefab => PickupLayout<PickupObject>(prefab));
			}
			foreach (ArtifactItem artifact in ArtifactsDescriptions.S.ArtifactsMap.Values)
				Resources.RegisterPrefab("Pickups/" + artifact.PrefabName, prefab => PickupLayout<ArtifactPickup>(prefab));
			Resources.RegisterPrefab("Pickups/LootBag", prefab => PickupLayout<LootPickup>(prefab));
			Resources.RegisterPrefab("Pickups/PlayerBag", PlayerBagLayout);
			Resources.RegisterPrefab("Throwables/Grenade", GrenadeLayout);
			Resources.RegisterPrefab("Props/Crate", prefab => PropLayout(prefab).AddComponent<BreakableObject>());
			Resources.RegisterPrefab("Props/Barrel", prefab => PropLayout(prefab).AddComponent<ExplosiveObject>());
			foreach (MonstersDescriptions.Monster monster in MonstersDescriptions.S.Descriptions.Values)
				Resources.RegisterPrefab(monster.PrefabName, MonsterLayout);
			Engine.RegisterScene(Program.FirstScene, BuildStart);
			Engine.RegisterScene(GameClient.PURGATORY_SCENE, BuildPurgatory);
			foreach (MapDescription map in MapsDescriptions.S.Descriptions.Values)
			{
				if (map.SceneName.Length > 0)
					Engine.RegisterScene(map.SceneName, map.Mode == GameModes.STORY ? BuildStoryMap : BuildMap);
			}
		}

		/// <summary>
		/// The HUD's buttons that the code reaches by index: the current quest, throwable and
		/// weapon buttons (index 0) of its selectors.
		/// </summary>
		static void HUDLayout(GameObject prefab)
		{
			HUD hud = prefab.GetComponent<HUD>();
			hud.QuestButtons = new[] { (UIQuestButton)Engine.AddLayoutChild(prefab, "QuestButton", typeof(UIQuestButton)) };
			hud.ThrowableButtons = new[] { (UIThrowableButton)Engine.AddLayoutChild(prefab, "ThrowableButton", typeof(UIThrowableButton)) };
			hud.WeaponButtons = new[] { (UIWeaponButton)Engine.AddLayoutChild(prefab, "WeaponButton", typeof(UIWeaponButton)) };
		}

		/// <summary>The inventory window's equipment slots, each for its kind of item and slot, and the belt's slots.</summary>
		static void InventoryLayout(GameObject prefab)
		{
			List<UISlotButton> slots = new List<UISlotButton>();
			Action<string, Item.EquipmentTypes, InventorySlots.ItemSlotsEquipmentIndex> add = (name, type, slot) =>
			{
				UISlotButton button = (UISlotButton)Engine.AddLayoutChild(prefab, name, typeof(UISlotButton));
				button.EquipmentType = type;
				button.SlotID = (int)slot;
				button.ShowAmount = type == Item.EquipmentTypes.BELT_ITEM;
				slots.Add(button);
			};
			add("HelmetSlot", Item.EquipmentTypes.HELMET, InventorySlots.ItemSlotsEquipmentIndex.HELMET);
			add("VestSlot", Item.EquipmentTypes.VEST, InventorySlots.ItemSlotsEquipmentIndex.VEST);
			add("BootsSlot", Item.EquipmentTypes.BOOTS, InventorySlots.ItemSlotsEquipmentIndex.BOOTS);
			add("BackpackSlot", Item.EquipmentTypes.BACKPACK, InventorySlots.ItemSlotsEquipmentIndex.BACKPACK);
			add("HeavyWeaponSlot", Item.EquipmentTypes.HEAVY_WEAPON, InventorySlots.ItemSlotsEquipmentIndex.HEAVY_WEAPON);
			add("LightWeaponSlot", Item.EquipmentTypes.LIGHT_WEAPON, InventorySlots.ItemSlotsEquipmentIndex.LIGHT_WEAPON);
			add("KnifeSlot", Item.EquipmentTypes.KNIFE, InventorySlots.ItemSlotsEquipmentIndex.KNIFE);
			add("FarmingToolsSlot", Item.EquipmentTypes.FARMING_TOOLS, InventorySlots.ItemSlotsEquipmentIndex.FARMING_TOOLS);
			add("AnomalyDetectorSlot", Item.EquipmentTypes.ANOMALY_DETECTOR, InventorySlots.ItemSlotsEquipmentIndex.ANOMALY_DETECTOR);
			add("PlasmaCollectorSlot", Item.EquipmentTypes.PLASMA_COLLECTOR, InventorySlots.ItemSlotsEquipmentIndex.PLASMA_COLLECTOR);
			add("ArtifactSlot", Item.EquipmentTypes.ARTIFACT, InventorySlots.ItemSlotsEquipmentIndex.ARTIFACT_1);
			for (int i = 0; i < 7; i++)
				add("BeltSlot" + (i + 1), Item.EquipmentTypes.BELT_ITEM, InventorySlots.ItemSlotsEquipmentIndex.BELT_ITEM_1 + i);
			prefab.GetComponent<InventoryWindow>().SlotButtons = slots.ToArray();
		}

		/// <summary>A construction: the area around it where the player stands at it (its trigger).</summary>
		static void ConstructionLayout(GameObject prefab)
		{
			BoxCollider area = prefab.AddComponent<BoxCollider>();
			area.isTrigger = true;
			area.center = new Vector3(0f, 1f, 0f);
			area.size = new Vector3(4f, 2f, 4f);
		}

		/// <summary>An item lying on the ground: its small body and its pickup.</summary>
		static void PickupLayout<T>(GameObject prefab) where T : PickupObject
		{
			prefab.AddComponent<CapsuleCollider>().radius = 0.2f;
			prefab.AddComponent<T>();
		}

		/// <summary>The bag of a dead player's items: the area that gives them back when the player walks in.</summary>
		static void PlayerBagLayout(GameObject prefab)
		{
			prefab.AddComponent<BoxCollider>().isTrigger = true;
			prefab.AddComponent<PlayerBag>();
		}

		/// <summary>A thrown grenade: its body and sound, and the flight that ends in its blast.</summary>
		static void GrenadeLayout(GameObject prefab)
		{
			prefab.AddComponent<MeshRenderer>();
			prefab.AddComponent<AudioSource>();
			prefab.AddComponent<Throwable>().Type = Throwable.Types.GRENADE;
		}

		/// <summary>A world object that weapons and blasts reach: a solid box on the objects' layer.</summary>
		static GameObject PropLayout(GameObject prefab)
		{
			prefab.layer = ObjectLayer;
			prefab.AddComponent<BoxCollider>().center = new Vector3(0f, 0.5f, 0f);
			return prefab;
		}

		/// <summary>
		/// A creature: its body on the creatures' layer, hit points, strike, walk and sight (BetterAI
		/// calm, uneasy, searching and biting), and its animation clips.
		/// </summary>
		static void MonsterLayout(GameObject prefab)
		{
			prefab.layer = CreatureLayer;
			CharacterController body = prefab.AddComponent<CharacterController>();
			body.center = new Vector3(0f, 0.6f, 0f);
			body.height = 1.2f;
			prefab.AddComponent<AudioSource>();
			prefab.AddComponent<Animator>();
			prefab.AddComponent<NavMeshAgent>();
			prefab.AddComponent<CharacterDamage>().hitPoints = 60f;
			prefab.AddComponent<NPCAttack>();
			BetterAI ai = prefab.AddComponent<BetterAI>();
			ai.UsedStates.AddRange(new[] { AIHelpers.AIStateType.Wandering, AIHelpers.AIStateType.Unrest, AIHelpers.AIStateType.Searching, AIHelpers.AIStateType.MeleeAttacking });
			ai.HasDeathAnim = true;
			ai.VisionProperties.eyeHeight = 1f;
			prefab.AddComponent<MobAnimation>();
		}

		/// <summary>
		/// The interface's root: UIRoot with the camera that delivers the taps (UICamera.list[0]).
		/// </summary>
		static GameObject BuildInterface()
		{
			GameObject root = new GameObject("UI Root");
			root.AddComponent<UIRoot>();
			Camera camera = AddCamera("Camera", root.transform);
			camera.orthographic = true;
			camera.gameObject.AddComponent<UICamera>();
			return root;
		}

		static Camera AddCamera(string name, Transform parent)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent, false);
			return go.AddComponent<Camera>();
		}

		/// <summary>
		/// The first scene, and the menu's: the interface and the GameLauncher, which starts the
		/// game once and puts the menu on the interface each time the scene loads.
		/// </summary>
		static void BuildStart()
		{
			BuildInterface();
			new GameObject("GameLauncher").AddComponent<GameLauncher>();
		}

		/// <summary>Where the dead spend their skill points: the interface and its screen.</summary>
		static void BuildPurgatory()
		{
			GameObject root = BuildInterface();
			UIPurgatory purgatory = new GameObject("Purgatory").AddComponent<UIPurgatory>();
			purgatory.transform.SetParent(root.transform.GetChild(0), false);
			// A button takes the taps on its box.
			purgatory.ContinueButton.gameObject.AddComponent<BoxCollider2D>();
		}

		/// <summary>
		/// The story map, with the helper's area by the shore and the message trigger by the camp site
		/// that its saved layout holds.
		/// </summary>
		static void BuildStoryMap()
		{
			BuildMap();
			new GameObject("SavedLayout").AddComponent<StoryMapLayout>();
		}

		/// <summary>Reads the saved triggers back by their own Load once the world (G) is awake.</summary>
		class StoryMapLayout : MonoBehaviour
		{
			void Awake()
			{
				HelperAreaTrigger.Load(Saved(w => { Box(w, "ShoreArea", new Vector3(0f, 0f, 60f), new Vector3(20f, 10f, 20f)); w.Write(1); }));
				MessageTrigger.Load(Saved(w =>
				{
					Box(w, "CampSiteMessage", new Vector3(60f, 0f, 0f), new Vector3(10f, 10f, 10f));
					UsefulServer.SerializeBoolsToByte(w, true, false, false, true, true);
					w.Write(-1);
					NewStringSaver.Save("Messages/CampSite", w);
					w.Write((byte)Helper.MessageTypes.LIGHTBULB);
					w.Write(5f);
				}));
			}
		}

		/// <summary>A saved trigger's record (version 1) as its Load reads it.</summary>
		static BinaryReader Saved(Action<BinaryWriter> write)
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			writer.Write((byte)1);
			write(writer);
			stream.Position = 0;
			return new BinaryReader(stream);
		}

		/// <summary>A trigger's name, place and box.</summary>
		static void Box(BinaryWriter writer, string name, Vector3 position, Vector3 size)
		{
			NewStringSaver.Save(name, writer);
			UsefulServer.SerializeVector3(writer, position);
			UsefulServer.SerializeVector3(writer, Vector3.zero);
			UsefulServer.SerializeVector3(writer, Vector3.zero);
			UsefulServer.SerializeVector3(writer, size);
		}

		/// <summary>
		/// A map: the interface (the HUD goes on it), the world holder G, the ground, the day and
		/// outburst clocks, the spawner and the player with its camera and weapons.
		/// </summary>
		static void BuildMap()
		{
			BuildInterface();

			G world = new GameObject("World").AddComponent<G>();
			world.ViewPortCamera = AddCamera("ViewPortCamera", world.transform);
			world.DisplaceCamera = AddCamera("DisplaceCamera", world.transform);

			GameObject ground = new GameObject("Ground");
			ground.layer = GroundLayer;
			ground.transform.position = new Vector3(0f, -0.5f, 0f);
			ground.AddComponent<BoxCollider>().size = new Vector3(4000f, 1f, 4000f);

			// A lake east of the landing place with a bridge across it and a shallow puddle corner,
			// and a bunker's security system to the south-west.
			AddZone<BoxCollider>("Lake", new Vector3(50f, 0.75f, 0f), new Vector3(20f, 1.5f, 20f)).gameObject.layer = WaterLayer;
			AddZone<BridgeTrigger>("Bridge", new Vector3(50f, 1.5f, 0f), new Vector3(22f, 3f, 2f));
			AddZone<WaterFreeZoneTrigger>("Puddle", new Vector3(57f, 1f, 7f), new Vector3(6f, 2f, 6f));
			AddZone<SecuritySystemTrigger>("BunkerSecurity", new Vector3(-40f, 1.5f, -40f), new Vector3(10f, 3f, 10f));

			new GameObject("DayController").AddComponent<DayController>();
			new GameObject("OutburstController").AddComponent<OutburstController>();
			new GameObject("MasterSpawner").AddComponent<MasterSpawner>();

			GameObject player = new GameObject("Player");
			player.tag = "Player";
			player.layer = PlayerLayer;
			player.transform.position = new Vector3(0f, 1f, 0f);
			player.AddComponent<Rigidbody>().freezeRotation = true;
			player.AddComponent<CapsuleCollider>();
			player.AddComponent<AudioSource>();
			player.AddComponent<FPSRigidBodyWalker>();
			player.AddComponent<Ironsights>();
			FPSPlayer fpsPlayer = player.AddComponent<FPSPlayer>();
			fpsPlayer.moveForward = KeyCode.W;
			fpsPlayer.moveBack = KeyCode.S;
			fpsPlayer.strafeLeft = KeyCode.A;
			fpsPlayer.strafeRight = KeyCode.D;
			fpsPlayer.jump = KeyCode.Space;
			fpsPlayer.sprint = KeyCode.LeftShift;
			fpsPlayer.fire = KeyCode.Mouse0;
			fpsPlayer.zoom = KeyCode.Mouse1;
			fpsPlayer.reload = KeyCode.R;
			fpsPlayer.use = KeyCode.E;
			fpsPlayer.useBeltSlot1 = KeyCode.Alpha1;
			fpsPlayer.useBeltSlot2 = KeyCode.Alpha2;
			fpsPlayer.useBeltSlot3 = KeyCode.Alpha3;
			fpsPlayer.useBeltSlot4 = KeyCode.Alpha4;
			fpsPlayer.PlayerBagPrefab = Resources.Load<GameObject>("Pickups/PlayerBag");

			GameObject eyes = new GameObject("Eyes");
			eyes.transform.SetParent(player.transform, false);
			eyes.transform.localPosition = new Vector3(0f, 0.8f, 0f);
			eyes.AddComponent<SmoothMouseLook>();
			eyes.AddComponent<HeadBob>();
			eyes.AddComponent<HeadBob>().Vertical = false;

			Camera mainCamera = AddCamera("Main Camera", player.transform);
			mainCamera.tag = "MainCamera";
			mainCamera.transform.localPosition = new Vector3(0f, 0.8f, 0f);
			mainCamera.gameObject.AddComponent<CameraKick>();
			fpsPlayer.mainCamera = mainCamera;
			fpsPlayer.mainCamTransform = mainCamera.transform;
			fpsPlayer.WeaponCamera = AddCamera("WeaponCamera", mainCamera.transform);
			fpsPlayer.weaponCameraObj = fpsPlayer.WeaponCamera.gameObject;

			GameObject weapons = new GameObject("Weapons");
			weapons.transform.SetParent(mainCamera.transform, false);
			weapons.AddComponent<PlayerWeapons>();
			AddWeapon(weapons.transform, "Fists").unarmed = true;
			AddWeapon(weapons.transform, "Knife", 101, 25f, 2.5f).meleeSwingDelay = 0.2f;
			WeaponBehavior pistol = AddWeapon(weapons.transform, "Pistol", 102, 30f, 50f);
			pistol.AmmoID = 103;
			pistol.bulletsPerClip = pistol.bulletsToReload = 8;
			AddWeapon(weapons.transform, "Axe", 104, 20f, 2.5f).meleeSwingDelay = 0.3f;
			AddWeapon(weapons.transform, "FishingRod", 105).gameObject.AddComponent<FishingRod>();
		}

		/// <summary>A trigger area of the map carrying T.</summary>
		static T AddZone<T>(string name, Vector3 position, Vector3 size) where T : Component
		{
			GameObject go = new GameObject(name);
			go.transform.position = position;
			BoxCollider area = go.AddComponent<BoxCollider>();
			area.size = size;
			area.isTrigger = true;
			return go.GetComponent<T>() ?? go.AddComponent<T>();
		}

		/// <summary>A weapon model under the player's weapons: the item ID it shows, its damage and reach.</summary>
		static WeaponBehavior AddWeapon(Transform weapons, string name, int weaponID = -1, float damage = 10f, float range = 2.5f)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(weapons, false);
			WeaponBehavior weapon = go.AddComponent<WeaponBehavior>();
			weapon.WeaponID = weaponID;
			weapon.damage = damage;
			weapon.range = range;
			return weapon;
		}
	}
}
