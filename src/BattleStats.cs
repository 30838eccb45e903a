/*
 * Plain counters for one battle plus hit ratios derived from them; every field is public and
 * written by outside code.
 */
using Extensions.System;

public sealed class BattleStats
{
	public bool playerWon;
	public int crouchCount;
	public int jumpCount;
	public int successfulBlocks;

	public int selfMoveExecutionCount;
	public int selfSuccessfulHits;

	public int foeMoveExecutionCount;
	public int foeSuccessfulHits;

	public int maximumCombo;

	public float SelfHitRatio
	{
		// When no moves were executed the ratio is 0 rather than a division by zero.
		get { return selfMoveExecutionCount > 0 ? selfSuccessfulHits.DivideAsFloat(selfMoveExecutionCount) : 0.0f; }
	}

	public float FoeHitRatio
	{
		get { return foeMoveExecutionCount > 0 ? foeSuccessfulHits.DivideAsFloat(foeMoveExecutionCount) : 0.0f; }
	}
}
