using System;
using UnityEngine;

namespace Debuffs
{
	/// <summary>
	/// The debuffs held by the player (PlayerData) or by a creature (CharacterDamage): applies them,
	/// ticks them, drops the finished ones and carries their effects to the target.
	/// </summary>
	public class DebuffsController
	{
		public BetterList<BaseDebuff> DebuffsList = new BetterList<BaseDebuff>();

		public event Action<BaseDebuff> OnAppliedDebuff;
		public event Action<BaseDebuff> OnClearedDebuff;

		public readonly PlayerData Player;
		public readonly CharacterDamage Character;

		public DebuffsController(PlayerData player)
		{
			Player = player;
		}

		public DebuffsController(CharacterDamage character)
		{
			Character = character;
		}

		public void ApplyDebuff(BaseDebuff debuff)
		{
			if (debuff.IsIsolated)
			{
				for (int i = DebuffsList.size - 1; i >= 0; i--)
				{
					if (i < DebuffsList.size && DebuffsList[i].IsIsolated && DebuffsList[i].GetType() == debuff.GetType())
					{
						Remove(DebuffsList[i]);
					}
				}
			}

			if (!debuff.OnApply(this))
			{
				return;
			}

			DebuffsList.Add(debuff);
			if (OnAppliedDebuff != null)
			{
				OnAppliedDebuff(debuff);
			}
		}

		public void Tick()
		{
			// A tick may kill the target, and death clears the list, so the index is checked again.
			for (int i = DebuffsList.size - 1; i >= 0; i--)
			{
				if (i < DebuffsList.size && !DebuffsList[i].Tick())
				{
					Remove(DebuffsList[i]);
				}
			}
		}

		public void Remove(BaseDebuff debuff)
		{
			if (DebuffsList.Remove(debuff))
			{
				debuff.OnRemove();
				if (OnClearedDebuff != null)
				{
					OnClearedDebuff(debuff);
				}
			}
		}

		public void ClearDebuffs()
		{
			while (DebuffsList.size > 0)
			{
				Remove(DebuffsList[DebuffsList.size - 1]);
			}
		}

		/// <summary>
		/// Drops every harmful debuff that is not isolated.
		/// </summary>
		public void CancelDebuffs()
		{
			for (int i = DebuffsList.size - 1; i >= 0; i--)
			{
				BaseDebuff debuff = DebuffsList[i];
				if (!debuff.isBuff && !debuff.IsIsolated)
				{
					Remove(debuff);
				}
			}
		}

		#region EFFECTS
		public void Damage(float amount, DamageType damageType, DeathReason reason)
		{
			if (Player != null)
			{
				Player.ApplyDamage(null, amount, damageType, true, reason);
			}
			else if (Character != null)
			{
				Character.ApplyDamage(null, amount, damageType, true, reason);
			}
		}

		/// <summary>
		/// Heals up to the target's maximum.
		/// </summary>
		public void Heal(float amount, DeathReason reason)
		{
			if (Player != null)
			{
				amount = Mathf.Min(amount, Player.MaxHP - Player.HP);
			}
			if (amount > 0f)
			{
				Damage(-amount, DamageType.NOTYPE, reason);
			}
		}
		#endregion
	}
}
