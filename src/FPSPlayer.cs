/*
 * Runs the first-person player for a game scene. It holds hit points and the invulnerable,
 * knocked-down, insane, QTE and observer states, and each frame Update drives the timed survival
 * rules (morale, satiation, blackout, out-of-bounds, water, traps, crafting progress) from
 * per-rule time stamps, some on scaled time and some on real time. Damage enters through
 * ApplyDamage, which scales it by resistances, wears armor and calls Die below 1 HP. Die either
 * offers a VIP resurrection that Arise completes or goes through embraceDeath to showDeathBox,
 * which records the death and arranges the restart. Helper state and dropped-inventory bags are
 * written and read through Useful.SaveFile and Useful.LoadFile. Awake publishes the static
 * Instance and hooks inventory and surge events that OnDestroy unhooks, Start looks up the
 * components Update and FixedUpdate rely on, and UpdateObjectRangeActivation ends each Update by
 * toggling nearby objects by distance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Anomalies;
using UnityEngine;

/// <summary>
/// The live component is published in the static Instance from Awake and cleared in OnDestroy. The
/// static report flags below are read by Update, which pauses time and opens a message box whose
/// callback clears the flag again.
/// </summary>
public class FPSPlayer : CachedMonoBehaviour
{
	public const double header = 61453.0;

	public const double newHeader = 3735944941.0;

	public const string globalSaveName = "global.bin";
	/// <summary>
	/// Relative name passed straight to Useful.SaveFile and Useful.LoadFile for the helper state.
	/// Unlike dropped-inventory files it gets no mode or map folder prefix.
	/// </summary>
	public const string helperStateName = "helperState.bin";
	public const string fogOfWarDataName = "fogOfWar";
	public const string playerAccountName = "account.bin";
	public const string masterSpawnerName = "spawn.bin";
	/// <summary>
	/// Middle part of every dropped-inventory file name built by GetDroppedInventoryFileName. For
	/// example, scene "Forest" with index 3 gives "Forest_droppedItems.bin_3".
	/// </summary>
	public const string droppedItemsDataName = "droppedItems.bin";
	public const string constructionsName = "constructions.bin";

	[HideInInspector]
	public GameObject[] children;

	public GameObject weaponCameraObj;
	[HideInInspector]
	public GameObject weaponObj;
	[HideInInspector]
	public GameObject painFadeObj;
	public GameObject levelLoadFadeObj;

	[HideInInspector]
	private AudioSource[] aSources;

	public Camera mainCamera;
	[HideInInspector]
	public Camera WeaponCamera;
	public Transform mainCamTransform;

	public float healthRegenMul;
	/// <summary>
	/// Time.time of the last damage or starvation/thirst tick. Health regeneration in Update waits
	/// until healthRegenDelay seconds have passed since this stamp.
	/// </summary>
	private float timeLastDamaged = 0f;

	/// <summary>
	/// Start sets this and usePlayerThirst to false, so the hunger and thirst branches in Update
	/// run only if something turns them on after Start.
	/// </summary>
	public bool usePlayerHunger = false;
	[HideInInspector]
	public float hungerPoints = 0f;
	private float lastHungerTime = 0f;
	private float lastStarveTime = 0f;

	public bool usePlayerThirst = false;
	[HideInInspector]
	public float thirstPoints = 0f;
	private float lastThirstTime = 0f;
	private float lastThirstDamTime = 0f;

	[HideInInspector]
	public bool bulletTimeActive = false;
	private float pausedTime = 0f;
	private float zoomStopTime = 0f;
	public bool zoomed = false;
	private bool zoomStartState = false;
	private float zoomEnd = 0f;
	private bool zoomEndState = false;
	private bool crosshairTextureState;
	private bool crosshairVisibleState = true;
	[HideInInspector]
	public LayerMask rayMask;
	public Texture2D aimingReticle;
	public Texture2D pickupReticle;
	public Texture2D swapReticle;
	public Texture2D noPickupReticle;
	private Texture2D pickupTex;
	public bool autoItemsPickup = true;
	public bool crosshairEnabled = true;
	public GameObject PlayerBagPrefab;
	public bool useSwapReticle = true;

	[HideInInspector]
	public bool restarting = false;

	/// <summary>
	/// Loaded in Awake from helperStateName. It is written back on quit and on pause through
	/// SaveHelperData, which is skipped while ForbidPlayerDataSave is set, and on death directly
	/// through saveHelperState, which ignores that flag.
	/// </summary>
	private HelperState helperState = new HelperState();

	[HideInInspector]
	public String LoadedLevelName = String.Empty;

	[HideInInspector]
	public PlayerControlDisfunctionData DisfunctionData = new PlayerControlDisfunctionData();

	/// <summary>
	/// Health regained per second while regeneration is active: vitality times healthRegenMul.
	/// Vitality 10 with a multiplier of 0.5 gives 5 HP per second, which Update applies as rate
	/// times Time.deltaTime each frame.
	/// </summary>
	public float healthRegenRate
	{
		get
		{
			return player.PlayerData.VitalityValue * healthRegenMul;
		}
	}

	/// <summary>
	/// Shorthand for GameClient.player. Update declares a local of the same name holding the same
	/// object.
	/// </summary>
	private Player player
	{
		get
		{
			return GameClient.player;
		}
	}

	public AudioClip painLittle;
	public AudioClip painBig;
	public AudioClip painDrown;
	public AudioClip gasp;
	public AudioClip catchBreath;
	public AudioClip die;
	public AudioClip dieDrown;
	public AudioClip jumpfx;
	public AudioClip enterBulletTimeFx;
	public AudioClip exitBulletTimeFx;
	public AudioClip knockDownSound;
	public AudioClip knockDownRecoverySound;
	public AudioClip[] CraftSounds;
	public AudioClip ItemPickupSound;
	public AudioClip ThrowableWeaponSound;

	public float hitPoints = 100f;

	public bool regenerateHealth = true;
	public float maxRegenHealth = 100f;
	public float healthRegenDelay = 7f;

	private float maxHungerPoints = 100f;
	public float hungerInterval = 7f;
	public float starveInterval = 3f;
	public float starveAmt = -5f;

	private float maxThirstPoints = 100f;
	public float thirstInterval = 7f;
	public float thirstDamInterval = 3f;
	public float thirstDamAmt = -5f;

	private float gotHitTimer = -1f;
	public Color PainColor = new Color(0.75f, 0f, 0f, 0.5f);
	public float painScreenKickAmt = 0.016f;
	public float bulletTimeSpeed = 0.35f;
	private bool zoomBtnState = true;
	private float zoomStart = -2f;
	private float zoomDelay = 0.4f;

	public AnimationCurve JammingProbabilityCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 0.7f, 1f, 0f));
	public AnimationCurve DullingProbabilityCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 0.7f, 1f, 0f));
	/// <summary>
	/// Maps how far an armor piece has fallen below the durability threshold (0 at the threshold, 1
	/// at zero durability) to its ResistancesDecreaseFactor, clamped to 0..1 in
	/// lowerArmorDurability. The default rises from 0 to 0.7.
	/// </summary>
	public AnimationCurve ArmorResistancesDecreaseCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 0.7f, 1f, 0f));

	/// <summary>
	/// Seconds until the next morale darkening pulse, by current morale: 0.8 s at morale 0 rising
	/// to 15 s at morale 30.
	/// </summary>
	public AnimationCurve MoraleFadePeriod = new AnimationCurve(new Keyframe(0f, 0.8f), new Keyframe(30f, 15f));
	/// <summary>
	/// Alpha of the black morale pulse by current morale. Update shows a pulse only when this is at
	/// least 0.1, and the key at 31 drops the value to -1, so morale above about 30 gives no pulse.
	/// </summary>
	public AnimationCurve MoraleFadeAlpha = new AnimationCurve(new Keyframe(0f, 0.7f), new Keyframe(30f, 0.1f), new Keyframe(31f, -1f));

	/// <summary>
	/// Radius handed to RadiationEffectController.UpdateRadiation from FixedUpdate on every physics
	/// step.
	/// </summary>
	public float NearbyAnomalyMaxDistance = 5f;
	/// <summary>
	/// Per-point vitality damage reduction used in ApplyDamage as a divisor of 1 + vitality * this.
	/// Vitality 50 with 0.01 divides typed damage by 1.5.
	/// </summary>
	public float VitalityProtection = 0.01f;

	/// <summary>
	/// Reusable buffer filled by each mob's GetAudioSources in UpdateObjectRangeActivation, so no
	/// new list is allocated per mob.
	/// </summary>
	private BetterList<AudioSource> audioSourcesList = new BetterList<AudioSource>();
	/// <summary>
	/// Activation changes gathered while scanning ActiveObjectsSet. They are applied only after the
	/// scan finishes and the map is cleared every call, so it starts empty each frame.
	/// </summary>
	private Dictionary<RespawnableObject, bool> changedObjectsMap = new Dictionary<RespawnableObject, bool>();
	/// <summary>
	/// Starts at -1 so the first Update sees a change without showing the virus grade popup, which
	/// requires a previous value other than -1.
	/// </summary>
	private int oldVirusGrade = -1;

	public static FPSPlayer Instance { get; private set; }
	public static bool IsObserverMode = false;

	public static bool ObserverModeRequested = false;
	public static bool AreDebuffPopupsBlocked = false;
	public static bool DisableOverweight = false;
	/// <summary>
	/// Static, so it survives the scene reload after death. showDeathBox sets it and the next Start
	/// turns it into IsRevived and clears it.
	/// </summary>
	private static Boolean bPlayerDied = false;
	/// <summary>
	/// Once true, Die no longer offers the VIP resurrection. OnDestroy resets it, so the limit is
	/// one resurrection per scene.
	/// </summary>
	public static bool PlayerWasRessurected = false;
	public static bool GodMode = false;
	public static bool ReportCorruptedGlobalSave = false;
	public static bool ReportCorruptedSave = false;
	public static bool ReportCorruptedSaveCheckpointRecovery = false;
	public static bool ReportSaveVersionsMismatch = false;
	public static bool ReportSuccessfulIAPTransactionsRecovery = false;
	public static bool ReportFailedIAPTransactionsRecovery = false;
	public static bool ReportCorruptedSpawnerSave = false;
	/// <summary>
	/// Lets Update call SynchronizeGameCenterData once, the first time it is available, until
	/// ResetGameCenterSynchronization clears the flag.
	/// </summary>
	private static bool bCompletedGameCenterSynchronization = false;

	public static void ResetGameCenterSynchronization()
	{
		bCompletedGameCenterSynchronization = false;
	}

	public float HP
	{
		get 
		{
			return hitPoints;
		}
	}

	public HelperState HelperState
	{
		get 
		{
			return helperState;
		}
	}

	/// <summary>
	/// Write-only. It sets or clears bit 27 of the main camera's culling mask, so a mask of 0
	/// becomes 134217728 when set to true. Start assigns mainCamera before it first writes this.
	/// </summary>
	public bool IsGrassVisible
	{
		set 
		{ 
			if (value)
			{
				mainCamera.cullingMask |= 1 << 27;
			}
			else
			{
				mainCamera.cullingMask &= ~(1 << 27);
			}
		}
	}

	/// <summary>
	/// Time stamps for throttled Update work: each branch runs once the clock passes its stamp and
	/// then moves the stamp forward by its own period.
	/// </summary>
	private float nextCraftedItemsUpdateTime = 0;

	private float nextFOWUpdateTime = 0;
	private float nextGameTimeUpdate = 0;
	private float nextHelperSystemTickTime = 0f;
	private float nextOutOfBoundsCheckTime = 0;
	private float nextWaterCheckTime = 0;
	/// <summary>
	/// Sampled every 0.1 s to add the distance moved to the statistics. TeleportToPosition also
	/// writes it, so a teleport jump is not counted as travel.
	/// </summary>
	public Vector3 LastKnownPosition = Vector3.zero;

	[NonSerialized]
	[HideInInspector]
	public bool IsInWater = false;
	[NonSerialized]
	[HideInInspector]
	public bool IsInPuddle = false;
	[NonSerialized]
	[HideInInspector]
	public WaterFreeZoneTrigger.ZoneTypes PuddleZoneType;
	[NonSerialized]
	[HideInInspector]
	public float WaterDepth = 0f;
	/// <summary>
	/// Written every 0.1 s on secondary maps by GetWaterSpeedModifier, together with IsInWater,
	/// IsInPuddle, WaterDepth and PuddleZoneType. A value of 1 means no slowdown.
	/// </summary>
	[NonSerialized]
	[HideInInspector]
	public float WaterSpeedModifier = 1f;

	/// <summary>
	/// The getter also honours the static GodMode. The setter acts only on a real change: turning
	/// it on sets the end time to now plus PlayerInvulnerabilityDuration for Update to expire, and
	/// turning it off clears that time and plays the health animation. Assigning the current value
	/// does nothing, so restarting the timer takes false and then true.
	/// </summary>
	public bool IsInvulnerable
	{
		get
		{
			return GodMode || bInvulnerable;
		}
		set
		{
			if (bInvulnerable != value)
			{
				bInvulnerable = value;
				HUD.Instance.UpdateHealth();
				if (!bInvulnerable)
				{
					HUD.Instance.PlayCriticalHealthChangeAnimation();
				}
				invulnerabilityEndTime = bInvulnerable ? Time.time + GameSettings.S.PlayerInvulnerabilityDuration : 0f;
			}
		}
	}

	/// <summary>
	/// Acts only on a change. In both directions it sets StandUp, blocks gestures and flags a
	/// knockdown transition on the mouse look, then plays the knockdown or recovery clip if one is
	/// assigned. Update ends a knockdown when knockDownRecoveryTime passes.
	/// </summary>
	public bool IsKnockedDown
	{
		get
		{
			return bKnockedDown;
		}
		set
		{
			if (bKnockedDown != value)
			{
				bKnockedDown = value;
				StandUp = true;
				FPSGestures.AreGesturesBlocked = true;
				FPSWalkerComponent.SmoothMouseLookComponent.IsKnockDownInProgress = true;
				FPSWalkerComponent.SmoothMouseLookComponent.IsPlayerKnockedDown = bKnockedDown;

				if (bKnockedDown && knockDownSound != null)
				{
					AudioSource.PlayClipAtPoint(knockDownSound, mainCamTransform.position);
				}
				else if (!bKnockedDown && knockDownRecoverySound != null)
				{
					AudioSource.PlayClipAtPoint(knockDownRecoverySound, mainCamTransform.position);
				}
			}
		}
	}

	/// <summary>
	/// Becoming insane starts InitiateInsaneWarp at once. Leaving it shows the recovery message;
	/// Update clears it together with the knockdown when knockDownRecoveryTime passes.
	/// </summary>
	public bool IsInsane
	{
		get
		{
			return bInsane;
		}
		set
		{
			if (bInsane != value)
			{
				bInsane = value;

				if (bInsane)
				{
					InitiateInsaneWarp();
				}
				else
				{
					UIMessageBox.Show(new UIMessageBoxSettings()
					{
						Mode = UIMessageBox.Modes.OK,
						Message = Locale.Instance.Get("UI/Messages/InsaneKnockdownRecovery"),
						LeftButtonText = Locale.Instance.Get("UI/Global/Ok")
					});
				}
			}
		}
	}

	/// <summary>
	/// When turned on with a window open, it closes all windows first and defers startQTE to the
	/// close animations' end callback; otherwise startQTE runs at once. Turning it off calls
	/// stopQTE.
	/// </summary>
	public bool QTEMode
	{
		get
		{
			return bQTEMode;
		}
		set
		{
			if (bQTEMode != value)
			{
				bQTEMode = value;

				if (bQTEMode)
				{
					if (UIWindowsManager.TopWindow != null)
					{
						if (HUD.Instance != null)
						{
							HUD.Instance.OnAllWindowsClosure();
						}

						UIWindowsManager.OnAnimationsEnd = startQTE;
						UIWindowsManager.CloseAllWindows(UIWindow.AnimationTypes.FADE_AND_SCALE, true);
					}
					else
					{
						startQTE();
					}
					
				}
				else
				{
					stopQTE();
				}
			}
		}
	}

	public bool IsDead { get; private set; }
	public bool IsRevived { get; private set; }

	/// <summary>
	/// Takes the first entry returned by AI.GetNPCSNearPlayer for a squared radius of 225, that is
	/// 15 units. It aims the mouse look at that mob raised by MinDistanceToHead (1 unit without
	/// CharacterDamage), hides the HUD and adds a QTEController in one of three modes, because
	/// Random.Range with int bounds excludes the upper bound 3. With no mob nearby it only resets
	/// bQTEMode, without running stopQTE.
	/// </summary>
	void startQTE()
	{

		BetterList<NearbyMobData> mobsNearPlayer = new BetterList<NearbyMobData>();
		AI.GetNPCSNearPlayer(15 * 15, false, ref mobsNearPlayer);

		if (mobsNearPlayer.size == 0)
		{
			Debug.LogError("Can't start QTE mode - no mobs are nearby!");
			bQTEMode = false;
			return;
		}

		BetterAI.QTEMob = mobsNearPlayer.size > 0 ? mobsNearPlayer.buffer[0].Trans : null;

		CharacterDamage charDamage = BetterAI.QTEMob.GetComponent<CharacterDamage>();
		float zOffset = charDamage != null ? charDamage.MinDistanceToHead : 1f;
		FPSWalkerComponent.SmoothMouseLookComponent.transform.LookAt(BetterAI.QTEMob.position + Vector3.up * zOffset);

		FPSWalkerComponent.SmoothMouseLookComponent.IsBlocked = true;
		HUD.Instance.Visible = false;

		StandUp = true;
		FPSGestures.AreGesturesBlocked = true;

		QTEModes randomMode = (QTEModes)UnityEngine.Random.Range(0, 3);
		QTEController.AddToScene(randomMode);
	}

	/// <summary>
	/// Reverses startQTE: destroys the controller's object, shows the HUD again, clears QTEMob and
	/// unblocks gestures and mouse look.
	/// </summary>
	void stopQTE()
	{
		Destroy(QTEController.Instance.CachedGameObject);
		HUD.Instance.Visible = true;
		BetterAI.QTEMob = null;

		FPSGestures.AreGesturesBlocked = false;
		FPSWalkerComponent.SmoothMouseLookComponent.IsBlocked = false;
	}

	public bool AreWeaponsBlocked
	{
		get;
		private set;
	}

	/// <summary>
	/// Static entry point that forwards a heard sound to the live instance's aggression list with
	/// the noise detector's hearing modifier. It returns quietly when there is no instance or when
	/// Start has not yet built Agression.
	/// </summary>
	public static void OnHeardSound(HeardSoundData data)
	{
		if (FPSPlayer.Instance == null || FPSPlayer.Instance.Agression == null)
		{
			return;
		}

		FPSPlayer.Instance.Agression.HearSound(data, FPSPlayer.Instance.noiseDetector.PlayerHearingModifier, true);
	}

	/// <summary>
	/// Passes lastCraftSoundIndex by ref so Useful.GetRandomSound can see and update the previously
	/// chosen index.
	/// </summary>
	public AudioClip GetRandomCraftSound()
	{
		return Useful.GetRandomSound(ref CraftSounds, ref lastCraftSoundIndex);
	}

	private int lastCraftSoundIndex = -1;

	public void SaveHelperData()
	{
		if (ForbidPlayerDataSave)
		{
			return;
		}

		saveHelperState();	
	}

	public void LoadHelperData()
	{
		loadHelperState();
	}

	/// <summary>
	/// The file goes into a folder named by the map identifier in adventure mode and by the game
	/// mode's enum name otherwise, joined with "/" to the inventory name. The result is whatever
	/// Useful.SaveFile returns.
	/// </summary>
	private Boolean saveDroppedInventory(ItemsStorage inventory, String inventoryName)
	{
		String path = GlobalPlayerData.S.CurrentGameMode == GameModes.ADVENTURE ? MapIdentifiers.S.GetValue(GlobalPlayerData.S.CurrentMapID) : GlobalPlayerData.S.CurrentGameMode.ToString();

		return Useful.SaveFile(path + "/" + inventoryName, (writer) => 
		{
			inventory.Save(writer);
		} );
	}

	private Boolean saveHelperState()
	{
		return Useful.SaveFile(helperStateName, (writer) =>
		{
			helperState.Save(writer);
		} );
	}

	/// <summary>
	/// Uses the same folder rule as saveDroppedInventory. It returns true only when Useful.LoadFile
	/// reports LOADED_DATA; any other result gives false.
	/// </summary>
	private Boolean loadDroppedInventory(ItemsStorage droppedInventory, String inventoryName)
	{
		String path = GlobalPlayerData.S.CurrentGameMode == GameModes.ADVENTURE ? MapIdentifiers.S.GetValue(GlobalPlayerData.S.CurrentMapID) : GlobalPlayerData.S.CurrentGameMode.ToString();
		return Useful.LoadFile(path + "/" + inventoryName, (reader) =>
		{
			return loadDroppedInventory(droppedInventory, reader);
		}) == DeserializationResults.LOADED_DATA;
	}

	private Boolean loadHelperState()
	{
		return Useful.LoadFile(helperStateName, (reader) =>
			{
				return processHelperStateLoading(helperState, reader);
			} 
		) == DeserializationResults.LOADED_DATA;
	}

	/// <summary>
	/// Always reports success once helperState.Load returns, so the LoadFile result alone decides
	/// what loadHelperState returns.
	/// </summary>
	private Boolean processHelperStateLoading(HelperState helperState, BinaryReader reader)
	{
		helperState.Load(reader);
		return true;
	}

	/// <summary>
	/// Like processHelperStateLoading: it always returns true after Load, so the outcome depends
	/// only on the LoadFile result.
	/// </summary>
	private Boolean loadDroppedInventory(ItemsStorage droppedInventory, BinaryReader reader)
	{
		droppedInventory.Load(reader);
		return true;
	}

	/// <summary>
	/// Measured on real time, so the block still runs out while Time.timeScale is 0. Update lifts
	/// it and then calls unblockAction; if that callback blocks again, the new action is kept
	/// rather than cleared.
	/// </summary>
	public void BlockWeapons(float blockDuration, Action unblockAction)
	{
		AreWeaponsBlocked = true;
		weaponsUnblockAction = unblockAction;
		weaponsUnblockTime = Time.realtimeSinceStartup + blockDuration;
	}

	/// <summary>
	/// Runs before any Start. It publishes Instance, caches the walker, collider and settings,
	/// loads the helper state, subscribes to inventory changes and surge end, and adds the HUD and
	/// the loading screen at 35 percent. OnDestroy removes both subscriptions.
	/// </summary>
	void Awake()
	{
		Instance = this;
		FPSWalkerComponent = GetComponent<FPSRigidBodyWalker>();
		Collision = GetComponent<CapsuleCollider>();

		g = G.S;
		observerModeFadeTime = GameSettings.S.ObserverModeFadeTime;

		if (PlayerBagPrefab == null)
		{
			PlayerBagPrefab = Resources.Load<GameObject>("Pickups/PlayerBag");
		}

		// Listener volume is 0 when muted, otherwise MusicVolumePercent scaled to 0..1, so 80
		// gives 0.8.
		AudioListener.volume = GlobalPlayerData.S.Settings.MuteSound ? 0f : GlobalPlayerData.S.Settings.MusicVolumePercent / 100f;
		
		LoadHelperData();

		player.Inventory.onChange += onPlayerInventoryChanged;

		HUD.AddToScene();

		if (OutburstController.S != null)
		{
			OutburstController.S.OutburstEndCallback += onSurgeEnd;
		}

		LoadingScreenController.AddToScene();
		LoadingScreenController.Instance.Percent = 35;
	}

	private void onSurgeEnd()
	{
		player.tasksManager.OnSurgeEnd();
	}

	/// <summary>
	/// Besides unhooking the Awake subscriptions, it resets Instance, PlayerWasRessurected and
	/// IsObserverMode, which are static and would otherwise carry over into the next scene.
	/// bPlayerDied is left alone so Start can read it after a reload.
	/// </summary>
	void OnDestroy()
	{
		if (GoogleAnalyticsV4.instance != null)
		{
			GoogleAnalyticsV4.instance.StopSession();
		}

		// player  is null when you run some stuff directly from Test scene
		if (GameClient.HasPlayer)
		{
			player.Inventory.onChange -= onPlayerInventoryChanged;
		}
		
		if (OutburstController.S != null)
		{
			OutburstController.S.OutburstEndCallback -= onSurgeEnd;
		}

		LoadedLevelName = String.Empty;
		LocationEntryTime = 0f;

		Instance = null;
		PlayerWasRessurected = false;
		IsObserverMode = false;
	}

	void OnApplicationQuit()
	{
		if (Instance != null)
		{
			SaveHelperData();
		}
	}

	/// <summary>
	/// Saves only when the application is being paused (pauseStatus true), not when it resumes.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus && Instance != null)
		{
			SaveHelperData();
		}
	}

	private float lastResourcesUnloadTime = 0f;
	private float unusedAssetsUnloadTime = 0f;

	/// <summary>
	/// Starts at most one unload at a time and at most once per 10 real seconds; a zero
	/// lastResourcesUnloadTime means no unload has run yet. Update watches the operation, runs
	/// GC.Collect when it is done and restamps lastResourcesUnloadTime.
	/// </summary>
	public void OnReceivedMemoryWarning()
	{
		if (resourcesUloadTimeOperation == null)
		{
			if (lastResourcesUnloadTime == 0f || (Time.realtimeSinceStartup - lastResourcesUnloadTime >= 10f))
			{
				Debug.Log("Unloading unused assets, because application received memory warning");

				if (GridStreaming.S != null)
				{
					GridStreaming.S.ForceUnusedChunksUnload();
				}
                
				resourcesUloadTimeOperation = Resources.UnloadUnusedAssets();
			}
		}
	}

	private AsyncOperation resourcesUloadTimeOperation = null;

	/// <summary>
	/// Moves the observer mode end time earlier by the skipped seconds and rechecks at once. With
	/// 30 s left, a 60 s skip ends observer mode immediately.
	/// </summary>
	public void OnTimeSkipped(float seconds)
	{
		if (IsObserverMode)
		{
			GameClient.player.PlayerData.ObserverModeEndTime -= seconds;
			updateObserverMode(Time.time, GameClient.player, GameSettings.S);
		}
	}

	/// <summary>
	/// Also writes LastKnownPosition, so the travelled-distance statistic ignores the jump, and
	/// tells the main camera's CameraKick about the new position.
	/// </summary>
	public void TeleportToPosition(Vector3 pos)
	{
		CachedTransform.position = pos;
		LastKnownPosition = pos;
		
		UnityEngine.Camera.main.GetComponent<CameraKick>().TeleportToPosition(pos);
	}

	public void MoveAndRotate(Vector3 pos, Vector3 euler)
	{
		TeleportToPosition(pos);
		CachedTransform.eulerAngles = euler;
		FPSWalkerComponent.SmoothMouseLookComponent.SetRotation(euler);
	}

	/// <summary>
	/// Blacks out the screen and shows a message that closes itself after 1 s or on tap. The warp
	/// happens in the button callback: MasterSpawner moves the player for the current map, morale
	/// is set to a value drawn from the configured range (or 100 on secondary maps with hidden
	/// morale), satiation and health drop, and the player stays knocked down for
	/// InsanityKnockdownRecoveryPeriod.
	/// </summary>
	public void InitiateInsaneWarp()
	{
		GameObject obj = Instantiate(levelLoadFadeObj) as GameObject;
		LevelLoadFade fade = obj.GetComponent<LevelLoadFade>();
		fade.ClearScreen(Color.black);

		UIMessageBoxSettings settings = new UIMessageBoxSettings();
		settings.Mode = UIMessageBox.Modes.OK;
		settings.Message = Locale.Instance.Get("UI/Messages/InsanityOverwhelms");
		settings.LeftButtonText = Locale.Instance.Get("UI/Global/Ok");
		settings.AutoClosurePeriod = 1f;
		settings.AllowClosureViaScreenTap = true;

		GameClient.player.PlayerStatistics.TotalInsanitySeizuresCount++;

		settings.OnLeftButtonClick = delegate()
		{
			int mapID = 0;
			MiniMapWindow.GetCurrentMapData(CachedTransform.position, out mapID);

			MasterSpawner.S.WarpInsanePlayer(mapID);

			IsInvulnerable = true;
			TeleportToPosition(CachedTransform.position);
			fade.FadeIn(4);

			float startMorale = Useful.GetCurrentMapType() == MapTypes.SECONDARY && GameSettings.S.STORY2IsMoraleHidden
					? 100f
					: UnityEngine.Random.Range(GameSettings.S.InsanityMinMoraleAfterSeizure, GameSettings.S.InsanityMaxMoraleAfterSeizure);

			// ChangeMorale takes a difference, so target minus current sets morale to the target.
			// Morale 3 with a start value of 40 adds 37.
			GameClient.player.PlayerData.ChangeMorale(startMorale - GameClient.player.PlayerData.Morale, DeathReason.DEMORALIZATION);
			GameClient.player.PlayerData.ChangeSatiation(-GameSettings.S.InsanitySatiationReductionAfterSeizure, DeathReason.STARVATION);

			// Lowers only health above the floor and never below it. With floor 20 and reduction
			// 30, 70 HP becomes 40, 35 HP becomes 20, and 15 HP stays 15.
			if (hitPoints > GameSettings.S.InsanityMinHitPointsAfterSeizure)
			{
				hitPoints = Mathf.Max(hitPoints - GameSettings.S.InsanityHealthReductionAfterSeizure, GameSettings.S.InsanityMinHitPointsAfterSeizure);
			}

			IsKnockedDown = true;

			if (blackoutDebuff != null)
            {
                blackoutDebuff.Clear(GameClient.player.PlayerData);
            }

			knockDownRecoveryTime = Time.time + GameSettings.S.InsanityKnockdownRecoveryPeriod;

			IsInvulnerable = false;
			// The setter acts only on change, so going false then true restarts the
			// invulnerability period from now; the false step also plays the health animation.
			IsInvulnerable = true;
		};

		UIMessageBox.Show(settings);
	}

	/// <summary>
	/// Closes all windows behind a black screen, advances the day clock by the sleeping hours,
	/// heals toward a cap, restores morale where morale is shown, lowers satiation down to a floor,
	/// and sets the earliest next sleep time. It always returns true.
	/// </summary>
	public bool Sleep(SleepSettingsData data)
	{
		GameObject obj = Instantiate(levelLoadFadeObj) as GameObject;
		LevelLoadFade fade = obj.GetComponent<LevelLoadFade>();
		fade.ClearScreen(Color.black);

		if (HUD.Instance != null)
		{
			HUD.Instance.OnAllWindowsClosure();
		}

		UIWindowsManager.CloseAllWindows(UIWindow.AnimationTypes.NONE, true);

		DayController.S.SleepHours(data.SleepingHours);

		// Hit points recovery
		float resultHP = hitPoints + data.HitPointsRecovery;
		// Healing is capped by the smaller of the data's cap and MaxHealth. With 40 HP, recovery
		// 50 and caps 70 and 100, the result 90 is cut to 70 and HealPlayer gets 30. Gains under 1
		// point are skipped.
		float maxPossibleHP = Mathf.Min(data.MaxHitPointsRecovery, GameClient.player.PlayerData.MaxHealth);

		if (resultHP > maxPossibleHP)
		{
			resultHP = maxPossibleHP;
		}

		if (resultHP - hitPoints >= 1)
		{
			HealPlayer(resultHP - hitPoints);
		}

		// Morale recovery
		if (Useful.GetCurrentMapType() == MapTypes.PRIMARY || !GameSettings.S.STORY2IsMoraleHidden)
		{
			GameClient.player.PlayerData.ChangeMorale(data.MoraleRecovery, DeathReason.SLEEP);
		}

		// Satiation reduction

		float resultSTF = GameClient.player.PlayerData.Satiation - data.SatiationReduction;
		// The floor is MinSatiationReduction but not below 0. Satiation 60 with reduction 30 and
		// floor 40 gives 30, raised to 40, a change of -20. If satiation is already under the
		// floor, the difference is negative and nothing is applied.
		float minPossibleSTF = Mathf.Max(data.MinSatiationReduction, 0);

		if (resultSTF < minPossibleSTF)
		{
			resultSTF = minPossibleSTF;
		}

		if (GameClient.player.PlayerData.Satiation - resultSTF >= 1)
		{
			GameClient.player.PlayerData.ChangeSatiation(resultSTF - GameClient.player.PlayerData.Satiation, DeathReason.SLEEP);
		}

		// SleepingBagMinSleepDelay is multiplied by 60 before being added to DayController's
		// CurrentFullTime.
		GameClient.player.PlayerData.NextSleepTime = DayController.S.CurrentFullTime + GameSettings.S.SleepingBagMinSleepDelay * 60;
		GameClient.player.PlayerStatistics.TotalSleepHours += data.SleepingHours;

		fade.FadeIn(2);

		return true;
	}

	public void PlayItemPickupSound(Vector3 position)
	{
		// Throttled on real time, so picking up several items at once plays the sound once per
		// ItemPickupSoundDelayTime; 0 means it has never played.
		if (ItemPickupSound != null && (nextItemPickupSoundPlayTime == 0f || Time.realtimeSinceStartup >= nextItemPickupSoundPlayTime))
		{
			AudioSource.PlayClipAtPoint(ItemPickupSound, position, 0.75f);
			nextItemPickupSoundPlayTime = Time.realtimeSinceStartup + GameSettings.S.ItemPickupSoundDelayTime;
		}
	}

	public void PreventHelperTicking()
	{
		// Pushes the next HelperSystem tick 10000 real seconds, just under three hours, into the
		// future.
		nextHelperSystemTickTime = Time.realtimeSinceStartup + 10000.0f;
	}

	/// <summary>
	/// Runs after every Awake and before the first Update. It restores saved HP (-1 means none
	/// saved), starts or resumes observer mode, builds the noise detector and aggression list,
	/// caches weapon and audio components, recreates bags for active recover-inventory tasks away
	/// from base, re-equips items, applies the permanent radiation debuff, sets layer collision
	/// ignores and starts the loading fade.
	/// </summary>
	void Start()
	{
		if (GoogleAnalyticsV4.instance != null)
		{
			GoogleAnalyticsV4.instance.StartSession();
			GoogleAnalyticsV4.instance.LogScreen("3D");
		}

		Statistics.OnNewSession();

		if (GameClient.player.PlayerData.SavedHitPoints != -1)
        {
            hitPoints = GameClient.player.PlayerData.SavedHitPoints;
        }

		if (ObserverModeRequested)
		{
			// A fresh request runs for ObserverModeDuration plus 1 s from now. Otherwise a
			// positive stored end time keeps observer mode on, and updateObserverMode ends it once
			// Time.time passes that value.
			GameClient.player.PlayerData.ObserverModeEndTime = Time.time + GameSettings.S.ObserverModeDuration + 1f;
			ObserverModeRequested = false;
			IsObserverMode = true;

			if (g != null)
			{
				g.OnObserverModeChanged();
			}
		}
		else if (GameClient.player.PlayerData.ObserverModeEndTime > 0)
		{
			IsObserverMode = true;

			if (g != null)
			{
				g.OnObserverModeChanged();
			}
		}

		// Compatibility mode uses the fixed compatibility distance, except on devices
		// Useful.IsJunkDevice reports, which keep the player's chosen VisibilityDistance.
		GameClient.player.PlayerData.FogVisibilityDistance = GlobalPlayerData.S.Settings.IsInCompatibilityMode && !Useful.IsJunkDevice() ? PlayerSettingsData.CompatibilityModeDistance : GlobalPlayerData.S.Settings.VisibilityDistance;

		noiseDetector = CachedGameObject.AddComponent<NoiseDetector>();
		Agression = new AgressionLevelSList(CachedTransform, noiseDetector.PlayerHearingRange, noiseDetector.PlayerMemoryModifier);

		IronsightsComponent = GetComponent<Ironsights>();
		PlayerWeaponsComponent = weaponObj.GetComponent<PlayerWeapons>();
		WeaponBehaviorComponent = PlayerWeaponsComponent.weaponOrder[PlayerWeaponsComponent.currentWeapon];

		aSources = GetComponents<AudioSource>();
		// The first AudioSource on this object; Update keeps its pitch equal to Time.timeScale. At
		// least one AudioSource must be present.
		otherfx = aSources[0];

		if (bPlayerDied)
		{
			bPlayerDied = false;
			IsRevived = true;
		}

		IsInvulnerable = true; // invulnerabilityEndTime will be initialized inside

		GameClient.player.InventorySlots.ForceWeaponIndex(GameClient.player.PlayerData.WeaponIndex);

		LoadedLevelName = Application.loadedLevelName;
		LocationEntryTime = Time.time;
		GameClient.player.CurrentMap = LoadedLevelName;
		
		CripplingAnomaly.ResetCounters();

		mainCamera = Camera.main;
		mainCamTransform = mainCamera.transform;
		WeaponCamera = weaponCameraObj.GetComponent<Camera>();

		if (!GameClient.S.IsAtBase)
		{
			IsGrassVisible = GlobalPlayerData.S.Settings.IsGrassVisible;

			// Offline, each bag's contents, position and rotation come from the saved
			// dropped-inventory file, and a bag is made only when that file loads and holds items.
			// Online, only the position from DroppedStorages is known and the bag gets an empty
			// storage.
			List<TaskData> dropTasks = new List<TaskData>();
			GameClient.player.tasksManager.GetTasks(TaskTypes.RECOVER_INVENTORY, BaseTaskData.States.ACTIVE, GameClient.player.LoadedLocationID, ref dropTasks);
			for (int i = 0; i < dropTasks.Count; ++i)
			{
				TaskData task = dropTasks[i];

				if (GameClient.S.IsOfflineMode())
				{
					DroppedItemsStorage droppedInventory = new DroppedItemsStorage();
					String droppedInventoryName = GetDroppedInventoryFileName(task.UserIndex);

					if (loadDroppedInventory(droppedInventory, droppedInventoryName) && droppedInventory.ItemsCount > 0)
					{
						GameObject playerBagObject = (GameObject)GameObject.Instantiate(PlayerBagPrefab);
						playerBagObject.transform.parent = g.GetObjectParent(playerBagObject);
						playerBagObject.transform.position = droppedInventory.SpawnPosition;
						playerBagObject.transform.rotation = Quaternion.Euler(droppedInventory.EulerAngles);

						PlayerBag playerBag = playerBagObject.GetComponent<PlayerBag>();
						playerBag.DroppedInventory = droppedInventory;

						// Converts the task's remaining server time into a real-time deadline: an
						// expiry 300 s away gives now plus 300.
						TimeSpan taskLifeTime = task.ExpirationTime - Shared.ServerTime.S.DateTime;
						playerBag.LiquidationTime = Time.realtimeSinceStartup + (float)taskLifeTime.TotalSeconds;
					}
				}
				else
				{
					Vector3 taskPos;
					if (player.DroppedStorages.TryGetValue(task.UserIndex, out taskPos))
					{
						GameObject playerBagObject = (GameObject)GameObject.Instantiate(PlayerBagPrefab);
						playerBagObject.transform.parent = g.GetObjectParent(playerBagObject);
						playerBagObject.transform.position = taskPos;

						PlayerBag playerBag = playerBagObject.GetComponent<PlayerBag>();
						playerBag.DroppedInventory = new DroppedItemsStorage(); ;

						TimeSpan taskLifeTime = task.ExpirationTime - Shared.ServerTime.S.DateTime;
						playerBag.LiquidationTime = Time.realtimeSinceStartup + (float)taskLifeTime.TotalSeconds;
					}
					else
					{
						Debug.Log("Can't create player bag #" + task.UserIndex);
					}
					
				}
			}
		}

		GameClient.player.InventorySlots.ReEquipItems();

		// Every Start applies this permanent, isolated radiation debuff; Arise applies the same
		// one again after clearing debuffs.
		var radiationDamage = new Debuffs.RadiationDamage(0f, null, 0f, 100f, 0f, 0.5f);
		radiationDamage.LastingForever = true;
		radiationDamage.IsIsolated = true;
		player.PlayerData.myDebuffsController.ApplyDebuff(radiationDamage);

		HUD.Instance.UpdateBelt();
		HUD.Instance.UpdateMorale(Mathf.RoundToInt(GameClient.player.PlayerData.Morale));
		HUD.Instance.UpdateSatiation(Mathf.RoundToInt(GameClient.player.PlayerData.Satiation));

		if (Useful.GetCurrentMapType() == MapTypes.SECONDARY)
		{
			HUD.Instance.UpdateVirusGrade(Debuffs.RadiationDamage.curRadationState);
		}

		if (ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholder != null)
		{
			PlaceholderPlacementController.AddToScene();
		}

		Time.timeScale = 1f;

		// These layer pairs stop colliding for the rest of the session, since
		// Physics.IgnoreLayerCollision changes a global setting.
		Physics.IgnoreLayerCollision(11, 12);
		Physics.IgnoreLayerCollision(12, 12);
		Physics.IgnoreLayerCollision(11, 9);
		Physics.IgnoreLayerCollision(9, 13);
		Physics.IgnoreLayerCollision(8, 2);
		Physics.IgnoreLayerCollision(8, 13);
		Physics.IgnoreLayerCollision(8, 12);
		Physics.IgnoreLayerCollision(8, 11);
		Physics.IgnoreLayerCollision(8, 10);
		Physics.IgnoreLayerCollision(8, 9);

		GameObject obj = Instantiate(levelLoadFadeObj) as GameObject;
		loadingFade = obj.GetComponent<LevelLoadFade>();
		loadingFade.ClearScreen(Color.black);
		// The screen starts black and Update begins a 2 s fade-in once 0.7 s of game time have
		// passed.
		this.loadingFadeInTime = Time.time + 0.7f;

		HUD.Instance.Crosshair.spriteName = aimingReticle != null ? aimingReticle.name : null;
		pickupReticleColor.a = 1f;
		if (crosshairEnabled)
		{
			reticleColor.a = 0.5f;
		}
		else
		{
			reticleColor.a = 0f;
			HUD.Instance.Crosshair.color = reticleColor;
		}
		HUD.Instance.UpdateHealth();
		
		if (Useful.GetCurrentMapType() == MapTypes.SECONDARY)
		{
			HUD.Instance.UpdateVirusPercent();
		}

		usePlayerHunger = false;
		usePlayerThirst = false;

		ProcessOverweightDebuff();
	}

	/// <summary>
	/// Ends observer mode once the end time passes, storing -1 as the end. Otherwise it passes g a
	/// factor that stays 1 until the last ObserverModeFadeTime seconds and then falls linearly, so
	/// 2 s left of a 4 s fade gives 0.5.
	/// </summary>
	private void updateObserverMode(float currentTime, Player player, GameSettings settings)
	{
		if (IsObserverMode)
		{
			if (currentTime >= player.PlayerData.ObserverModeEndTime)
			{
				player.PlayerData.ObserverModeEndTime = -1f;
				IsObserverMode = false;
				if (g != null)
				{
					g.OnObserverModeChanged();
				}
			}
			else
			{
				float remainingTime = player.PlayerData.ObserverModeEndTime - currentTime;
				float fadeFactor = remainingTime <= settings.ObserverModeFadeTime ? remainingTime / settings.ObserverModeFadeTime : 1f;

				if (g != null)
				{
					g.SetObserverModeFactor(fadeFactor);
				}
			}
		}
	}

	private bool bShowUI = true;
	private bool bCanMakeScreenshot = true;
	/// <summary>
	/// Update compares the top window's exact type with this, so an info box on top keeps
	/// multitouch allowed; subclasses of UIInfoBox do not match.
	/// </summary>
	private Type infoBoxType = typeof(UIInfoBox);

	[NonSerialized]
	float NextArtUpdateTime;
	[NonSerialized]
	private float ArtUpdatePeriod = 0.1f;

    /// <summary>
    /// Classes to keep and update mobs data.
    /// Dictionary doesn't allow access by index and can't be sorted.
    /// So for performance reasons there is also a list of such classes.
    /// </summary>
    private BetterList<MobDistanceData> mobDataList = new BetterList<MobDistanceData>();

    /// <summary>
    /// Runs in a fixed order: pending unload completion, the one-time sync, then blocking
    /// save-report and intro dialogs that freeze time and return early, followed by time-scale
    /// control, timed survival rules, window reports, debuff ticks, statistics, helper ticks,
    /// crafting, traps, weapon unblocking, hunger and thirst, virus grade display and range
    /// activation. curTime is scaled and stops while paused; cursefTime is real time and keeps
    /// running.
    /// </summary>
    private void Update()
	{
		float curTime = Time.time;
		float cursefTime = Time.realtimeSinceStartup;

		// The belt keys use the belt's slots in order.
		KeyCode[] beltKeys = { useBeltSlot1, useBeltSlot2, useBeltSlot3, useBeltSlot4, useBeltSlot5, useBeltSlot6 };
		for (int i = 0; i < beltKeys.Length; i++)
		{
			if (Input.GetKeyDown(beltKeys[i]) && HUD.Instance != null)
				HUD.Instance.UseBeltSlot(i);
		}

		// Completes a memory-warning unload: once the async operation is done it forces a
		// collection and restarts the 10 s cooldown.
		if (resourcesUloadTimeOperation != null && resourcesUloadTimeOperation.isDone)
		{
			GC.Collect();
			lastResourcesUnloadTime = cursefTime;
            resourcesUloadTimeOperation = null;
		}

		if (!bCompletedGameCenterSynchronization && GameClient.IsGameCenterAvailable)
		{
			GameClient.player.SynchronizeGameCenterData();
			bCompletedGameCenterSynchronization = true;
		}

		// A nonzero stamp schedules a periodic unload that repeats every 1800 real seconds.
		if (unusedAssetsUnloadTime != 0f && cursefTime >= unusedAssetsUnloadTime)
		{
			Resources.UnloadUnusedAssets();
			lastResourcesUnloadTime = cursefTime;
			unusedAssetsUnloadTime = cursefTime + 1800f;
		}

		// Each report freezes time once and shows a box whose callback restores time and clears
		// the flag. The early return keeps the rest of Update from running until then, and the
		// timeScale check stops the box from being opened again every frame.
		if (ReportSaveVersionsMismatch)
		{
			if (Time.timeScale != 0f)
			{
				Time.timeScale = 0f;
				UI.ShowSimpleMessageBox(Locale.Instance.Get("UI/SaveVersionsMismatchMessage").Replace("\\n", "\n"), UIMessageBox.BackgroundTypes.SUICIDE, () => 
				{
					Time.timeScale = 1f;
					FPSPlayer.ReportSaveVersionsMismatch = false;
				} );
			}

			return;
		}

		if (ReportCorruptedGlobalSave)
		{
			if (Time.timeScale != 0f)
			{
				Time.timeScale = 0f;
				UI.ShowSimpleMessageBox(Locale.Instance.Get("UI/CorruptedGlobalSaveMessage").Replace("\\n", "\n"), UIMessageBox.BackgroundTypes.SUICIDE, () =>
				{
					Time.timeScale = 1f;
					FPSPlayer.ReportCorruptedGlobalSave = false;
				});
			}

			return;
		}

		if (ReportCorruptedSave)
		{
			if (Time.timeScale != 0f)
			{
				Time.timeScale = 0f;
				// The checkpoint flag only picks which message text is shown; both flags are
				// cleared together when the box closes.
				UI.ShowSimpleMessageBox(Locale.Instance.Get(ReportCorruptedSaveCheckpointRecovery ? "UI/CorruptedSaveRecoveredFromCheckpointMessage" : "UI/CorruptedSaveMessage").Replace("\\n", "\n"), UIMessageBox.BackgroundTypes.SUICIDE, () =>
				{
					Time.timeScale = 1f;
					FPSPlayer.ReportCorruptedSave = false;
					FPSPlayer.ReportCorruptedSaveCheckpointRecovery = false;
				});
			}

			return;
		}

		// it's important to start intro check from main game scene to let it show rendered intro GUI
		if (GlobalPlayerData.S.IsStoryMode() && !GameClient.player.PlayerData.HasPlayerSeenIntro)
		{
			if (Time.timeScale != 0f)
			{
				Time.timeScale = 0f;
				StoryIntroWindow.OnClosed = delegate()
				{
					Time.timeScale = 1f;
					GameClient.player.PlayerData.HasPlayerSeenIntro = true;
				};
				UIWindowsManager.OpenWindow<StoryIntroWindow>(UIWindow.AnimationTypes.NONE, null, false);
			}

			return;
		}

		CraftController craftController = CraftController.Instance;
		PlaceholderPlacementController camController = PlaceholderPlacementController.Instance;
		UIWindow topWindow = UIWindowsManager.TopWindow;
		GameSettings settings = GameSettings.S;
		Player player = GameClient.player;

		// Any window on top, in the stack or animating counts as a parallel mode. Multitouch is
		// allowed when no placement controller exists and either crafting is open or no parallel
		// mode is active, and also when the exact top window is an info box.
		bool bHasParallelMode = UIWindowsManager.IsAnimating || !UIWindowsManager.IsStackEmpty || topWindow != null;
		bool bUseMultitouch = camController == null && (craftController != null || !bHasParallelMode);

		if (!bUseMultitouch && topWindow != null && topWindow.GetType() == infoBoxType)
		{
			bUseMultitouch = true;
		}

		UICamera.IsMultiTouchAllowed = bUseMultitouch;

		// Pausing/unpausing game time
		if (craftController == null || !craftController.IsCraftSpeedup)
		{
			// Time freezes while a parallel mode is active and is restored only from exactly 0 and
			// only if bPaused is false. During a craft speedup this block is skipped so the faster
			// scale is left alone.
			bool bIsTimePaused = bHasParallelMode;

			if (bIsTimePaused && Time.timeScale == 1f)
			{
				Time.timeScale = 0f;
			}
			else if(!bIsTimePaused && Time.timeScale == 0f && !bPaused)
			{
				Time.timeScale = 1f;
			}
		}

		if (!IsInitialized)
	   {
			// First frame only: the first helper tick is set for 1 real second later, and the
			// timed branches below that test IsInitialized start running.
			IsInitialized = true;
			nextHelperSystemTickTime = cursefTime + 1f;
	   }

		updateObserverMode(curTime, player, settings);

		if (loadingFadeInTime > 0f && curTime >= loadingFadeInTime)
		{
			loadingFadeInTime = 0f;
			loadingFade.FadeIn(2f);
		}

		if (IsInBattleMode && curTime >= battleModeEndTime)
		{
			IsInBattleMode = false;
		}

		// Waiting for knockdown recovery
		if (craftController == null && camController == null && !bHasParallelMode && knockDownRecoveryTime > 0f && curTime >= knockDownRecoveryTime)
		{
			knockDownRecoveryTime = 0f;
			IsKnockedDown = false;
			IsInsane = false;
		}

		if (nextInventoryButtonHilightTime != 0f && curTime >= nextInventoryButtonHilightTime)
		{
			hilightInventoryButton();
		}

		// Update artifact reactions
		if (cursefTime >= NextArtUpdateTime)
        {
            // Recomputes each carried artifact's reaction state from the current position every
            // 0.1 real seconds; a null list means no artifacts.
            List<Item> artifacts = player.Inventory.GetItemsByType(Item.Types.ARTIFACT);

            if (artifacts != null)
            {
                for (int i = 0; i < artifacts.Count; i++)
                {
                    ArtifactItem art = (ArtifactItem)artifacts[i];
                    art.CurrentReactionState = RandomAnomaly.GetArtifactReactions(art, CachedTransform.position);
                }
            }

            NextArtUpdateTime = cursefTime + ArtUpdatePeriod;
        }

        if (curTime >= nextIAPSynchronizationTime)
		{
			// Repeats every second of game time, so it stops while time is frozen;
			// ForceIAPSynchronization runs it at once and resets this schedule.
			player.PlayerData.SynchronizeIAP();
			nextIAPSynchronizationTime = curTime + 1f;
		}

		// Water is probed only on secondary maps, every 0.1 s of game time, and not once the
		// player is dead.
		if (IsInitialized && !IsDead && Useful.GetCurrentMapType() == MapTypes.SECONDARY && curTime >= nextWaterCheckTime)
		{
			WaterSpeedModifier = GetWaterSpeedModifier(CachedTransform.position, out IsInWater, out IsInPuddle, out WaterDepth, ref PuddleZoneType);
			nextWaterCheckTime = curTime + 0.1f;
		}

		if (IsInitialized && !IsDead && curTime >= nextOutOfBoundsCheckTime)
		{
			// Two-stage handling. When the downward probe finds no ground under the player, a
			// second ray looks for ground above; if found, the player is put 1.5 units above it. A
			// first failure only sets bOutOfBounds and waits PlayerOutOfBoundsCheckTimeLimit; a
			// second failure in a row deals hitPoints plus 100 untyped fall damage.
			float nextTime = settings.PlayerOutOfBoundsCheckPeriod;

			if (isPlayerOutOfBounds())
			{
				RaycastHit hitInfo;
				Vector3 playerPos = CachedTransform.position;

				float raycastRange = settings.PlayerOutOfBoundsCheckRayDistance;
				// The ray starts 2d above the player and is 2d long, so it finds only ground
				// between the player's height and 2d above it; with d = 10 it searches the 20
				// units above.
				playerPos.y += raycastRange * 2f;

				if (Physics.Raycast(playerPos, Vector3.down, out hitInfo, raycastRange * 2f, 1 << 10))
				{
					bOutOfBounds = false;
					TeleportToPosition(hitInfo.point + Vector3.up * 1.5f);
				}
				else if (bOutOfBounds)
				{
					ApplyDamage(null, hitPoints + 100f, Debuffs.DamageType.NOTYPE, DeathReason.FALL, false, CharacterDamage.DamageDirection.UNKNOWN_SIDE, false);
					bOutOfBounds = false;
				}
				else
				{
					nextTime = settings.PlayerOutOfBoundsCheckTimeLimit;
					bOutOfBounds = true;
				}
			}
			else
			{
				bOutOfBounds = false;
			}

			nextOutOfBoundsCheckTime = curTime + nextTime;
		}

		// Survival timers run only after the first frame, while the player is not invulnerable,
		// not waiting on knockdown recovery and time is not frozen.
		if (IsInitialized &&  !IsInvulnerable && knockDownRecoveryTime == 0f && Time.timeScale > 0f)
		{
			// Morale mechanics

			if (curTime >= nextMoralUpdateTime)
			{
				bool moraleConsumptionPossible = Useful.GetCurrentMapType() == MapTypes.PRIMARY || !settings.STORY2IsMoraleHidden;

				// On the very first pass nextMoralUpdateTime is 0, so nothing is consumed and only
				// the next check is scheduled.
				if (nextMoralUpdateTime > 0f && moraleConsumptionPossible)
				{
					// Opportunity to consume Morale is disabled at first game day
					if (player.PlayerData.Day > 1)
					{
						if (!player.IsBuilding)
						{
							player.PlayerData.ChangeMorale(-settings.MoraleReductionPercent.CurValue, DeathReason.DEMORALIZATION);
						}
					}

					// At or below the damage threshold, this sets the morale damage timer to the
					// current time so the damage check later in this frame fires.
					if (settings.CriticalMoraleDamage.CurValue > 0f && player.PlayerData.Morale <= settings.CriticalMoralePercentToApplyDamage.CurValue)
					{
						nextPlayerDamageTimeBecauseOfMorale = curTime;
					}
				}

				// Without morale consumption the check reruns every 0.1 s, so insanity and
				// blackout still follow the current morale.
				float nextMoralePeriod = 0.1f;

				if (moraleConsumptionPossible)
				{
					// Modificate next Morale check period, if needed

					nextMoralePeriod = settings.MoraleReductionPeriod.CurValue * player.PlayerData.Boosts.MoraleDecreaseSpeedFactor;

					if (GlobalPlayerData.S.CurrentGameMode == GameModes.ADVENTURE)
					{
						MapDescription map = MapsDescriptions.S.GetMapByID(GlobalPlayerData.S.CurrentMapID);

						if (map != null && map.MoraleDecreaseSpeedFactor != 0f)
						{
							nextMoralePeriod *= map.MoraleDecreaseSpeedFactor;
						}
					}

					WeaponItem currentWeapon = player.InventorySlots.GetWeapon(player.PlayerData.WeaponIndex);
					bool weaponHasSpecialEffect = currentWeapon != null && currentWeapon.SpecialEffectDurabilityCost > 0f;

					// Reads as morale near zero OR (a day controller exists, the player is away
					// from camp, has no weapon with a special-effect durability cost, and it is
					// night), because && binds tighter than ||.
					if (player.PlayerData.Morale <= 0.01f || DayController.S != null && !player.PlayerData.IsAroundCamp && !weaponHasSpecialEffect && DayController.S.CurrentDayTime == TimeOfTheDay.Night)
					{
						nextMoralePeriod *= settings.NightTimeMoraleReductionPeriodMultiplier.CurValue;
					}

					if (settings.CriticalSatiationPercentToIncreaseMoraleReductionSpeed.CurValue >= 0f && player.PlayerData.Satiation <= settings.CriticalSatiationPercentToIncreaseMoraleReductionSpeed.CurValue)
					{
						nextMoralePeriod *= settings.CriticalSatiationMoralePeriodMultiplier.CurValue;
					}
				}

				// These conditions are necessary for avoiding insanity warp when player is at inventory screen
				if (craftController == null && camController == null)
				{
					// Needs no surge in progress, no window, morale near zero and a live player,
					// and then succeeds with InsanityWarpProbability percent chance per check.
					// With 5, Random.value * 100 must be at most 5.
					if ((OutburstController.isInstantiated() && (!OutburstController.S.IsStarted || !OutburstController.S.IsInOutburst) || !OutburstController.isInstantiated()) &&
						!bHasParallelMode && player.PlayerData.Morale <= 0.01f && UnityEngine.Random.value * 100f <= settings.InsanityWarpProbability && !IsDead)
					{
						IsInsane = true;
					}
				}

				// Blackout

				if (player.PlayerData.Morale <= settings.CriticalMoralePercentToCauseInsanity.CurValue)
				{
					// Maps morale between 0 and the threshold onto 0.5..1. With a threshold of 20,
					// morale 10 gives 0.75 and morale 0 gives 0.5.
					float blackoutLevel = player.PlayerData.Morale / settings.CriticalMoralePercentToCauseInsanity.CurValue * 0.5f + 0.5f;

					// A single blackout debuff is created once and then upgraded; it is cleared
					// and dropped as soon as morale rises above the threshold.
					if (blackoutDebuff == null)
					{
						blackoutDebuff = new Debuffs.BlackoutDebuff(BlackoutTypes.DEFAULT, blackoutLevel, 10f, 0f, 1f);
						blackoutDebuff.LastingForever = true;
						blackoutDebuff.IsIsolated = true;
						player.PlayerData.ApplyDebuff(blackoutDebuff);
					}
					else
					{
						blackoutDebuff.UpgradeDebuff(blackoutLevel);
					}

					int rmorale = Mathf.RoundToInt(player.PlayerData.Morale);
					int rpercent = Mathf.RoundToInt(settings.CriticalMoralePercentToCauseInsanity.CurValue);

					// Warns when rounded morale equals the threshold, the threshold divided by
					// 1.5, or a third of it in integer division. A threshold of 30 warns at 30, 20
					// and 10.
					if (rmorale == rpercent || rmorale == Mathf.RoundToInt(settings.CriticalMoralePercentToCauseInsanity.CurValue / 1.5f) || rmorale == rpercent / 3)
					{
						HUD.Instance.ShowPopupMessage(Locale.Instance.Get("UI/Messages/InsanityWarning"), 3f, UIColors.Instance.CriticalPlayerMoraleColor);
					}
				}
				else if (blackoutDebuff != null)
				{
					blackoutDebuff.Clear(player.PlayerData);
					blackoutDebuff = null;
				}

				nextMoralUpdateTime = curTime + nextMoralePeriod;
			}

			// Morale fade (system signal to player)

			if (curTime >= nextMoraleFadeTime)
			{
				// Pulses repeat while the curve gives at least 0.1. Otherwise the next evaluation
				// waits until the next morale update instead of running every frame.
				float curMorale = player.PlayerData.Morale;
				float targetAlpha = MoraleFadeAlpha.Evaluate(curMorale);
				
				if (targetAlpha >= 0.1f)
				{
					if (HUD.Instance != null)
					{
						HUD.Instance.StartPainEffect(new Color(0f, 0f, 0f, targetAlpha), 0.75f, "DefaultMask");
					}

					nextMoraleFadeTime = curTime + MoraleFadePeriod.Evaluate(curMorale);
				}
				else
				{
					nextMoraleFadeTime = nextMoralUpdateTime;
				}
			}

			// Satiation mechanics

			if (curTime >= nextSatiationUpdateTime)
			{
				// The first pass only schedules. Later passes subtract the reduction, clamp at 0
				// and arm the starvation damage timer at or below the critical percent.
				if (nextSatiationUpdateTime > 0f)
				{
					player.PlayerData.Satiation -= settings.SatiationReductionPercent.CurValue;

					if (player.PlayerData.Satiation < 0f)
					{
						player.PlayerData.Satiation = 0f;
					}

					HUD.Instance.UpdateSatiation(Mathf.RoundToInt(player.PlayerData.Satiation));

					if (settings.CriticalSatiationDamage.CurValue > 0 && player.PlayerData.Satiation <= settings.CriticalSatiationPercent.CurValue)
					{
						nextPlayerDamageTimeBecauseOfSatiation = curTime;
					}
				}

				float nextSatiationPeriod = settings.SatiationReductionPeriod.CurValue;

				if (GlobalPlayerData.S.CurrentGameMode == GameModes.ADVENTURE)
				{
					MapDescription map = MapsDescriptions.S.GetMapByID(GlobalPlayerData.S.CurrentMapID);

					if (map != null && map.SatiationDecreaseSpeedFactor != 0f)
					{
						nextSatiationPeriod *= map.SatiationDecreaseSpeedFactor;
					}
				}

				// Low morale multiplies the satiation period, and a negative threshold turns this
				// off. With a multiplier of 0.5, a 60 s period becomes 30 s.
				if (settings.CriticalMoralePercentToIncreaseSatiationReductionSpeed.CurValue >= 0f && player.PlayerData.Morale <= settings.CriticalMoralePercentToIncreaseSatiationReductionSpeed.CurValue)
				{
					nextSatiationPeriod *= settings.CriticalMoraleSatiationPeriodMultiplier.CurValue;
				}

				nextSatiationUpdateTime = curTime + nextSatiationPeriod;
			}

			// Apply morale to health

			if (nextPlayerDamageTimeBecauseOfMorale > 0f && curTime >= nextPlayerDamageTimeBecauseOfMorale)
			{
				// While the value stays at or below its threshold, damage repeats every configured
				// period; rising above it disarms the timer by setting it to 0. Observer mode
				// skips the damage but not the rescheduling.
				if (player.PlayerData.Morale > settings.CriticalMoralePercentToApplyDamage.CurValue)
				{
					nextPlayerDamageTimeBecauseOfMorale = 0f;
				}
				else
				{
					if (!IsObserverMode)
					{
						player.PlayerData.ApplyDamage(null, settings.CriticalMoraleDamage.CurValue, Debuffs.DamageType.PHYSICAL, false, DeathReason.DEMORALIZATION, false, false, 0f, new Color(0f, 0f, 0f, 0f));
					}
					nextPlayerDamageTimeBecauseOfMorale = curTime + settings.CriticalMoraleDamagePeriod.CurValue;
				}
			}

			// Apply satiation to health

			if (nextPlayerDamageTimeBecauseOfSatiation > 0f && curTime >= nextPlayerDamageTimeBecauseOfSatiation)
			{
				// Same rule as the morale damage timer, applied to satiation with starvation as
				// the death reason.
				if (player.PlayerData.Satiation > settings.CriticalSatiationPercent.CurValue)
				{
					nextPlayerDamageTimeBecauseOfSatiation = 0f;
				}
				else
				{
					if (!IsObserverMode)
					{
						player.PlayerData.ApplyDamage(null, settings.CriticalSatiationDamage.CurValue, Debuffs.DamageType.PHYSICAL, false, DeathReason.STARVATION, false, false, 0f, new Color(0f, 0f, 0f, 0f));
					}
					nextPlayerDamageTimeBecauseOfSatiation = curTime + settings.CriticalSatiationDamagePeriod.CurValue;
				}
			}
		}

		// Put level up and day complete messages here, because it needs to open hud and message box windows, which can't be closed during surge

		if (player.PlayerData.ReportLevelUp && player.PlayerData.ItemRewards != null && topWindow == null && !UI.IsInputBlocked && !UIWindowsManager.IsAnimating && craftController == null && camController == null)
		{
			// Shown only when nothing else is on screen. The rewards are handed to the window, and
			// the report is cleared before opening so it opens once.
			LevelUpWindow.ItemRewards = player.PlayerData.ItemRewards;
			player.PlayerData.ReportLevelUp = false;
			player.PlayerData.ItemRewards = null;
			UIWindowsManager.OpenWindow<LevelUpWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE, null, false);
		}

		if (player.PlayerData.ReportDaySurvival && canOpenSurvivalWindow())
		{
			// Only story mode with a report loaded from a save asks about skills. Both answers
			// start the next day, the left one only after the skills window closes. The report
			// flag itself is not cleared here.
			bool showUpgradeMessage = GlobalPlayerData.S.IsStoryMode() && player.PlayerData.DaySurvivalReportLoadedFromGameSave;

			if (showUpgradeMessage)
            {
				UIMessageBoxSettings messageBoxSettings = new UIMessageBoxSettings();
				messageBoxSettings.Mode = UIMessageBox.Modes.YES_NO;
				messageBoxSettings.Message = Locale.Instance.Get("UI/SurvivalMessageBox/Message");
				messageBoxSettings.LeftButtonText = Locale.Instance.Get("UI/SurvivalMessageBox/UpgradeSkills");
				messageBoxSettings.RightButtonText = Locale.Instance.Get("UI/SurvivalMessageBox/Continue");
				messageBoxSettings.OnLeftButtonClick = () => 
				{
					StoryModeSkillsWindow.OnClosed = () =>
					{
						player.StartNextDay();
					};
					UIWindowsManager.OpenWindow<StoryModeSkillsWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
				};

				messageBoxSettings.OnRightButtonClick = () =>
				{
					player.StartNextDay();
				};

				UIMessageBox.Show(messageBoxSettings);
            }
            else
            {
                openSurvivalWindow();
			}
		}

		// Debuffs tick every frame whatever the time scale or dialog state below the early
		// returns.
		player.PlayerData.myDebuffsController.Tick();

		if (IsInitialized && curTime >= nextFOWUpdateTime)
		{
			MiniMapWindow.ProcessPlayerMovement();
			nextFOWUpdateTime = curTime + 0.1f;
		}
		
		// Counts whole real seconds of play in TotalGameTime; the first pass only schedules.
		if (cursefTime >= nextGameTimeUpdate)
		{
			if (nextGameTimeUpdate > 0)
			{
				player.PlayerStatistics.TotalGameTime++;
			}
			nextGameTimeUpdate = cursefTime + 1f;
		}

		if (IsInitialized && curTime >= nextTravelledDistanceUpdateTime)
		{
			// Adds the straight-line distance since the last sample to three statistics every 0.1
			// s of game time.
			float travelled = Vector3.Distance(CachedTransform.position, LastKnownPosition);
			player.PlayerStatistics.TravelledDistance += travelled;
			player.PlayerStatistics.TravelledDistancePerDay += travelled;
			player.PlayerStatistics.CurrentPlaythroughTravelledDistance += travelled;
			LastKnownPosition = CachedTransform.position;
			nextTravelledDistanceUpdateTime = curTime + 0.1f;
		}

		// Ticks the helper system on real time with the delay it reports, while the player is
		// alive.
		if (IsInitialized && !IsDead && cursefTime >= nextHelperSystemTickTime)
		{
			HelperSystem.S.Tick();
			nextHelperSystemTickTime = cursefTime + HelperSystem.S.UpdateDelay;
		}

		//---------------------------------------
		//  Crafting
		//---------------------------------------

        if (IsInitialized)
		{
            // Crafting progress updates once per game second, or every frame while time runs
            // faster than normal.
            if (curTime >= nextCraftedItemsUpdateTime || Time.timeScale > 1f)
            {
                player.UpdateCraftedItemsProgress();
                nextCraftedItemsUpdateTime = curTime + 1f;
            }
        }
		
		if (IsInitialized && curTime >= nextTrapsTickTime)
		{
			// Traps whose Tick returns false have their game objects destroyed here, once per game
			// second.
			for (int i = 0; i < TrapTrigger.AllTraps.size; ++i)
			{
				TrapTrigger tt = TrapTrigger.AllTraps[i];
				if (tt.TrapInstance != null)
				{
					if (!tt.TrapInstance.Tick())
					{
						Destroy(tt.CachedGameObject);
					}
				}
			}
			nextTrapsTickTime = curTime + 1f;
		}

		if (bInvulnerable && curTime >= invulnerabilityEndTime)
		{
			IsInvulnerable = false;
		}

		// Lifts a BlockWeapons block on real time. If the callback blocks weapons again, its newly
		// stored action is kept.
		if (AreWeaponsBlocked && weaponsUnblockTime > 0f && cursefTime >= weaponsUnblockTime)
		{
			AreWeaponsBlocked = false;
			weaponsUnblockTime = 0f;

			if (weaponsUnblockAction != null)
			{
				weaponsUnblockAction();

				if (!AreWeaponsBlocked)
				{
					weaponsUnblockAction = null;
				}
			}
		}



		otherfx.pitch = Time.timeScale;

		// Hold mode has no zoom delay, both uses 0.4 s, and toggle uses 999 s.
		switch (IronsightsComponent.zoomMode)
		{
			case Ironsights.zoomType.both:
				zoomDelay = .4f;
				break;
			case Ironsights.zoomType.hold:
				zoomDelay = 0f;
				break;
			case Ironsights.zoomType.toggle:
				zoomDelay = 999f;
				break;
		}

		// Regeneration is per frame, scaled by deltaTime, starting healthRegenDelay seconds after
		// the last damage; HealPlayer caps the result at MaxHP.
		if (regenerateHealth && hitPoints < player.PlayerData.MaxHP && (timeLastDamaged + healthRegenDelay < curTime))
		{
			HealPlayer(healthRegenRate * Time.deltaTime);
		}

		if (usePlayerHunger)
		{
			if ((lastHungerTime + hungerInterval < curTime))
			{
				UpdateHunger(1);
			}

			// At full hunger, starveAmt (negative by default) goes through HealPlayer every
			// starveInterval, with a pain flash and death below 1 HP. Each tick also counts as
			// damage, which delays regeneration.
			if ((hungerPoints == maxHungerPoints) && (lastStarveTime + starveInterval < curTime) && (hitPoints > 0))
			{
				HealPlayer(starveAmt);
				if (HUD.Instance != null)
				{
					HUD.Instance.StartPainEffect(PainColor, 0.75f, "DefaultMask");
				}

				if (hitPoints < 1)
				{
					Die(DeathReason.STARVATION);
				}

				timeLastDamaged = curTime;
				lastStarveTime = curTime;
			}
		}

		if (usePlayerThirst)
		{
			if ((lastThirstTime + thirstInterval < curTime))
			{
				UpdateThirst(1);
			}

			if ((thirstPoints == maxThirstPoints) && (lastThirstDamTime + thirstDamInterval < curTime) && (hitPoints > 0))
			{
				HealPlayer(thirstDamAmt);
				if (HUD.Instance != null)
				{
					HUD.Instance.StartPainEffect(PainColor, 0.75f, "DefaultMask");
				}

				if (hitPoints < 1)
				{
					Die(DeathReason.THIRST);
				}

				timeLastDamaged = curTime;
				lastThirstDamTime = curTime;
			}
		}

		int newVirusGrade = Debuffs.RadiationDamage.curRadationState;

		// A rise from grade 0 to any positive grade counts as one new infection; -1 on the first
		// frame never matches.
		if (oldVirusGrade == 0 && newVirusGrade > 0)
		{
			player.PlayerStatistics.TotalViralInfectionsCount++;
		}

		if (Useful.GetCurrentMapType() == MapTypes.SECONDARY && HUD.Instance != null)
		{
			if(newVirusGrade != oldVirusGrade)
			{
				HUD.Instance.UpdateVirusGrade(newVirusGrade);
			
				// The grade popup is skipped on the first frame, when oldVirusGrade is still -1.
				if (oldVirusGrade != -1)
				{
					HUD.Instance.ShowPopupMessage(Locale.Instance.Get("STORY2/VirusGradeMessage/" + newVirusGrade), 1f, Color.white);
				}
			}
			
			HUD.Instance.UpdateVirusPercent();

			if (newVirusGrade > oldVirusGrade)
			{
				HUD.Instance.PlayCriticalVirusChangeAnimation();
			}
		}

		oldVirusGrade = newVirusGrade;

		UpdateObjectRangeActivation();
	}

    /// <summary>
    /// Each frame, compares squared distances to the player against the visibility distance to
    /// toggle respawnable objects and anomalies, collects visible mobs, gives their audio sources
    /// priorities in sorted order, and turns displacement on only when a visible mob reports
    /// IsInvisibleMob. It does nothing without g.
    /// </summary>
    private void UpdateObjectRangeActivation()
    {
        if (g == null)
        {
            return;
        }
		
        bool hasMobs = false;

        // Mobs use a radius 15 units shorter: with visibility 60, mobs count within 45 units (2025
        // squared) and other objects within 60 (3600).
        float visibilityDistance = GlobalPlayerData.S.Settings.VisibilityDistance;
        float sqrMaxDistance = visibilityDistance * visibilityDistance;
        float mobDistance = visibilityDistance - 15f;         // reduced a bit because mobs will be activated through AI, so constant activation of their components
        float sqrMobDistance = mobDistance * mobDistance;      // increases CPU usage for every behaviour

        Vector3 playerPos = CachedTransform.position;

        mobDataList.Clear();

		Transform tr = null;
		GameObject playerObj = null;
		var lockSet = SpawnRandomizerServer.LockedTransforms;
		var hiddenSet = MasterSpawner.S.AllTriggerableObjects;
		bool isMob = false, isVisible = false, activeTarget = false;
		float sqrDist = 0f, allowedDist = 0f;

		foreach (var curr in RespawnableObject.ActiveObjectsSet)
		{
			isMob = curr.GetObjectType() == RespawnableObject.Types.MOB;

			// Non-mobs that cannot be deactivated are skipped entirely; mobs are always measured
			// so visible ones can be sorted.
			if (!isMob && !curr.CanBeDeactivated())
			{
				continue;
			}

			tr = curr.transformRef;
			playerObj = curr.gameObjectRef;
			sqrDist = (tr.position - playerPos).sqrMagnitude;
			allowedDist = isMob ? sqrMobDistance : sqrMaxDistance;
			isVisible = sqrDist < allowedDist;

			// Condition needed to eliminate following case: there is a crate or player corpse near unlimited chest, after such chest is opened normally, crate (or corpse) can
			// suddenly wake up after reopening location.
			if (isVisible && !playerObj.activeSelf && lockSet.Contains(tr))
			{
				continue;
			}

			if (isMob)
			{
				if (isVisible)
				{
					mobDataList.Add(new MobDistanceData(curr, sqrDist));
				}

				// mob can't become inactive, it is maintained by AI
				if (!curr.CanBeDeactivated())
				{
					continue;
				}
			}

			// there are a number of objects, which can't be hidden (placeholders to prevent overlapping, ambient sounds etc.)
			activeTarget = isVisible && !hiddenSet.Contains(playerObj);

			// LOD check
			if (!curr.SwapLOD(isVisible))
			{
				// An activation change is queued only when SwapLOD returns false and the current
				// active state differs from the target.
				if (playerObj.activeSelf != activeTarget)
				{
					changedObjectsMap.Add(curr, activeTarget);
				}
			}
		}

		foreach (var curr in changedObjectsMap)
		{
			// Each object hears OnBeforeStateChange with its new state before SetActive applies
			// it.
			curr.Key.OnBeforeStateChange(curr.Value);
			curr.Key.CachedGameObject.SetActive(curr.Value);
		}

		changedObjectsMap.Clear();

		// Priorities run 100, 101 and so on, up to 255, along the sorted list. Lower AudioSource
		// priority numbers are more important, so the first mob in comparator order gets the most
		// important priority.
		int prio = 100;

		mobDataList.Sort(MobDistanceData.Comparator);
		MobDistanceData mobData;

		for (int i = 0; i < mobDataList.size; ++i)
        {
            mobData = mobDataList.buffer[i];
			mobData.Controller.GetAudioSources(ref audioSourcesList);

			for (int j = 0; j < audioSourcesList.size; ++j)
			{
				audioSourcesList[j].priority = prio;
			}

			if (prio < 255)
			{
				prio++;
			}

			if (!hasMobs && mobData.Controller.IsInvisibleMob())
			{
				hasMobs = true;
			}
        }

		float anomalyMaxDistance = 0f;
		RandomAnomaly curA = null;

		for (int i = 0; i < RandomAnomaly.AnomaliesList.size; ++i)
		{
			curA = RandomAnomaly.AnomaliesList[i];
			tr = curA.CachedTransform;
			playerObj = curA.CachedGameObject;

			// this calculation is needed to prevent inactivation of big anomalies (which project field on large areas around 
			// them) when camera is inside their field, but attraction point is out of visibility range
			anomalyMaxDistance = visibilityDistance + curA.mySize;
			anomalyMaxDistance *= anomalyMaxDistance;

			// A large anomaly stays active while the player is within its field. Visibility 60 and
			// size 20 give 80 units, compared as 6400 squared.
			isVisible = (tr.position - playerPos).sqrMagnitude < anomalyMaxDistance;

			if (isVisible && !playerObj.activeSelf && lockSet.Contains(tr))
			{
				continue;
			}

			activeTarget = isVisible && !hiddenSet.Contains(playerObj);
			if (playerObj.activeSelf != activeTarget)
			{
				playerObj.SetActive(activeTarget);
			}
        }

        g.IsDisplacementAllowed = hasMobs;
        g.DisplaceCamera.enabled = hasMobs;
    }

	/// <summary>
	/// Runs per physics step. It updates radiation, polls hotkeys when QTE mode is off, hides or
	/// shows the crosshair according to reload and zoom state, sets its alpha, restores the aiming
	/// reticle, and latches the use input.
	/// </summary>
	void FixedUpdate()
	{
		RadiationEffectController.UpdateRadiation(CachedTransform.position, NearbyAnomalyMaxDistance);

		if (!QTEMode)
		{
			if (Input.GetKey(openInventoryWindow) && HUD.Instance.InventoryButton.IsClickable)
			{
				HUD.Instance.InventoryButton.IsChecked = !HUD.Instance.InventoryButton.IsChecked;
			}

			if (Input.GetKey(QTETest))
			{
				QTEMode = !QTEMode;
			}

			if (Input.GetKey(restartScene))
			{
				Restart();
			}
		}

		//
		//  show/hide reticle due to weapon states
		//
		if (IronsightsComponent.reloading || zoomed)
		{
			// Hidden during reload or zoom unless the weapon has a melee swing delay or the player
			// is unarmed; crosshairVisibleState stops the HUD from being set again each step.
			if (WeaponBehaviorComponent.meleeSwingDelay == 0 && !WeaponBehaviorComponent.unarmed && crosshairVisibleState)
			{
				HUD.Instance.Crosshair.Visible = false;
				crosshairVisibleState = false;
			}
		}
		else if ((WeaponBehaviorComponent.bulletsPerClip != WeaponBehaviorComponent.bulletsToReload
			&& WeaponBehaviorComponent.reloadLastStartTime + WeaponBehaviorComponent.reloadLastTime < Time.time)
			|| (WeaponBehaviorComponent.bulletsPerClip == WeaponBehaviorComponent.bulletsToReload))
		{
			// Shown again once the magazine is full or the last reload's time has elapsed, and
			// only 0.2 s after zoomStopTime.
			if (!crosshairVisibleState && zoomStopTime + .2f < Time.time)
			{
				HUD.Instance.Crosshair.Visible = true;
				crosshairVisibleState = true;
			}
		}

		if (crosshairEnabled)
		{
			if (WeaponBehaviorComponent.showAimingCrosshair)
			{
				reticleColor.a = 0.5f;
				HUD.Instance.Crosshair.color = reticleColor;
			}
			else
			{
				reticleColor.a = 0;
				HUD.Instance.Crosshair.color = reticleColor;
			}
		}
		else
		{
			reticleColor.a = 0;
			HUD.Instance.Crosshair.color = reticleColor;
		}

		if (crosshairTextureState)
		{
			UpdateReticle(true);
		}

		// The use key, or a PickItem request that is consumed here, sets pickUpBtnState to false
		// for this step; otherwise it is true.
		if (Input.GetKey(use) || PickItem)
		{
			pickUpBtnState = false;
			PickItem = false;
		}
		else
		{
			pickUpBtnState = true;
		}

		HUD.Instance.CanPickItem = false;
	}

	/// <summary>
	/// Starts a fade that reloads the level, sets restarting, and disables every MonoBehaviour
	/// under the children objects, including inactive-free ones found by GetComponentsInChildren.
	/// </summary>
	public void Restart()
	{
		Time.timeScale = 1;

		GameObject inter = Instantiate(levelLoadFadeObj) as GameObject;
		inter.GetComponent<LevelLoadFade>().FadeAndLoadLevel(Color.black, 2f);

		restarting = true;

		foreach (GameObject childObj in children)
		{
			Component[] components = childObj.GetComponentsInChildren<MonoBehaviour>();

			foreach (Component c in components)
			{
				MonoBehaviour behaviour = c as MonoBehaviour;

				if (behaviour)
				{
					behaviour.enabled = false;
				}
			}
		}
	}

	private Color reticleColor = Color.white;
	private Color pickupReticleColor = Color.white;

	/// <summary>
	/// false switches to the pickup texture and colour and sets crosshairTextureState. true
	/// restores the aiming reticle and clears the state, which FixedUpdate does on the next step
	/// while the state is set.
	/// </summary>
	private void UpdateReticle(bool reticleType)
	{
		if (!reticleType)
		{
			HUD.Instance.Crosshair.spriteName = pickupTex != null ? pickupTex.name : null;
			HUD.Instance.Crosshair.color = pickupReticleColor;
			crosshairTextureState = true;
		}
		else
		{
			HUD.Instance.Crosshair.spriteName = aimingReticle != null ? aimingReticle.name : null;
			HUD.Instance.Crosshair.color = reticleColor;
			crosshairTextureState = false;
		}
	}

	/// <summary>
	/// Does nothing below 1 HP. It caps at MaxHP and plays the health animation only when the real
	/// gain is 5 or more: 95 of 100 HP healed by 20 gains 5. Negative amounts lower HP, which is
	/// how the hunger and thirst ticks hurt.
	/// </summary>
	public void HealPlayer(float healAmt)
	{
		if (hitPoints < 1)
		{
			return;
		}

		float healthPointGain = healAmt;

		if (hitPoints + healAmt > player.PlayerData.MaxHP)
		{
			healthPointGain = player.PlayerData.MaxHP - hitPoints;
			hitPoints = player.PlayerData.MaxHP;
		}
		else
		{
			hitPoints += healAmt;
		}

		HUD.Instance.UpdateHealth();

		if (healthPointGain >= 5)
		{
			HUD.Instance.PlayCriticalHealthChangeAnimation();
		}
	}

	/// <summary>
	/// Caps at maxHungerPoints and stamps lastHungerTime, which sets the next automatic increase in
	/// Update. Does nothing below 1 HP.
	/// </summary>
	public void UpdateHunger(float hungerAmt)
	{
		if (hitPoints < 1)
		{
			return;
		}

		if (hungerPoints + hungerAmt > maxHungerPoints)
		{
			hungerPoints = maxHungerPoints;
		}
		else
		{
			hungerPoints += hungerAmt;
		}

		lastHungerTime = Time.time;
	}

	/// <summary>
	/// Same as UpdateHunger for thirst: capped at maxThirstPoints, with lastThirstTime restarting
	/// the interval.
	/// </summary>
	public void UpdateThirst(float thirstAmt)
	{
		if (hitPoints < 1)
		{
			return;
		}

		if (thirstPoints + thirstAmt > maxThirstPoints)
		{
			thirstPoints = maxThirstPoints;
		}
		else
		{
			thirstPoints += thirstAmt;
		}

		lastThirstTime = Time.time;
	}

	/// <summary>
	/// Monster damage with a type starts battle mode even if the player is invulnerable. Typed
	/// damage is scaled by the stored modifier for its type (1 if none), FullResistance, vitality
	/// protection and that type's boost. Untyped damage is applied raw, except negative untyped
	/// amounts, which are scaled as healing. Then HP clamps at 0, armor wears, HUD, pain and camera
	/// kick react, and below 1 HP Die runs.
	/// </summary>
	public void ApplyDamage(Transform attacker, float damage, Debuffs.DamageType damageType, DeathReason source, bool bFromDebuff,
		CharacterDamage.DamageDirection damageDirection = CharacterDamage.DamageDirection.UNKNOWN_SIDE, bool bRangedAttack = false, Color? painColor = null)
	{
		if (source == DeathReason.MONSTER && damageType != Debuffs.DamageType.NOTYPE)
		{
			SetBattleMode();
		}

		if (IsInvulnerable)
		{
			return;
		}

		if (hitPoints < 1)
		{
			return;
		}

		if (damageType != Debuffs.DamageType.NOTYPE)
		{
			float resistanceModifier = 1f;
			Dictionary<Debuffs.DamageType, float> resistances = player.PlayerData.DamageModificators;
			if (!resistances.TryGetValue(damageType, out resistanceModifier))
			{
				resistanceModifier = 1f;
			}

			resistanceModifier *= player.PlayerData.FullResistance;

			// A modifier of 0.8, FullResistance 1 and vitality 50 with protection 0.01 give 0.8 /
			// 1.5 ≈ 0.53, so 30 damage becomes 16.
			resistanceModifier /= (1f + player.PlayerData.VitalityValue * VitalityProtection);

			switch (damageType)
			{
				case Debuffs.DamageType.BIO:
					resistanceModifier *= player.PlayerData.Boosts.BioProtectionFactor;
					break;
				case Debuffs.DamageType.CHEMICAL:
					resistanceModifier *= player.PlayerData.Boosts.ChemicalProtectionFactor;
					resistanceModifier *= player.PlayerData.Boosts.PoisonDamageFactor;
					break;
				case Debuffs.DamageType.ELECTRIC:
					resistanceModifier *= player.PlayerData.Boosts.ElectricalProtectionFactor;
					break;
				case Debuffs.DamageType.PSI:
					resistanceModifier *= player.PlayerData.Boosts.PsiProtectionFactor;
					break;
				case Debuffs.DamageType.RADIATION:
					resistanceModifier *= player.PlayerData.Boosts.RadiationProtectionFactor;
					break;
				case Debuffs.DamageType.TERMAL:
					resistanceModifier *= player.PlayerData.Boosts.ThermalProtectionFactor;
					break;
			}

			damage *= resistanceModifier;

			if (damage >= 2f && source != DeathReason.STARVATION && source != DeathReason.DEMORALIZATION)
			{
				ShowPopupDamage(damage, damageType);
			}

			if (damage > GameClient.player.PlayerStatistics.MaxTakenDamage)
			{
				GameClient.player.PlayerStatistics.MaxTakenDamage = damage;
			}

			GameClient.player.PlayerStatistics.TotalSustainedDamage += damage;

			if (damage > 0f && source == DeathReason.MONSTER && !bFromDebuff)
			{
				if (!bRangedAttack)
				{
					HUD.Instance.ShowDamageMarks(damageDirection);
				}
				else if (attacker != null)
				{
					HUD.Instance.ShowRangedMobIndicator(attacker);
				}
			}
		}
		else if (damage < 0)
		{
			damage *= player.PlayerData.Boosts.HealingMedicineEfficiencyFactor;
		}

		timeLastDamaged = Time.time;

		int frameRateRight = 0;
		int frameRateForward = 0;
		// The HP actually lost, capped at the current HP, used for the animation check. 30 damage
		// at 20 HP counts as 20.
		float trueDamage = hitPoints - damage < 0 ? hitPoints : damage;
		hitPoints -= damage;

		if (hitPoints < 0)
		{
			hitPoints = 0;
		}

		if (damageType != Debuffs.DamageType.NOTYPE)
		{
			// Slots 1, 4 and 10 are read as helmet, vest and legs and wear only if they resist
			// this damage type. On secondary maps every armor item in slots 40 to 46 also wears,
			// whatever its resistances.
			ArmorItem helmet = GameClient.player.InventorySlots.GetItemForSlot(1) as ArmorItem;
			ArmorItem vest = GameClient.player.InventorySlots.GetItemForSlot(4) as ArmorItem;
			ArmorItem legs = GameClient.player.InventorySlots.GetItemForSlot(10) as ArmorItem;

			if (helmet != null && helmet.HasResist(damageType))
			{
				lowerArmorDurability(helmet, damage);
			}

			if (vest != null && vest.HasResist(damageType))
			{
				lowerArmorDurability(vest, damage);
			}

			if (legs != null && legs.HasResist(damageType))
			{
				lowerArmorDurability(legs, damage);
			}

			if (Useful.GetCurrentMapType() == MapTypes.SECONDARY)
			{
				for (int i = 0; i < 7; ++i)
				{
					Item item = GameClient.player.InventorySlots.GetItemForSlot(40 + i);

					if (item != null && item.Type == Item.Types.ARMOR)
					{
						lowerArmorDurability((ArmorItem)item, damage);
					}
				}
			}
		}

		HUD.Instance.UpdateHealth();

		if (trueDamage >= 5)
		{
			HUD.Instance.PlayCriticalHealthChangeAnimation();
		}

		if (damage >= 2)
		{
			// A pain colour with alpha 0.02 or less suppresses the flash; null uses PainColor.
			if (painColor == null || painColor.Value.a > 0.02f)
			{
				if (HUD.Instance != null)
				{
					HUD.Instance.StartPainEffect(painColor != null ? painColor.Value : PainColor, 0.75f, "DefaultMask");
				}
			}
		}

		if (damage >= 2 && source != DeathReason.STARVATION && source != DeathReason.DEMORALIZATION)
		{
			// Pain clips are throttled by gotHitTimer to one every 0.5 to 0.75 s. The big clip
			// plays below 40 HP or above 30 damage, and the drown clip while holding breath.
			// Starvation and demoralization damage play no sound and no kick.
			if (!FPSWalkerComponent.holdingBreath)
			{
				if (Time.time > gotHitTimer && painBig && painLittle)
				{
					if (hitPoints < 40 || damage > 30)
					{
						AudioSource.PlayClipAtPoint(painBig, mainCamTransform.position);
						gotHitTimer = Time.time + UnityEngine.Random.Range(0.5f, 0.75f);
					}
					else
					{
						AudioSource.PlayClipAtPoint(painLittle, mainCamTransform.position);
						gotHitTimer = Time.time + UnityEngine.Random.Range(0.5f, 0.75f);
					}
				}
			}
			else
			{
				if (Time.time > gotHitTimer && painDrown)
				{
					AudioSource.PlayClipAtPoint(painDrown, mainCamTransform.position);
					gotHitTimer = Time.time + UnityEngine.Random.Range(0.5f, 0.75f);
				}
			}

			frameRateRight = UnityEngine.Random.Range(100, -100);
			// Kick values are pushed away from zero to at least 50 in size: 20 becomes 50 and -30
			// becomes -50, while 0 stays 0.
			if (frameRateRight < 50 && frameRateRight > 0)
			{
				frameRateRight = 50;
			}
			if (frameRateRight < 0 && frameRateRight > -50)
			{
				frameRateRight = -50;
			}

			frameRateForward = UnityEngine.Random.Range(100, -100);
			if (frameRateForward < 50 && frameRateForward > 0)
			{
				frameRateForward = 50;
			}
			if (frameRateForward < 0 && frameRateForward > -50)
			{
				frameRateForward = -50;
			}

			// With the default painScreenKickAmt of 0.016 the divisor is 0.16, so 2 damage already
			// gives 12.5 (4.2 when zoomed). Both are clamped to 0.15.
			float force;
			if (zoomed)
			{
				force = (damage / (painScreenKickAmt * 10)) / 3;
			}
			else
			{
				force = (damage / (painScreenKickAmt * 10));
			}

			force = Mathf.Clamp(force, 0, 0.15f);

			Kick(frameRateRight, frameRateForward, force);
		}

		if (hitPoints < 1.0f)
		{
			Die(source);
		}
	}

	/// <summary>
	/// Ends invulnerability and zeroes HP, then calls Die with bSuicide, which skips death rewards
	/// and death counters and takes the suicide path in showDeathBox. Die can still offer a VIP
	/// resurrection first.
	/// </summary>
	public void Suicide()
	{
		IsInvulnerable = false;
		hitPoints = 0;

		if (HUD.Instance != null)
		{
			HUD.Instance.UpdateHealth();
			HUD.Instance.PlayCriticalHealthChangeAnimation();
		}

		if (painBig)
		{
			AudioSource.PlayClipAtPoint(painBig, mainCamTransform.position);
		}

		Die(DeathReason.SUICIDE, true);
	}

	/// <summary>
	/// Same as Suicide but reports GUNNED_DOWN without the suicide flag, so rewards, counters and
	/// the death window apply.
	/// </summary>
	public void Annihilate()
	{
		IsInvulnerable = false;
		hitPoints = 0;

		if (HUD.Instance != null)
		{
			HUD.Instance.UpdateHealth();
			HUD.Instance.PlayCriticalHealthChangeAnimation();
		}

		if (painBig)
		{
			AudioSource.PlayClipAtPoint(painBig, mainCamTransform.position);
		}

		Die(DeathReason.GUNNED_DOWN);
	}

	/// <summary>
	/// Slerps the camera's local rotation toward its Euler angles minus (kickUp, kickSide, 0) by
	/// amt, so 0.15 moves it 15 percent of the way in this single call.
	/// </summary>
	public void Kick(float kickUp, float kickSide, float amt)
	{
		Quaternion newAngle = Quaternion.Euler(mainCamTransform.localRotation.eulerAngles -
						  new Vector3(kickUp, kickSide, 0));

		mainCamTransform.localRotation = Quaternion.Slerp(mainCamTransform.localRotation,
						  newAngle, amt);
	}

	public void SetBattleMode()
	{
		IsInBattleMode = true;
		// Each hit restarts the window, so battle mode lasts PlayerBattleModeDuration past the
		// last qualifying hit; Update clears it.
		battleModeEndTime = Time.time + GameSettings.S.PlayerBattleModeDuration;
	}

	public void FinishCurrentDay()
	{
		// Add hard coded skill points (reward for completing day)

		DayData dayData = DayBonusesData.S[GameClient.player.PlayerData.Day];

		// Grants the day's fixed skill points from DayBonusesData when positive. Adventure mode
		// then starts the next day at once; other modes pool points, flag ReportDaySurvival and
		// open the survival window now or later from Update.
		if (dayData != null && dayData.GetSkillPoints() > 0)
		{
			GameClient.player.PlayerData.AddSkillPoints(dayData.GetSkillPoints(), true, true);
		}

		if (GlobalPlayerData.S.CurrentGameMode == GameModes.ADVENTURE)
		{
			GameClient.player.StartNextDay();
		}
		else
		{
			GameClient.player.PlayerData.AddPooledSkillPoints();
			GameClient.player.PlayerData.ReportDaySurvival = true;

			if (canOpenSurvivalWindow())
            {
                openSurvivalWindow();
            }
		}

		GameClient.player.tasksManager.OnDayChanged();
	}

	/// <summary>
	/// True only with no window, stack or animation and none of the QTE, craft or placement
	/// controllers present.
	/// </summary>
	private bool canOpenSurvivalWindow()
	{
		return !UIWindowsManager.IsAnimating && UIWindowsManager.TopWindow == null && UIWindowsManager.IsStackEmpty &&
				QTEController.Instance == null && CraftController.Instance == null && PlaceholderPlacementController.Instance == null;
	}

	private void openSurvivalWindow()
	{
		SurvivalWindow.OnClosed = () => 
		{
			// Start next day after closing day bonuses menu
			GameClient.player.StartNextDay();
		};

		UIWindowsManager.OpenWindow<SurvivalWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE, null, false);
	}

	public void ForceIAPSynchronization()
	{
		GameClient.player.PlayerData.SynchronizeIAP();
		nextIAPSynchronizationTime = Time.time + 1f;
	}

	/// <summary>
	/// Wear is DurabilityPerTakenDamage / (100 * ArmorDurabMultiplier) * damage, floored at 0. At 2
	/// per damage, multiplier 1 and 25 damage, it removes 0.5. The threshold is
	/// ArmorDurabilityThreshold divided by 100.
	/// </summary>
	private void lowerArmorDurability(ArmorItem armorItem, float damage)
	{
		if (armorItem != null && armorItem.Durability > 0)
		{
			float threshold = GameSettings.S.ArmorDurabilityThreshold / 100f;
			bool wasArmorBroken = armorItem.Durability <= threshold;

			armorItem.Durability -= armorItem.DurabilityPerTakenDamage / (100f * player.PlayerData.ArmorDurabMultiplier) * damage;

			if (armorItem.Durability < 0)
			{
				armorItem.Durability = 0;
			}

			// Below the threshold, the ratio runs from 0 at the threshold to 1 at zero durability
			// and picks the resistance decrease from the curve.
			if (armorItem.Durability <= threshold)
			{
				float ratio = 1f - armorItem.Durability / threshold;
				armorItem.ResistancesDecreaseFactor = Mathf.Clamp01(ArmorResistancesDecreaseCurve.Evaluate(ratio));
			}

			// The broken statistic is recorded once, on the hit that first crosses the threshold.
			if (!wasArmorBroken && armorItem.Durability <= threshold)
			{
				player.PlayerStatistics.RegisterBrokenArmor(armorItem.ID);
				Debug.Log("Armor " + armorItem.Title + " is broken!");
			}

			// At zero durability the item leaves its slot and its amount drops by one.
			if (armorItem.Durability == 0)
			{
				GameClient.player.InventorySlots.RemoveItem(armorItem);
				armorItem.Amount--;
			}
		}
	}

	/// <summary>
	/// Multiplies HP, so 0.5 halves it. There is no cap or death check here; only the HUD and
	/// status bar are refreshed.
	/// </summary>
	public void MulCurHP(float amount)
	{
		hitPoints *= amount;

		if (HUD.Instance != null)
		{
			HUD.Instance.UpdateHealth();
		}

		if (UIStatusBar.Instance != null)
		{
			UIStatusBar.Instance.UpdateHealth();
		}
	}

	/// <summary>
	/// Plays the death or drowning clip and stops movement input. With an unexpired VIP item and no
	/// resurrection yet in this scene, it fades out, disables weapons and bobbing, freezes the body
	/// and asks; a failed ResurrectPlayer or the Die button goes to embraceDeath. Otherwise death
	/// proceeds at once.
	/// </summary>
	private void Die(DeathReason reason, Boolean bSuicide = false)
	{
		if (!FPSWalkerComponent.drowning)
		{
			AudioSource.PlayClipAtPoint(die, mainCamTransform.position);
		}
		else
		{
			AudioSource.PlayClipAtPoint(dieDrown, mainCamTransform.position);
		}

		FPSWalkerComponent.inputX = 0;
		FPSWalkerComponent.inputY = 0;
		FPSWalkerComponent.cancelSprint = true;
		WeaponBehavior.HideWeapon = false;
		FPSGestures.AreGesturesBlocked = false;

		List<Item> vipItems = GameClient.player.Inventory.GetItems(Item.Types.VIP, 2);

		if (vipItems != null && vipItems.Count > 0)
		{
			VIPItem vipItem = (VIPItem)vipItems[0];
			vipItem.CheckIfExpired();

			if (!vipItem.HasExpired && !FPSPlayer.PlayerWasRessurected)
			{
				GameObject obj = (GameObject)GameObject.Instantiate(levelLoadFadeObj);
				deathFade = obj.GetComponent<LevelLoadFade>();
				deathFade.FadeAndLoadLevel(Color.black, 2f, false, String.Empty, true);

				IronsightsComponent.enabled = false;
				IronsightsComponent.VerticalBob.enabled = false;
				IronsightsComponent.HorizontalBob.enabled = false;

				PlayerWeaponsComponent.gameObject.SetActive(false);

				rigidbody.constraints = RigidbodyConstraints.FreezeAll;

				UIMessageBoxSettings settings = new UIMessageBoxSettings();
				settings.Mode = UIMessageBox.Modes.YES_NO;
				settings.Message = Locale.Instance.Get("UI/VIP/ResurrectionProposal");
				settings.LeftButtonText = Locale.Instance.Get("UI/VIP/Die");
				settings.RightButtonText = Locale.Instance.Get("UI/VIP/Live");
				// On success the aggression list forgets all heard sounds, and
				// PlayerWasRessurected blocks another offer in this scene.
				settings.OnRightButtonClick = () => 
				{
					if (!GameClient.player.ResurrectPlayer(0))
					{
						embraceDeath(reason, bSuicide);
					}
					else
					{
						Agression.ForgetAllSounds();
						PlayerWasRessurected = true;
					}
				};
				settings.OnLeftButtonClick = () => { embraceDeath(reason, bSuicide); };
				
				UIMessageBox.Show(settings);

				return;
			}
		}

		embraceDeath(reason, bSuicide);
	}

	/// <summary>
	/// Cancels crafting and placement through their cancel buttons' click actions. Then it shows
	/// the death box at once, or after every open window has finished closing.
	/// </summary>
	private void embraceDeath(DeathReason reason, Boolean bSuicide)
	{
		if (CraftController.Instance != null)
		{
			CraftController.Instance.CraftCancelButton.onClickAction(CraftController.Instance.CraftCancelButton);
		}

		if (PlaceholderPlacementController.Instance != null)
		{
			PlaceholderPlacementController.Instance.CancelPlacementButton.onClickAction(PlaceholderPlacementController.Instance.CancelPlacementButton);
		}

		if (UIWindowsManager.IsStackEmpty)
		{
			showDeathBox(reason, bSuicide);
		}
		else
		{
			UIWindowsManager.OnAnimationsEnd = () => showDeathBox(reason, bSuicide);
			UIWindowsManager.CloseAllWindows(UIWindow.AnimationTypes.FADE_AND_SCALE, true);
		}
	}

	/// <summary>
	/// Adventure mode only makes the death window return to the menu. Other modes record the death,
	/// clear debuffs and radiation, keep the carried items in a saved bag in survival modes, reward
	/// early deaths, save helper state, count the death and make closing the death window restart
	/// the game. Suicide skips the death window.
	/// </summary>
	private void showDeathBox(DeathReason reason, Boolean bSuicide)
	{
		WeaponBehavior.HideWeapon = false;

		if (GlobalPlayerData.S.CurrentGameMode == GameModes.ADVENTURE)
		{
			FPSGestures.AreGesturesBlocked = false;

			DeathWindow.OnClosed = () =>
			{
				Useful.ReturnToGameMenu();
			};
		}
		else
		{
			DeathDescription death = new DeathDescription();
			death.Reason = reason;
			death.DTime = DateTime.Now;
			death.Position = CachedTransform.position;
			GameClient.player.Die(GameClient.player.LoadedLocationID, death);

			ProcessOverweightDebuff();
			GameClient.player.tasksManager.OnPlayerDeath();

			// When we are dead, we are also cured
			GameClient.player.PlayerData.myDebuffsController.ClearDebuffs();
			GameClient.player.PlayerData.RadiationLevel = 0f;

			if (GlobalPlayerData.S.IsSurvivalMode())
			{
				GlobalPlayerData.S.ResetPurchasedForSkillPointsIAPContainers(GlobalPlayerData.S.CurrentGameMode);
				GameClient.player.PlayerData.IsInPurgatory = true; // Survival compatibility

				// The carried items stay in a bag where the player died, to be found in the next life.
				DroppedItemsStorage droppedInventory = dropInventoryItems();
				// Saved under the storage's ServerID, so the next Start can find the file through
				// its recover-inventory task's UserIndex when offline.
				if (droppedInventory != null)
				{
					saveDroppedInventory(droppedInventory, GetDroppedInventoryFileName(droppedInventory.ServerID));
				}
			}


			if (!bSuicide)
			{
				Int32 pointReward = 0;

				// DeathsCount is read before it is increased below, so 0 means the first death.
				// The first three non-suicide deaths can earn points; later ones earn none.
				switch (GlobalPlayerData.S.DeathsCount)
				{
					case 0:
						pointReward = GameSettings.S.FirstPlayerDeathReward;
						break;
					case 1:
						pointReward = GameSettings.S.SecondPlayerDeathReward;
						break;
					case 2:
						pointReward = GameSettings.S.ThirdPlayerDeathReward;
						break;
				}

				if (pointReward > 0)
				{
					GameClient.player.PlayerData.AddSkillPoints(pointReward, false, true);
				}
			}

			GameClient.player.PlayerData.LastPlaythroughSkillsPoints = GameClient.player.PlayerStatistics.CurrentPlaythroughSkillsPoints;
			// Day minus 1 counts completed days: dying on day 5 records 4.
			GameClient.player.PlayerData.LastPlaythroughSurvivedDays = GameClient.player.PlayerData.Day - 1;

			helperState.ProcessPlayerDeath();
			saveHelperState();

			IsDead = true;
			bPlayerDied = true;

			// Suicides are not counted in any death total and do not trigger a global save here.
			if (!bSuicide)
			{
				GlobalPlayerData.S.DeathsCount++;

				if (GlobalPlayerData.S.CurrentGameMode == GameModes.STORY)
				{
					GlobalPlayerData.S.Story1ModeCurrentDeathsCount++;
				}
				else if (GlobalPlayerData.S.CurrentGameMode == GameModes.STORY2)
				{
					GlobalPlayerData.S.Story2ModeCurrentDeathsCount++;
				}

				GlobalPlayerData.S.SaveData();
				GameClient.player.PlayerStatistics.TotalDeathsCount++;
			}

			FPSGestures.AreGesturesBlocked = false;
			bulletTimeActive = false;

			DeathWindow.OnClosed = () =>
			{
				// The bags left on the map outlive the restart until their recovery time is up.
				List<TaskData> bagTasks = new List<TaskData>();
				// Active bag-recovery tasks are collected before RestartGame and appended to the
				// task list after it, then the purgatory scene loads.
				GameClient.player.tasksManager.GetTasks(TaskTypes.RECOVER_INVENTORY, BaseTaskData.States.ACTIVE, GameClient.player.LoadedLocationID, ref bagTasks);
				GameClient.player.RestartGame(false);
				GameClient.player.tasksManager.Tasks.AddRange(bagTasks);
				GameClient.S.LoadScene(GameClient.PURGATORY_SCENE);
			};
		}

		// Story mode - revival choice

		if (bSuicide)
		{
			// After a suicide, story modes show the revival choice and other modes return to the
			// menu.
			if (GlobalPlayerData.S.IsStoryMode())
			{
				UI.ShowStoryModeRevivalChoiceWindow(true);
			}
			else
			{
				Useful.ReturnToGameMenu();
			}
		}
		else
		{
			UIWindowsManager.OpenWindow<DeathWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
		}
	}

	/// <summary>
	/// Completes Die's VIP resurrection. It clears debuffs and radiation, sets HP to
	/// PlayerHitPointsAfterResurrection percent of MaxHP rounded (30 percent of 150 is 45), grants
	/// invulnerability, re-enables what Die froze, fades in and reapplies the permanent radiation
	/// debuff. deathFade must still hold the fade Die created.
	/// </summary>
	public void Arise()
	{
		GameClient.player.PlayerData.myDebuffsController.ClearDebuffs();
		GameClient.player.PlayerData.RadiationLevel = 0f;

		hitPoints = Mathf.Round(GameClient.player.PlayerData.MaxHP * (GameSettings.S.PlayerHitPointsAfterResurrection / 100f));
		HUD.Instance.UpdateHealth();
		IsInvulnerable = true;
		IsKnockedDown = false;

		IronsightsComponent.enabled = true;
		IronsightsComponent.VerticalBob.enabled = true;
		IronsightsComponent.HorizontalBob.enabled = true;

		PlayerWeaponsComponent.gameObject.SetActive(true);

		// Fly mode keeps vertical position frozen; otherwise all constraints set by Die are
		// removed.
		rigidbody.constraints = FPSWalkerComponent.flyMode ? RigidbodyConstraints.FreezePositionY : RigidbodyConstraints.None;
		FPSWalkerComponent.SmoothMouseLookComponent.enabled = true;

		deathFade.FadeIn(2);
		deathFade = null;

		var radiationDamage = new Debuffs.RadiationDamage(0f, null, 0f, 100f, 0f, 0.5f);
		radiationDamage.LastingForever = true;
		radiationDamage.IsIsolated = true;
		player.PlayerData.myDebuffsController.ApplyDebuff(radiationDamage);
	}

	/// <summary>
	/// Never out of bounds while in water. Otherwise it casts down from half the capsule height
	/// above the transform for PlayerOutOfBoundsCheckRayDistance against layer 10 and reports a
	/// miss as out of bounds.
	/// </summary>
	private bool isPlayerOutOfBounds()
	{
		if (IsInWater)
		{
			return false;
		}

		Vector3 pos = CachedTransform.position + Vector3.up * Collision.height * 0.5f;
		LayerMask layerMask = 1 << 10; // scene object

		return !Physics.Raycast(pos, Vector3.down, GameSettings.S.PlayerOutOfBoundsCheckRayDistance, layerMask);
	}

	/// <summary>
	/// Casts from 50 units above for 100 units against layers 10 and 4, and counts water only when
	/// the first hit is on layer 4, so layer 10 geometry above the surface hides it.
	/// </summary>
	private bool IsWater(Vector3 position, out RaycastHit hitInfo)
	{
		LayerMask waterLayerMask = 1 << 10 | 1 << 4;
		return Physics.Raycast(position + Vector3.up * 50f, Vector3.down, out hitInfo, 100f, waterLayerMask) && (hitInfo.collider.gameObject.layer == 4);
	}

	/// <summary>
	/// On a bridge or in a water-free zone there is no slowdown; water found inside such a zone but
	/// off a bridge counts as a puddle. zoneType is written only by IsPlayerInWaterFreeZone, which
	/// is skipped on bridges.
	/// </summary>
	public float GetWaterSpeedModifier(Vector3 position, out bool bInWater, out bool bInPuddle, out float waterDepth, ref WaterFreeZoneTrigger.ZoneTypes zoneType)
	{
		waterDepth = 0f;
		RaycastHit hitInfo = new RaycastHit();
		bool bInBridge = BridgeTrigger.IsAnyBridgeEntered();

		if (!bInBridge && !WaterFreeZoneTrigger.IsPlayerInWaterFreeZone(out zoneType))
		{
			bInWater = IsWater(position, out hitInfo);
			bInPuddle = false;

			if (bInWater)
			{
				LayerMask groundLayerMask = 1 << 10 | 1 << 0;
				if (Physics.Raycast(hitInfo.point, Vector3.down, out hitInfo, 100f, groundLayerMask))
				{
					waterDepth = hitInfo.distance;
					// Depth comes from a second ray from the water surface down to layers 10 or 0.
					// Speed is 1 - depth / WaterMaxDepth but at least WaterMinSpeedModifierFactor:
					// depth 1 of a maximum 4 gives 0.75. Water with no ground below returns 1 with
					// depth 0.
					return Mathf.Max(1f - hitInfo.distance / (float)GameSettings.S.WaterMaxDepth, (float)GameSettings.S.WaterMinSpeedModifierFactor);
				}
			}
		}
		else
		{
			bInWater = false;
			bInPuddle = !bInBridge && IsWater(position, out hitInfo);
		}

		return 1f;
	}

	/// <summary>
	/// Reuses the fade Die created if it is still pending; otherwise it creates a new fade that
	/// loads the purgatory level.
	/// </summary>
	public void ReturnToBase()
	{
		if (deathFade != null)
		{
			deathFade.LoadLevel("purgatory");
			deathFade = null;
		}
		else
		{
			GameObject obj = (GameObject)GameObject.Instantiate(levelLoadFadeObj);
			obj.GetComponent<LevelLoadFade>().FadeAndLoadLevel(Color.black, 2f, false, "purgatory");
		}
	}

	public void OnPickedDroppedItems()
	{
		SynchronizeWeapons();
	}

	public void SynchronizeWeapons()
	{
		PlayerWeapons ws = weaponObj.GetComponent<PlayerWeapons>();
		ws.SynchronizeWeapons(true);
	}

	public void ResetWeapons()
	{
		PlayerWeapons ws = weaponObj.GetComponent<PlayerWeapons>();
		ws.ResetWeapons();
	}

	/// <summary>
	/// null selects weapon 0. Otherwise it starts SelectWeapon for each matching entry from index 1
	/// on, and returns early when bCheckIfAlreadySelected is set and the match is already current.
	/// </summary>
	public void SwitchWeapon(WeaponItem weaponItem, bool bCheckIfAlreadySelected = false)
	{
		PlayerWeapons ws = weaponObj.GetComponent<PlayerWeapons>();

		if (weaponItem == null)
		{
			ws.StartCoroutine(ws.SelectWeapon(0));
		}
		else
		{
			// because peacemaker is located first and is placed as first item in list, when there are > 2 full slots (i.e. > 4 weapons).

			for (int i = 1; i < ws.weaponOrder.Length; ++i)
			{
				WeaponBehavior wb = ws.weaponOrder[i];

				if (wb.WeaponItem == weaponItem)
				{
					if (bCheckIfAlreadySelected && wb.weaponNumber == ws.currentWeapon)
					{
						return;
					}

					ws.StartCoroutine(ws.SelectWeapon(wb.weaponNumber));
				}
			}
		}
	}

	/// <summary>
	/// Returns the first WeaponBehavior from index 1 on whose WeaponItem is this exact item, or
	/// null.
	/// </summary>
	public WeaponBehavior FindWeapon(WeaponItem weaponItem)
	{
		if (weaponItem == null)
		{
			return null;
		}

		PlayerWeapons ws = weaponObj.GetComponent<PlayerWeapons>();

		// because peacemaker is located first and is placed as first item in list, when there are > 2 full slots (i.e. > 4 weapons).

		for (int i = 1; i < ws.weaponOrder.Length; ++i)
		{
			WeaponBehavior wb = ws.weaponOrder[i];

			if (wb.WeaponItem == weaponItem)
			{
				return wb;
			}
		}

		return null;
	}

	/// <summary>
	/// Refreshes the belt and currencies and re-evaluates the overweight penalty on every inventory
	/// change.
	/// </summary>
	private void onPlayerInventoryChanged()
	{
		HUD.Instance.UpdateBelt();

		if (UIStatusBar.Instance != null)
		{
			UIStatusBar.Instance.UpdateSoftCurrency();
			UIStatusBar.Instance.UpdateHardCurrency();
		}

		ProcessOverweightDebuff();
	}

	public void OnItemPickup(Item item, Int32 amount, bool bShowPickupMessage)
	{
		var player = GameClient.player;
		player.tasksManager.OnItemPickup(item, amount, false);

		player.PlayerStatistics.TotalFoundItems++;
		player.PlayerStatistics.TotalPickedItemsWeight += item.Weight * amount;

		if (item.Type == Item.Types.BOOK)
		{
			BookItem bookItem = (BookItem)item;

			// Books with skill points grant them on pickup and show their own popup, in addition
			// to the normal pickup message.
			if (bookItem.SkillPoints > 0)
			{
				player.PlayerData.AddSkillPoints(bookItem.SkillPoints, true, true);

				if (HUD.Instance != null)
				{
					HUD.Instance.ShowPopupMessage(String.Format(Locale.Instance.Get("Items/SKILL_POINTS") + " x " + bookItem.SkillPoints), 1f, UIColors.Instance.ItemPickupMessageColor, "Items", "skill_points");
				}
			}
		}

		bool isWeaponItem = item.Type == Item.Types.WEAPON;

		// Negative item IDs skip the per-item pickup statistics; weapons and other items are
		// recorded separately.
		if (item.ID >= 0)
		{
			if (isWeaponItem)
			{
				player.PlayerStatistics.RegisterPickedWeapon(item.ID);
			}
			else
			{
				player.PlayerStatistics.RegisterPickedItem(item.ID);
			}
		}

		if (bShowPickupMessage)
		{
			UI.ShowPickedItemPopupMessage(item.ID, amount, -1);
		}

		player.AutoEquipItem(item, -1);
	}

	public void ShowPopupDebuff(Debuffs.BaseDebuff deb)
	{
		if (AreDebuffPopupsBlocked)
		{
			return;
		}
		
		BetterList<ItemCharacteristic> characteristics = new BetterList<ItemCharacteristic>();
		deb.GetCharacteristics(ref characteristics);

		// Only the first characteristic is shown, with its value appended after " : " when the
		// value is non-empty.
		if (characteristics.size > 0)
		{
			String message = characteristics[0].Title;

			if (characteristics[0].Value.Length > 0)
			{
				message += " : " + characteristics[0].Value;
			}

			if (HUD.Instance != null)
			{
				HUD.Instance.ShowPopupMessage(message, 1f, UIColors.Instance.DebuffMessageColor);
			}
		}
	}

	public void ShowPopupDamage(float amount, Debuffs.DamageType type)
	{
		String message;
		Color color;

		// Positive amounts use a damage key built from the type name, such as
		// "UI/Characteristics/Debuffs/PSIDamage". Zero or negative amounts show healing of
		// -amount, so -12.4 shows 12.
		if (amount > 0)
		{
			message = Locale.Instance.Get("UI/Characteristics/Debuffs/" + (type == Debuffs.DamageType.NOTYPE ? "NOTYPE" : type.ToString()) + "Damage") + " " + Mathf.RoundToInt(amount);
			color = UIColors.Instance.DamageMessageColor;
		}
		else
		{
			message = Locale.Instance.Get("UI/Characteristics/Debuffs/Healing") + " " + Mathf.RoundToInt(-amount);
			color = UIColors.Instance.HealingMessageColor;
		}

		if (HUD.Instance != null)
		{
			HUD.Instance.ShowPopupMessage(message, 1f, color);
		}
	}

	public bool IsOverweight()
	{
		return overweightDebuff != null;
	}

	/// <summary>
	/// Capacity is strength times 1000. Above it, the penalty is 0.9 to the power of the overload
	/// counted in 5 percent steps: 1.25 times capacity gives 0.9^5 ≈ 0.59. At about 3.2 times
	/// capacity (44 steps) the value drops under 0.01 and becomes 0.
	/// </summary>
	public void ProcessOverweightDebuff()
	{
		if (player.Inventory.CurrentWeight > player.PlayerData.StrengthValue * 1000f && !DisableOverweight)
		{
			float penaltyValue = Mathf.Pow(1f - 0.1f, Mathf.Round(((player.Inventory.CurrentWeight / (player.PlayerData.StrengthValue * 1000f)) - 1f) * 20));

			if (penaltyValue < 0.01f) // prevent 1.4E-45 values
			{
				penaltyValue = 0f;
			}

			// The popup and button animation fire once per overweight spell, tracked by
			// bReportedOverweight. A zero penalty resets that flag and stops the highlight.
			if (!bReportedOverweight && penaltyValue != 0f)
			{
				if (HUD.Instance != null)
				{
					HUD.Instance.ShowPopupMessage(Locale.Instance.Get("UI/Overweight"), 3f, UIColors.Instance.CriticalPlayerMoraleColor);
					HUD.Instance.PlayInventoryButtonAnimation();
				}
				bReportedOverweight = true;
			}
			else if (bReportedOverweight && penaltyValue == 0f)
			{
				bReportedOverweight = false;
				stopInventoryButtonHilight();
			}

			if (penaltyValue == 0f)
			{
				stopInventoryButtonHilight();
			}
			else
			{
				hilightInventoryButton();
			}

			// The slowdown debuff is created once and upgraded afterwards. At or under capacity,
			// or with DisableOverweight set, it is cleared and the report flag reset.
			if (overweightDebuff == null)
            {
				overweightDebuff = new Debuffs.SlowdownDebuff(penaltyValue, 10000f, 0f, 0.3f);
                overweightDebuff.IsIsolated = true;
                overweightDebuff.LastingForever = true;
                GameClient.player.PlayerData.ApplyDebuff(overweightDebuff);
            }
            else
            {
                overweightDebuff.UpgradeDebuff(penaltyValue);
            }
        }
        else
        {
			stopInventoryButtonHilight();

			if (overweightDebuff != null)
            {
                overweightDebuff.Clear(GameClient.player.PlayerData);
                overweightDebuff = null;
                bReportedOverweight = false;
            }
        }

		if (HUD.Instance != null)
		{
			HUD.Instance.UpdateWeight(overweightDebuff != null);
		}
	}

	/// <summary>
	/// Adds a 3 s highlight when none is present and schedules the next one
	/// InventoryOverweightIndicationPeriod plus 3 s later. Update calls this again at that time, so
	/// it repeats while the player stays overweight.
	/// </summary>
	private void hilightInventoryButton()
	{
		if (nextInventoryButtonHilightTime == 0f || Time.time >= nextInventoryButtonHilightTime)
		{
			if (UIHilight.Instance == null)
			{
				UIHilight.AddToScene(QuestTaskDescriptor.UIHilightedElementTypes.HUD_INVENTORY_BUTTON, QuestTaskDescriptor.UIHilightTypes.BOTTOM, -1, 3f);
			}

			nextInventoryButtonHilightTime = Time.time + GameSettings.S.InventoryOverweightIndicationPeriod + 3f;
		}
	}

	/// <summary>
	/// Zeroes the schedule and removes the highlight only when it belongs to the inventory button,
	/// leaving other highlights alone.
	/// </summary>
	private void stopInventoryButtonHilight()
	{
		nextInventoryButtonHilightTime = 0f;

		if (UIHilight.Instance != null && UIHilight.Instance.HilightedElementType == QuestTaskDescriptor.UIHilightedElementTypes.HUD_INVENTORY_BUTTON)
		{
			UIHilight.RemoveFromScene();
		}
	}

	public DroppedItemsStorage dropInventoryItems()
	{
		return dropInventoryItems(CachedTransform.position, CachedTransform.eulerAngles);
	}

	/// <summary>
	/// Returns the storage from GameClient.player.dropInventoryItems; the task it creates is not
	/// used here.
	/// </summary>
	public DroppedItemsStorage dropInventoryItems(Vector3 position, Vector3 eulerAngles)
	{
		DroppedItemsStorage result = null;

        TaskData newTask;
		result = GameClient.player.dropInventoryItems(position, eulerAngles, out newTask);

		return result;
	}

	/// <summary>
	/// Returns the first index from 0 to 255 whose file does not exist, or 256 when all of them do.
	/// </summary>
	public Int32 getAvailableDroppedInventoryIndex()
	{
		Int32 result = 0;

		for (; result < 256; ++result)
		{
			String fileName = NativePlugin.GetDocumentsDirectory() + Useful.GetGameSaveFolder(GlobalPlayerData.S.CurrentGameMode, GlobalPlayerData.S.CurrentMapID) + GetDroppedInventoryFileName(result);

			if (!Useful.IsFileExists(fileName))
			{
				break;
			}
		}

		return result;
	}

	/// <summary>
	/// Built from the loaded scene name, so dropped inventories from different scenes get separate
	/// files.
	/// </summary>
	public static String GetDroppedInventoryFileName(Int32 index)
	{
		return Application.loadedLevelName + "_" + droppedItemsDataName + "_" + index;
	}

	/// <summary>
	/// Set to true by every knockdown change and by startQTE.
	/// </summary>
	public bool StandUp = false;

	[HideInInspector]
	public FPSRigidBodyWalker FPSWalkerComponent;

	[HideInInspector]
	public CapsuleCollider Collision;
	[HideInInspector]
	public AgressionLevelSList Agression;
	[HideInInspector]
	public float LocationEntryTime = 0;

	private NoiseDetector noiseDetector;

	private Ironsights IronsightsComponent;
	private PlayerWeapons PlayerWeaponsComponent;
	private WeaponBehavior WeaponBehaviorComponent;

	private AudioSource otherfx;
	private bool bInsane = false;
	private bool bInvulnerable = false;
	private bool bOutOfBounds = false;
	private bool bKnockedDown = false;
	private bool bQTEMode = false;
	private bool bPaused = false;
	private bool bHiddenUIParts = false;

	/// <summary>
	/// Non-null exactly while an overweight slowdown is applied; IsOverweight reports this.
	/// </summary>
	private Debuffs.TimeDependentDebuff overweightDebuff = null;
	/// <summary>
	/// Created when morale falls to the insanity threshold and cleared when it rises above it; an
	/// insanity warp also clears it without nulling.
	/// </summary>
	private Debuffs.BlackoutDebuff blackoutDebuff = null;
	private bool bReportedOverweight = false;

	/// <summary>
	/// Set by Die's VIP branch and consumed by Arise or ReturnToBase, which both set it back to
	/// null.
	/// </summary>
	private LevelLoadFade deathFade;
	private LevelLoadFade loadingFade;
	private G g;
	private float observerModeFadeTime;

	private float loadingFadeInTime = 0;
	private float invulnerabilityEndTime = 0;
	private float beltHotKeyEnableTime = 0;
	private float knockDownHotKeyEnableTime = 0;
	private float battleModeEndTime = 0;
	/// <summary>
	/// 0 means no recovery is pending. A nonzero value also holds back the morale and satiation
	/// timers in Update.
	/// </summary>
	private float knockDownRecoveryTime = 0f;
	private float screenshotHotkeyEnableTime = 0;
	private float UIPartsToggleHotkeyEnableTime = 0;
	private float hideAllUIHotkeyEnableTime = 0;

	[HideInInspector]
	public bool IsInitialized = false;
	[HideInInspector]
	public bool IsInBattleMode = false;

	public bool Fire = false;
	public bool Reload = false;
	public bool PickItem = false;

	// can be used to prevent overwrite of existing files (refactoring)
	public bool ForbidPlayerDataSave = false;

	/// <summary>
	/// openInventoryWindow, QTETest, restartScene and use are polled in FixedUpdate, and
	/// useBeltSlot1 to useBeltSlot6 in Update.
	/// </summary>
	public KeyCode openInventoryWindow = KeyCode.I;
	public KeyCode finishDay = KeyCode.F9;
	public KeyCode QTETest = KeyCode.F10;
	public KeyCode knockDown = KeyCode.F11;

	public KeyCode useBeltSlot5 = KeyCode.F5;
	public KeyCode useBeltSlot6 = KeyCode.F6;

	public KeyCode useScrewNut = KeyCode.F12;

	public KeyCode takeOneScreenshot = KeyCode.B;
	public KeyCode takeOneScreenshotNoUI = KeyCode.N;
	public KeyCode takeScreenshot = KeyCode.X;
	public KeyCode takeScreenshotNoUI = KeyCode.V;
	
	public KeyCode toggleSomeUIPartsVisibility = KeyCode.Slash;
	public KeyCode hideAllUI = KeyCode.Alpha0;

	private float nextMoraleFadeTime = 0f;
	private float nextMoralUpdateTime = 0f;
	private float nextSatiationUpdateTime = 0f;
	/// <summary>
	/// 0 means disarmed. These are set to the current time when the value falls to its threshold,
	/// so the damage check later in the same Update fires.
	/// </summary>
	private float nextPlayerDamageTimeBecauseOfMorale = 0f;
	private float nextPlayerDamageTimeBecauseOfSatiation = 0f;
	private float nextTrapsTickTime = 0f;
	private float nextTravelledDistanceUpdateTime = 0;
	/// <summary>
	/// Real-time deadline from BlockWeapons; 0 means no timed unblock is pending.
	/// </summary>
	private float weaponsUnblockTime = 0f;
	private Action weaponsUnblockAction = null;

	private float nextItemPickupSoundPlayTime;
	private float nextInventoryButtonHilightTime;
	private float nextIAPSynchronizationTime;

	private bool pickUpBtnState = true;

	public bool useAxisInput = false;

	public KeyCode moveForward;
	public KeyCode moveBack;
	public KeyCode strafeLeft;
	public KeyCode strafeRight;

	public KeyCode jump;
	public KeyCode crouch;
	public KeyCode sprint;

	public KeyCode fire;
	public KeyCode zoom;
	public KeyCode reload;
	public KeyCode fireMode;
	public KeyCode holsterWeapon;

	public KeyCode selectNextWeapon;
	public KeyCode selectPreviousWeapon;

	public KeyCode selectWeapon1;
	public KeyCode selectWeapon2;
	public KeyCode selectWeapon3;
	public KeyCode selectWeapon4;

	public KeyCode selectWeapon5;
	public KeyCode selectWeapon6;
	public KeyCode selectWeapon7;
	public KeyCode selectWeapon8;

	public KeyCode selectWeapon9;
	public KeyCode selectWeapon10;
	public KeyCode dropWeapon;

	public KeyCode use;
	public KeyCode moveObject;
	public KeyCode throwObject;
	public KeyCode enterBulletTime;

	public KeyCode showHelp;
	public KeyCode restartScene;
	public KeyCode pauseGame;
	public KeyCode exitGame;

	public KeyCode useBeltSlot1;
	public KeyCode useBeltSlot2;
	public KeyCode useBeltSlot3;
	public KeyCode useBeltSlot4;
}
