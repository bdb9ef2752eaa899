/*
 * Declares the state sets for the player and for enemies, plus identifiers for scripted events.
 */
using static MathHelper;

public enum ePlayerState
{
	Shade,
	Nightmare,
	Dead,
	TransformingShade,
	TransformingNightmare,
	Attack,
	Chewing,
	/// <summary>
	/// Normal shares Shade's value of 0, so the two compare equal.
	/// </summary>
	Normal = Shade
}

public enum eEnemyState
{
	Idle,
	Patrol,
	Investigate,

	HideInLight,
	HuntPlayer,

	Dead,
	Attack,

	// Bad States
	NoPathIsConfused,
	CtrlRestart,

	Throwable,
	BeingChewed,
	AggroPause,

	PanicPause,
	Suspicious,
	FallDown,
	TripOver,
	DeadEnd,
	InvestigatePause,
	Dummy
}

public enum ScriptedEvent
{
	Event1,
	Event2,
}
