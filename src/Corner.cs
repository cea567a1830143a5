/*
 * Serializable pair of a SpawnX column and a SpawnY row, which gives nine combinations.
 */
using System;

[Serializable]
internal struct Corner
{
    public SpawnX X;
    public SpawnY Y;
}
