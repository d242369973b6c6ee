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
			Resources.RegisterLayout("UI/Windows/MenuSettingsWindow", MenuSettingsLayout);
			Resources.RegisterLayout("UI/Windows/InventoryWindow", InventoryLayout);
			foreach (ShopData shop in ShopsManager.S.ShopsMap.Values)
			{
				for (int i = 0; i < shop.ItemsList.size; i++)
				{
					if (shop.ItemsList[i].PrefabName.StartsWith("Constructions/"))
						Resources.RegisterLayout(shop.ItemsList[i].PrefabName, shop.ItemsList[i].Type == Item.Types.SANCTUARY ? ShelterLayout
							: shop.ItemsList[i].Type == Item.Types.SPAWN_CONSTRUCT ? GardenLayout : ConstructionLayout);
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
			Resources.RegisterPrefab("Props/Tree", TreeLayout);
			Resources.RegisterPrefab("Props/Bush", BushLayout);
			foreach (MonstersDescriptions.Monster monster in MonstersDescriptions.S.Descriptions.Values)
				Resources.RegisterPrefab(monster.PrefabName, monster.PrefabName == "Monsters/Wolf" ? ClickerLayout : MonsterLayout);
			Engine.RegisterScene(Program.FirstScene, BuildStart);
			Engine.RegisterScene(GameClient.PURGATORY_SCENE, BuildPurgatory);
			foreach (MapDescription map in MapsDescriptions.S.Descriptions.Values)
			{
				if (map.SceneName.Length > 0)
					Engine.RegisterScene(map.SceneName, map.Mode == GameModes.STORY ? BuildStoryMap : BuildMap);
			}
		}

		/// <summary>
		/// The HUD's buttons that the code reaches by index: the current quest button, and the
		/// throwable and weapon selectors (the current one, index 0, and the list's buttons after
		/// it); and where its entity indicators circle the screen's centre.
		/// </summary>
		static void HUDLayout(GameObject prefab)
		{
			HUD hud = prefab.GetComponent<HUD>();
			hud.QuestButtons = new[] { (UIQuestButton)Engine.AddLayoutChild(prefab, "QuestButton", typeof(UIQuestButton)) };
			hud.ThrowableButtons = LayoutButtons<UIThrowableButton>(prefab, "ThrowableButton", 4);
			hud.WeaponButtons = LayoutButtons<UIWeaponButton>(prefab, "WeaponButton", 5);
			hud.ConstructionIndicatorsFocalPoint = new Vector2(400f, 280f);
			hud.MobIndicatorsFocalPoint = new Vector2(0f, 200f);
		}

		/// <summary>A selector's buttons: the current one ("Name"), then "Name1", "Name2" ...</summary>
		static T[] LayoutButtons<T>(GameObject prefab, string name, int count) where T : Component
		{
			T[] buttons = new T[count];
			for (int i = 0; i < count; i++)
				buttons[i] = (T)Engine.AddLayoutChild(prefab, i == 0 ? name : name + i, typeof(T));
			return buttons;
		}

		/// <summary>The settings as the menu shows them: without the in-game buttons (suicide, return to menu).</summary>
		static void MenuSettingsLayout(GameObject prefab)
		{
			MenuSettingsWindow window = prefab.AddComponent<MenuSettingsWindow>();
			UnityEngine.Object.DestroyImmediate(window.SuicideButton.gameObject);
			UnityEngine.Object.DestroyImmediate(window.ReturnToMenuButton.gameObject);
			window.SuicideButton = window.ReturnToMenuButton = null;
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

		/// <summary>
		/// The sanctuary: a construction that shields who is inside it from the outburst (the HUD's
		/// outburst hint offers to build it).
		/// </summary>
		static void ShelterLayout(GameObject prefab)
		{
			ConstructionLayout(prefab);
			prefab.AddComponent<Sanctuary>().OffersSurgeProtection = true;
		}

		/// <summary>The garden: a construction that grows berries, as the bushes' drop list gives them, each spawn period.</summary>
		static void GardenLayout(GameObject prefab)
		{
			ConstructionLayout(prefab);
			prefab.AddComponent<SpawnerConstruct>().DropListID = DropListIdentifiers.S.FindIDByValue("BUSH");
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
		/// A tree: a trunk 4 m high that weapons chop (an axe best) and that falls and drops its
		/// wood when it has no hit points left; the area around it where an equipped axe comes in
		/// hand; the detector at its foot that finds the ground once it falls; its indicator.
		/// </summary>
		static void TreeLayout(GameObject prefab)
		{
			CapsuleCollider trunk = prefab.AddComponent<CapsuleCollider>();
			trunk.center = new Vector3(0f, 2f, 0f);
			trunk.height = 4f;
			trunk.radius = 0.3f;
			prefab.AddComponent<AudioSource>();
			TreeController tree = EntityLayout<TreeController>(prefab, EntityController.EntityTypes.TREE);
			tree.AxeWeaponDamageModificator = 2f;
			tree.DropListID = DropListIdentifiers.S.FindIDByValue("TREE");
			BoxCollider area = (BoxCollider)Engine.AddLayoutChild(prefab, "ChoppingArea", typeof(BoxCollider));
			area.isTrigger = true;
			area.center = new Vector3(0f, 1f, 0f);
			area.size = new Vector3(5f, 2f, 5f);
			area.gameObject.AddComponent<TreeChoppingModeTrigger>();
			BoxCollider detector = (BoxCollider)Engine.AddLayoutChild(prefab, "FallDetector", typeof(BoxCollider));
			detector.isTrigger = true;
			detector.center = new Vector3(0f, 0.25f, 0f);
			detector.gameObject.AddComponent<TreeFallDetector>();
		}

		/// <summary>
		/// A berry bush 2 m high: a hit may give its berries (once, then again some game hours
		/// later), and it vanishes leaving berries when it has no hit points left; its indicator.
		/// </summary>
		static void BushLayout(GameObject prefab)
		{
			BoxCollider body = prefab.AddComponent<BoxCollider>();
			body.center = new Vector3(0f, 1f, 0f);
			body.size = new Vector3(1.5f, 2f, 1.5f);
			prefab.AddComponent<AudioSource>();
			FarmingController bush = EntityLayout<FarmingController>(prefab, EntityController.EntityTypes.BUSH);
			bush.MaxHPrange = new[] { 60f, 70f };
			bush.HitDropListID = bush.DropListID = DropListIdentifiers.S.FindIDByValue("BUSH");
			bush.MinDropsCounterResetGameHours = 6;
			bush.MaxDropsCounterResetGameHours = 12;
		}

		/// <summary>An entity that melee weapons and axes hit and wear as they hit, with its indicator.</summary>
		static T EntityLayout<T>(GameObject prefab, EntityController.EntityTypes type) where T : EntityController
		{
			T entity = prefab.AddComponent<T>();
			entity.Type = type;
			entity.AxeWeaponDamageModificator = entity.MeleeWeaponDamageModificator = entity.UnarmedWeaponDamageModificator = 1f;
			entity.AxeWeaponDurabilityModificator = entity.MeleeWeaponDurabilityModificator = 1f;
			EntityIndicator indicator = prefab.AddComponent<EntityIndicator>();
			UnityEngine.Object.DestroyImmediate(indicator.IgnoreParentRotationCollision.gameObject);
			indicator.IgnoreParentRotationCollision = null;
			return entity;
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

		/// <summary>A creature that clicks when it notices the player (the HUD shows the click for as long as it lasts).</summary>
		static void ClickerLayout(GameObject prefab)
		{
			MonsterLayout(prefab);
			AIHelpers.AIClickerControls clicker = prefab.GetComponent<BetterAI>().Clicker;
			clicker.IsClicker = true;
			clicker.ClickSounds = new[] { Resources.Load<AudioClip>("Sounds/Click") };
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

		/// <summary>
		/// The base, where the dead (and the evacuated) spend their skill points: the interface and
		/// its screen, and the base's controller, with which the shop sells for money.
		/// </summary>
		static void BuildPurgatory()
		{
			GameObject root = BuildInterface();
			new GameObject("BaseModeController").AddComponent<BaseModeController>();
			UIPurgatory purgatory = new GameObject("Purgatory").AddComponent<UIPurgatory>();
			purgatory.transform.SetParent(root.transform.GetChild(0), false);
			// A button takes the taps on its box.
			purgatory.ContinueButton.gameObject.AddComponent<BoxCollider2D>();
			purgatory.StoreButton.gameObject.AddComponent<BoxCollider2D>();
		}

		/// <summary>
		/// The story map, with the triggers its saved layout holds (the helper's area by the shore, the
		/// message by the camp site, the bunker's entrance to its map, the cliff, the supply chest and
		/// the bunker's map icon), and a tree and a bush south-east of the landing place.
		/// </summary>
		static void BuildStoryMap()
		{
			BuildMap();
			new GameObject("SavedLayout").AddComponent<StoryMapLayout>();
			AddZone<MapLoader>("BunkerEntrance", new Vector3(-40f, 1.5f, -50f), new Vector3(4f, 3f, 2f)).MapName = "adventure_map";
			UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Props/Tree")).transform.position = new Vector3(10f, 0f, -10f);
			UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Props/Bush")).transform.position = new Vector3(15f, 0f, -10f);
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
				// The cliff's edge east of the lake: a fall there is death.
				new GameObject().AddComponent<Triggers.DeathTrigger>().Load(Record(w =>
				{
					w.Write(true);
					w.Write((byte)0);
					w.Write("Cliff");
					w.Write(100f);
					w.Write(false);
					w.Write(1 << PlayerLayer);
					UsefulServer.SerializeVector3(w, new Vector3(90f, 0f, 0f));
					UsefulServer.SerializeVector3(w, Vector3.zero);
					w.Write((byte)ColliderType.Box);
					UsefulServer.SerializeVector3(w, Vector3.zero);
					UsefulServer.SerializeVector3(w, new Vector3(4f, 10f, 40f));
				}));
				// A supply chest at the camp site, opened freely for its drop list.
				ObjectInteractionTrigger.Load(Record(w =>
				{
					w.Write((byte)6);
					Box(w, "SupplyChest", new Vector3(63f, 0.5f, 0f), new Vector3(1f, 1f, 1f));
					UsefulServer.SerializeBoolsToByte(w, false, true, true);
					w.Write(DropListIdentifiers.S.FindIDByValue("SUPPLY_CHEST"));
					w.Write(-1);
					w.Write(-1);
					w.Write(0);
					w.Write(-1);
					w.Write(-1);
					w.Write(false);
					w.Write(0);
				}));
				// The bunker on the map, visited when the player walks near it.
				MapIconObject.Load(Record(w =>
				{
					w.Write((byte)4);
					NewStringSaver.Save("Bunker", w);
					UsefulServer.SerializeVector3(w, new Vector3(-40f, 0f, -45f));
					UsefulServer.SerializeVector3(w, Vector3.zero);
					w.Write(true);
					UsefulServer.SerializeVector3(w, new Vector3(20f, 10f, 20f));
					UsefulServer.SerializeVector3(w, Vector3.zero);
					w.Write((byte)MapIconObject.MapIconTypes.HOUSE);
					UsefulServer.SerializeVector2(w, Vector2.one);
					w.Write(-1);
				}));
			}
		}

		/// <summary>A saved trigger's record (version 1) as its Load reads it.</summary>
		static BinaryReader Saved(Action<BinaryWriter> write)
		{
			return Record(w => { w.Write((byte)1); write(w); });
		}

		/// <summary>A saved record, to be read back.</summary>
		static BinaryReader Record(Action<BinaryWriter> write)
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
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

			new GameObject("Grid").AddComponent<Grid>();
			new GameObject("DayController").AddComponent<DayController>();
			// A lamp by the landing place, lit from evening to morning.
			GameObject lamp = new GameObject("Lamp");
			lamp.transform.position = new Vector3(5f, 3f, 5f);
			lamp.AddComponent<LightSourceController>();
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
			mainCamera.gameObject.AddComponent<Light>().type = LightType.Spot;
			mainCamera.gameObject.AddComponent<GkFlashlight>();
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
