using UnityEngine;

/// <summary>
/// Aiming down the sights: the zoom input narrows the main camera's view while a firearm is out
/// and not reloading. zoomMode decides how the zoom key works; the head bobs sway the view.
/// </summary>
public class Ironsights : CachedMonoBehaviour
{
	/// <summary>
	/// hold: zoomed while the key is held; toggle: each press switches; both: a short press
	/// switches, a long one zooms only while held.
	/// </summary>
	public enum zoomType
	{
		hold,
		toggle,
		both
	}

	public zoomType zoomMode = zoomType.both;
	public float zoomFieldOfView = 35f;
	public float zoomSpeed = 120f;
	public float holdDelay = 0.4f;

	[HideInInspector]
	public bool reloading;
	[HideInInspector]
	public HeadBob VerticalBob;
	[HideInInspector]
	public HeadBob HorizontalBob;

	private FPSPlayer player;
	private float defaultFieldOfView;
	private float zoomPressTime;

	void Awake()
	{
		player = GetComponent<FPSPlayer>();
		foreach (HeadBob bob in GetComponentsInChildren<HeadBob>(true))
		{
			if (bob.Vertical)
			{
				VerticalBob = bob;
			}
			else
			{
				HorizontalBob = bob;
			}
		}
	}

	void Start()
	{
		defaultFieldOfView = Camera.main.fieldOfView;
	}

	void Update()
	{
		PlayerWeapons weapons = player.weaponObj.GetComponent<PlayerWeapons>();
		WeaponBehavior weapon = weapons.weaponOrder[weapons.currentWeapon];
		bool canZoom = !reloading && !weapon.unarmed && weapon.meleeSwingDelay == 0f && !WeaponBehavior.HideWeapon;

		bool zoomed = player.zoomed;
		if (Input.GetKeyDown(player.zoom))
		{
			zoomPressTime = Time.time;
			zoomed = zoomMode == zoomType.hold || !zoomed;
		}
		else if (Input.GetKeyUp(player.zoom) && (zoomMode == zoomType.hold || zoomMode == zoomType.both && Time.time - zoomPressTime > holdDelay))
		{
			zoomed = false;
		}
		player.zoomed = zoomed && canZoom;

		Camera camera = player.mainCamera;
		camera.fieldOfView = Mathf.MoveTowards(camera.fieldOfView, player.zoomed ? zoomFieldOfView : defaultFieldOfView, zoomSpeed * Time.deltaTime);
	}
}
