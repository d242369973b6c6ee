/*
 * Holds a flat set of named Color fields on one component, reached through a lazily loaded static
 * Instance that caches the component found on the Resources prefab at UI/Global/Colors. There is
 * no lookup by key: each color is a public field read directly. Adding a color means adding a
 * field here and setting it on that prefab. All fields are serialized, so the prefab's saved
 * values replace the white initializers.
 */
using UnityEngine;

public class UIColors : MonoBehaviour {
	
	/// <summary>
	/// Stays null until Resources.Load succeeds. A missing prefab leaves it null, and each later
	/// read of Instance tries the load again.
	/// </summary>
	private static UIColors instance = null;
	public static UIColors Instance { get {
		if( instance == null ) {
			// Returns the component on the prefab asset, not an instantiated copy, so every caller
			// shares the same object.
			instance = Resources.Load<UIColors>( "UI/Global/Colors" );
		}
		return instance;
	} }
	
	/// <summary>
	/// Color.white is (1, 1, 1, 1). Any field not set on the prefab keeps that value and cannot be
	/// told apart from a deliberately white entry.
	/// </summary>
	public Color AnomalyLogEntryColor              = Color.white;
	public Color AnomalyPopupMessageColor          = Color.white;
	public Color AvailableRecipeReportColor        = Color.white;
	public Color BackpackArrowIndicatorColor       = Color.white;
	public Color BrokenItemColor                   = Color.white;
	public Color CampFireLabelColor                = Color.white;
	public Color CrititcalPlayerHealthColor         = Color.white;
	public Color DamageMessageColor                = Color.white;
	public Color DebuffMessageColor                = Color.white;
	public Color EasyTaskGradientColor             = Color.white;
	public Color EmptyChestMessageColor            = Color.white;
	public Color ExpiredItemMessageColor           = Color.white;
	public Color FailedSubTaskColor                = Color.white;
	public Color HardTaskGradientColor             = Color.white; 
	public Color HealingMessageColor               = Color.white;
	public Color HighRadiationColor                = Color.white;
	public Color InsufficientCollectiblesColor     = Color.white;
	public Color InvalidPlaceholderPositionColor   = Color.white;
	public Color ItemPickupMessageColor            = Color.white;
	public Color LinkedCraftSlotsColor             = Color.white;
	public Color LootArrowIndicatorColor           = Color.white;
	public Color LowPlayerHealthColor              = Color.white;
	public Color KilledInteractiveObjectColor      = Color.white;
	public Color KilledQuestInteractiveObjectColor = Color.white;
	public Color KilledMobColor                    = Color.white;
	public Color KilledQuestMobColor               = Color.white;
	public Color MobsArrowIndicatorColor           = Color.white;
	public Color NormalPlayerHealthColor           = Color.white;
	public Color NormalRadiationColor              = Color.white;
	public Color NormalTaskGradientColor           = Color.white;
	public Color NPCDialogColor                    = Color.white;
	public Color OptimalItemUsageMessageColor      = Color.white;
	public Color OutburstMessageColor              = Color.white;
	public Color PlaceholderPopupMessageColor      = Color.white;
	public Color PlasmaPickupMessageColor          = Color.white;
	public Color PlayerDialogColor                 = Color.white; 
	public Color PremiumItemColor                  = Color.white;
	public Color QuestIndicatorColor               = Color.white;
	public Color QuestTaskGradientColor            = Color.white;
	public Color QuestTaskTitleColor               = Color.white;
	public Color QuestTitleColor                   = Color.white;
	public Color QuestZoneArrowIndicatorColor      = Color.white;
	public Color TaskKeyWordsHilightColor          = Color.white;
	public Color Trap3DLabelColor                  = Color.white;
	
	// Crosshair related
	public Color AngryMobStateIndicatorColor                = Color.white;
	public Color AttackingMobStateIndicatorColor            = Color.white;
	public Color SearchingForPlayerMobStateIndicatorColor   = Color.white;
	
	// UIRadar elements
	public Color RadarAnomalyColor            = Color.white;
	/// <summary>
	/// Seven radar colors follow, one field per marker name. A new radar marker kind needs its own
	/// field here and a value on the prefab.
	/// </summary>
	public Color RadarEvacuationZoneColor     = Color.white;
	public Color RadarItemColor               = Color.white;
	public Color RadarMobColor                = Color.white;
	public Color RadarPlayerColor             = Color.white;
	public Color RadarPlayerSpawnPointColor   = Color.white;
	public Color RadarTaskColor               = Color.white;

	// UIVoxelRenderer elements
	public Color CommodityConstructionsColor   = Color.white;
	public Color CommonConstructionsColor      = Color.white;
	public Color HuntingConstructionsColor     = Color.white;
	public Color IndustrialConstructionsColor  = Color.white;
	public Color PlaceholdersColor             = Color.white;
	
	/// <summary>
	/// The seven damage colors that follow form a group without a heading. They are separate
	/// fields, so code that picks among them by damage kind has to map each kind to its field
	/// itself.
	/// </summary>
	public Color BioDamageColor        = Color.white;
	public Color ChemicalDamageColor   = Color.white;
	public Color ElectricalDamageColor = Color.white;
	public Color PhysicalDamageColor   = Color.white;
	public Color PsiDamageColor        = Color.white;
	public Color RadiationDamageColor  = Color.white;
	public Color ThermalDamageColor    = Color.white;
	
	public Color ExplosiveCountdownColor = Color.white;
	public Color HeadshotMessageColor    = Color.white;
	public Color SirenCountdownColor     = Color.white;

	/// <summary>
	/// Morale and satiation each get a low and a critical color. Player health's low and critical
	/// entries sit earlier in the first block, next to a normal health color.
	/// </summary>
	public Color LowPlayerMoraleColor         = Color.white;
	public Color CriticalPlayerMoraleColor    = Color.white;
	public Color LowPlayerSatiationColor      = Color.white;
	public Color CriticalPlayerSatiationColor = Color.white;
}
