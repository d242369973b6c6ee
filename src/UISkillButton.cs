/*
 * Check button that carries a skill and an overlay sprite for its inactive state.
 */
using UnityEngine;

public class UISkillButton : UICheckButton
{
	#region Variables
	public UISprite InactiveStateOverlay;
	
	public Skill CurrentSkill;
	#endregion
}
