/*
 * Holds one spawn's card, team and index; LocationIndex defaults to -1.
 */
using System;

public class SpawnerInfo
{
	public SpawnerCard Card;

	public TeamType Team;

	public int Index;

	public int LocationIndex = -1;
}
