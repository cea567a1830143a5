/*
 * Marks a scene spot that can launch a tutorial step, but only while the game mode is the
 * tutorial. Awake registers the point as the static Instance. When CallAtStart is set, Start waits
 * briefly and then calls CallTutorial. CallTutorial picks the step from MyType plus the current
 * map layer or the current interaction, spawns it on TutorialFlow, and then starts the active
 * tutorial.
 */
using System.Collections;
using UnityEngine;

public class TutorialPoint : MonoBehaviour
{
	private void Awake()
	{
		// Each point that wakes overwrites Instance, so the last one to wake is kept.
		TutorialPoint.Instance = this;
	}

	private IEnumerator Start()
	{
		if (this.CallAtStart && WickedSaveManager.CurrentGameMode == "Tutorial")
		{
			// The short wait moves the call to a later frame, after this frame's Start methods
			// have run.
			yield return new WaitForSeconds(0.01f);
			this.CallTutorial();
		}
		yield break;
	}

	private void CallTutorial()
	{
		if (WickedSaveManager.CurrentGameMode == "Tutorial")
		{
			switch (this.MyType)
			{
			case TutorialFlow.TutorialType.FIRST_TUTORIAL:
				TutorialFlow.Instance.SpawnTutorial(this.MyType);
				TutorialFlow.Instance.StartActiveTutorial();
				break;
			// One SECOND_SHOP point covers three shop steps by layer: layer 1 spawns itself, layer
			// 2 THIRD_SHOP and layer 3 FOURTH_SHOP. Other layers spawn nothing.
			case TutorialFlow.TutorialType.SECOND_SHOP:
				if (MapGlobalInfo.actualLayer == 1)
				{
					TutorialFlow.Instance.SpawnTutorial(this.MyType);
					TutorialFlow.Instance.StartActiveTutorial();
				}
				else if (MapGlobalInfo.actualLayer == 2)
				{
					TutorialFlow.Instance.SpawnTutorial(TutorialFlow.TutorialType.THIRD_SHOP);
					TutorialFlow.Instance.StartActiveTutorial();
				}
				else if (MapGlobalInfo.actualLayer == 3)
				{
					TutorialFlow.Instance.SpawnTutorial(TutorialFlow.TutorialType.FOURTH_SHOP);
					TutorialFlow.Instance.StartActiveTutorial();
				}
				break;
			// Node selection uses the same kind of mapping: layer 0 spawns itself, layer 1
			// SELECT_NODES2 and layer 2 SELECT_NODES3.
			case TutorialFlow.TutorialType.SELECT_NODES:
				if (MapGlobalInfo.actualLayer == 0)
				{
					TutorialFlow.Instance.SpawnTutorial(this.MyType);
					TutorialFlow.Instance.StartActiveTutorial();
				}
				else if (MapGlobalInfo.actualLayer == 1)
				{
					TutorialFlow.Instance.SpawnTutorial(TutorialFlow.TutorialType.SELECT_NODES2);
					TutorialFlow.Instance.StartActiveTutorial();
				}
				else if (MapGlobalInfo.actualLayer == 2)
				{
					TutorialFlow.Instance.SpawnTutorial(TutorialFlow.TutorialType.SELECT_NODES3);
					TutorialFlow.Instance.StartActiveTutorial();
				}
				break;
			// BATTLE only fires on layer 0 and END_COMBAT only on layer 1. Points on other layers
			// do nothing.
			case TutorialFlow.TutorialType.BATTLE:
				if (MapGlobalInfo.actualLayer == 0)
				{
					TutorialFlow.Instance.SpawnTutorial(this.MyType);
					TutorialFlow.Instance.StartActiveTutorial();
				}
				break;
			case TutorialFlow.TutorialType.END_COMBAT:
				if (MapGlobalInfo.actualLayer == 1)
				{
					TutorialFlow.Instance.SpawnTutorial(this.MyType);
					TutorialFlow.Instance.StartActiveTutorial();
				}
				break;
			// This step depends on the current interaction being Treasure, not on the layer.
			case TutorialFlow.TutorialType.END_TUTORIAL:
				if (InteractionManager.currentInteraction == Interaction.Treasure)
				{
					TutorialFlow.Instance.SpawnTutorial(this.MyType);
					TutorialFlow.Instance.StartActiveTutorial();
				}
				break;
			}
		}
	}

	public TutorialFlow.TutorialType MyType;

	public bool CallAtStart;

	public static TutorialPoint Instance;
}
