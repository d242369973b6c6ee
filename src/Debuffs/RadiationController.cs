using System;
using System.Collections.Generic;

namespace Debuffs
{
	/// <summary>
	/// The virus scale of a map that has one: the player's radiation level against the change
	/// places that split it into grades. It becomes active, and tells the HUD, once the player is
	/// first infected.
	/// </summary>
	public class RadiationController : CachedMonoBehaviour
	{
		public static RadiationController Contoroller;

		public float MaxRadiation = 100f;
		/// <summary>
		/// Radiation levels where the grade goes up, in ascending order.
		/// </summary>
		public List<float> RadiationChangePlaces = new List<float>() { 25f, 50f, 75f, 95f };

		public event Action OnActivated;

		public bool IsActive { get; private set; }

		public float CurrentRadiation
		{
			get { return GameClient.HasPlayer ? GameClient.player.PlayerData.RadiationLevel : 0f; }
		}

		/// <summary>
		/// How many change places the radiation has passed.
		/// </summary>
		public int GetGrade(float radiation)
		{
			int grade = 0;
			while (grade < RadiationChangePlaces.Count && radiation > RadiationChangePlaces[grade])
			{
				grade++;
			}
			return grade;
		}

		void Awake()
		{
			Contoroller = this;
		}

		void OnDestroy()
		{
			if (Contoroller == this)
			{
				Contoroller = null;
			}
		}

		void Update()
		{
			if (!IsActive && CurrentRadiation > 0f)
			{
				IsActive = true;
				if (OnActivated != null)
				{
					OnActivated();
				}
			}
		}
	}
}
