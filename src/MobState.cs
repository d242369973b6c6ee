/// <summary>
/// A mob's alert state. The first four values index BetterAI.MobStatesCounter and AI.MobStatesCounter
/// (the HUD reads 2 as low and 3 as high alert); Dead and Undefined are never counted.
/// </summary>
public enum MobState
{
	Idle,
	LookingForPlayer,
	Angry,
	Attacking,
	Dead,
	Undefined
}
