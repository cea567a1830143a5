/*
 * A serializable description of one validator: Index picks the rule in QuestFactory's validator
 * builders, and Parms holds its string arguments.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class QuestValidatorSave
{
	public int Index;

	public List<string> Parms = new List<string>();

	public QuestValidatorSave()
	{
	}

	public QuestValidatorSave(int index)
	{
		Index = index;
	}

	public QuestValidatorSave(int index, List<string> parms)
	{
		Index = index;
		// Stores the caller's list itself, not a copy.
		Parms = parms;
	}
}
