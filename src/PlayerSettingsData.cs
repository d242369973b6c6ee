/*
 * Holds the player's settings, chooses device-dependent graphics defaults in its constructor, and
 * writes or reads them as a versioned binary record. The GraphicsQuality property keeps three
 * other values in step with the chosen quality: the retina flag, the visibility distance and the
 * shared static grass distance. SetPickupMode changes the loot pickup flag and sends an analytics
 * event through ReportPickupModeChange, but only when the value changes. Save and Load must list
 * the fields in the same order, and Load skips fields that older stream versions lack.
 */
using UnityEngine;
using System.IO;
using System;
using UnityEngine.Cloud.Analytics;
using Shared;

/// <summary>
/// 
/// Container class for saving player settings
/// </summary>
public class PlayerSettingsData : ISerializable
{
	/// <summary>
	/// Save writes this byte first; Load reads the pickup and compatibility flags only from version
	/// 2 streams and the quality byte only from version 1 streams.
	/// </summary>
	private byte version = 2;
	
	public bool AllowPlayerJump;
	public bool AutomaticLootPickup = true;
	public bool DisableMusicPlayback;
	public bool IsGrassVisible = true;
	public bool MuteSound;
	public bool ShowStaticObjectsShadows = true;
	public bool ShowDynamicObjectsShadows = true;
	public bool IsRetinaGraphicsQuality;
	/// <summary>
	/// The MEDIUM initializer bypasses the setter, but every constructor path assigns
	/// GraphicsQuality, so the fields that depend on it are always recomputed.
	/// </summary>
	private GraphicsQualityTypes graphicsQuality = GraphicsQualityTypes.MEDIUM;		// Понадобилось сделать обратно совместимым
	public bool ShowSecondaryFireButton;
	public bool ThrowViaDoubleTap;
	public bool AllowThrowablesAutoAim = true;
	public bool AllowCraftSpeedup;
	public bool AutoLootPickup = true;
	public bool IsInCompatibilityMode;
	public bool ShowCommodityConstructionsOnMap = true;
	public bool ShowCommonConstructionsOnMap = true;
	public bool ShowHuntingConstructionsOnMap = true;
	public bool ShowIndustrialConstructionsOnMap = true;
	public bool ShowPlaceholdersOnMap = true;
	public int MusicVolumePercent = 100;
	public int AmbientVolumePercent = 100;
	public int VisibilityDistance = 80;
	
	/// <summary>
	/// Constructor
	/// </summary>
	public PlayerSettingsData()
	{	
		bool isIPadNotRetina = Useful.IsObsoleteIPad();
		bool isIpad3 = Useful.IsIpad3();
		// Grass starts hidden when Useful reports an obsolete iPad or an iPhone 4.
		IsGrassVisible = !isIPadNotRetina && !Useful.IsIphone4();
		
		IsRetinaGraphicsQuality = false;
		IsRetinaGraphicsQuality = !UIRoot.IsHighQuality;
		
		// Проверяем возможность для высоких настроек графики
		string gpuName = SystemInfo.graphicsDeviceName.ToLower().Trim();
		// The GPU name is lowercased and trimmed before it is looked up in the GameSettings name
		// sets; a match in the high-end set selects HIGH.
		if (GameSettings.S.AndroidHiEndDevicesGPUNamesSet.Contains(gpuName)) {
			GraphicsQuality = GraphicsQualityTypes.HIGH;
			
			Debug.Log("Hi-End device -> using high graphics quality by default");
		}
		else {
			// Иначе - низкие настройки
			IsRetinaGraphicsQuality = false;
			
		    // The low-end check takes precedence: a GPU found in both lists counts as low-end
		    // only, so this branch leaves its grass setting alone.
		    bool isLowEndDevice = GameSettings.S.AndroidLowEndDevicesGPUNamesSet.Contains(gpuName);
		    bool isAbsoluteGarbageDevice = !isLowEndDevice && GameSettings.S.AndroidAbsoluteGarbageDevicesGPUNamesSet.Contains(gpuName);
			
			if (isAbsoluteGarbageDevice) {
				IsGrassVisible = false;
			}

			if (isLowEndDevice || isAbsoluteGarbageDevice) {
				GraphicsQuality = GraphicsQualityTypes.LOW;

				Debug.Log("Low-End device -> using low graphics quality by default");
			}
			else {
				// IsRetinaGraphicsQuality was cleared earlier in this branch, so this resolves to
				// MEDIUM for any GPU found in none of the three sets.
				GraphicsQuality = IsRetinaGraphicsQuality ? GraphicsQualityTypes.HIGH : GraphicsQualityTypes.MEDIUM;
			}
		}
	}
	
	/// <summary>
	/// Static, so all instances share it; the GraphicsQuality setter sets it to 20 for HIGH and to
	/// 10 otherwise.
	/// </summary>
	public static int GrassVisibilityDistance = 20;
	public static int CompatibilityModeDistance = 150;
	
	// Понадобилось сделать обратно совместимым, выпустив привет 1.8.0!
	public GraphicsQualityTypes GraphicsQuality
	{
		get
		{
			return graphicsQuality;
		}
		set
		{
			// Setting the quality cascades to three other values. For example, LOW leaves
			// IsRetinaGraphicsQuality false, sets VisibilityDistance to iPad3VisibilityDistance
			// and sets the grass distance to 10.
			graphicsQuality = value;
			
			// Переключаем строку, применяющую настройки графики
			IsRetinaGraphicsQuality = graphicsQuality == GraphicsQualityTypes.HIGH;
			
			// Дистанция прорисовки
			VisibilityDistance = graphicsQuality == GraphicsQualityTypes.LOW ? GameSettings.S.iPad3VisibilityDistance : GameSettings.S.DefaultVisibilityDistance;
			
			GrassVisibilityDistance = graphicsQuality == GraphicsQualityTypes.HIGH ? 20 : 10;
		}
	}
	
	public void SetPickupMode(bool bAutomatic)
	{
		// Returning early when the value is unchanged keeps repeated calls from sending duplicate
		// analytics events.
		if ((bAutomatic == AutoLootPickup)) return;

		AutoLootPickup = bAutomatic;
		ReportPickupModeChange();
	}
	
	public void ReportPickupModeChange()
	{
		// One of two fixed event names is chosen from the current flag, and the same name goes to
		// each analytics service below.
		string modeKey = AutoLootPickup ? "Auto pickup mode set": "Manual pickup mode set";
		
		AppsFlyer.TrackEvent(modeKey, string.Empty);
		
		// The shared parameter map is emptied so that the event carries no parameters left over
		// from an earlier report.
		AppMetrica.TempMap.Clear();						
		AppMetrica.Instance.ReportEvent(modeKey, AppMetrica.TempMap);
		
		if (GoogleAnalyticsV4.instance != null) {   
			GoogleAnalyticsV4.instance.LogEvent(modeKey, "true");
		}
		
		UnityAnalytics.SendCustomEvent(modeKey, null);
	}
	
	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		
		// Writing data
		writer.Write(AllowPlayerJump);
		writer.Write(AutomaticLootPickup);
		writer.Write(DisableMusicPlayback);
		writer.Write(IsGrassVisible);
		writer.Write(MuteSound);
		writer.Write(ShowStaticObjectsShadows);
		writer.Write(ShowDynamicObjectsShadows);
		writer.Write(IsRetinaGraphicsQuality);
		writer.Write(ShowSecondaryFireButton);
		writer.Write(ThrowViaDoubleTap);		
		writer.Write(AllowThrowablesAutoAim);		
		writer.Write(AllowCraftSpeedup);		
		writer.Write(AutoLootPickup);		
		writer.Write(IsInCompatibilityMode);		
		writer.Write(ShowCommodityConstructionsOnMap);		
		writer.Write(ShowCommonConstructionsOnMap);		
		writer.Write(ShowHuntingConstructionsOnMap);		
		writer.Write(ShowIndustrialConstructionsOnMap);		
		writer.Write(ShowPlaceholdersOnMap);		
		writer.Write(MusicVolumePercent);		
		writer.Write(AmbientVolumePercent);
		writer.Write(VisibilityDistance);
		
		// С 1.8.0		
		writer.Write((byte)GraphicsQuality);
	}

	public void Load(BinaryReader reader)
	{
		byte version = reader.ReadByte();
		
		// Reading data
		AllowPlayerJump = reader.ReadBoolean();
		AutomaticLootPickup = reader.ReadBoolean();
		DisableMusicPlayback = reader.ReadBoolean();
		IsGrassVisible = reader.ReadBoolean();
		MuteSound = reader.ReadBoolean();
		ShowStaticObjectsShadows = reader.ReadBoolean();
		ShowDynamicObjectsShadows = reader.ReadBoolean();
		IsRetinaGraphicsQuality = reader.ReadBoolean();
		ShowSecondaryFireButton = reader.ReadBoolean();
		ThrowViaDoubleTap = reader.ReadBoolean();		
		AllowThrowablesAutoAim = reader.ReadBoolean();		
		AllowCraftSpeedup = reader.ReadBoolean();	
		// Streams of version 0 or 1 lack these two flags, so both keep their current values.
		if (version >= 2) {
			AutoLootPickup = reader.ReadBoolean();		
			IsInCompatibilityMode = reader.ReadBoolean();		
		}
		ShowCommodityConstructionsOnMap = reader.ReadBoolean();		
		ShowCommonConstructionsOnMap = reader.ReadBoolean();		
		ShowHuntingConstructionsOnMap = reader.ReadBoolean();		
		ShowIndustrialConstructionsOnMap = reader.ReadBoolean();		
		ShowPlaceholdersOnMap = reader.ReadBoolean();		
		MusicVolumePercent = reader.ReadInt32();		
		AmbientVolumePercent = reader.ReadInt32();
		VisibilityDistance = reader.ReadInt32();
		
		// С 1.8.0
		if (version >= 1) {
			// Assigning through the property reruns the setter, which replaces the retina flag and
			// VisibilityDistance just read with values derived from the quality. Version 0 streams
			// keep the stored values.
			GraphicsQuality = (GraphicsQualityTypes)reader.ReadByte();
		}
	}	
}
