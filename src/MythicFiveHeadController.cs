/*
 * Scene component that keeps the static list of MythicFiveHeadBuff instances and decides which one
 * leads in ap. Add, Remove and ap changes all go through CallUpdate. CallUpdate uses the updating
 * flag to merge requests into one coroutine on Instance, so Instance must exist first. Awake
 * resets the list and the flag.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using Lean.Localization;

public class MythicFiveHeadController : MonoBehaviour
{
    private static List<MythicFiveHeadBuff> allPupils = new List<MythicFiveHeadBuff>();
    private static bool updating = false;
    private static MythicFiveHeadController Instance;
    private void Awake()
    {
        allPupils = new List<MythicFiveHeadBuff>();
        updating = false;
        Instance = this;
    }

    public static void Add(MythicFiveHeadBuff newPupil)
    {
        allPupils.Add(newPupil);
        CallUpdate();
    }

    public static void Remove(MythicFiveHeadBuff deadPupil)
    {
        allPupils.Remove(deadPupil);
        CallUpdate();
    }

    public static void CallUpdate()
    {
        if (updating) return;
        updating = true;
        Instance.StartCoroutine(UpdateEverything());
    }

    private static IEnumerator UpdateEverything()
    {
        // Waiting one frame merges every add, remove or ap change in that frame into a single
        // pass.
        yield return null;

        float allInt = 0;
        MythicFiveHeadBuff starPupil = null;

        allPupils.ForEach(pupil =>
        {
            // The comparison is strict, so on a tie the earlier instance in the list leads. For
            // example, ap values of 10, 30 and 30 pick the second instance and give an allInt of
            // 70.
            if(starPupil == null || pupil.CurrentInt > starPupil.CurrentInt)
            {
                starPupil = pupil;
            }

            allInt += pupil.CurrentInt;
        });

        // With no instances, the flag is cleared so later calls can start a new pass.
        if (starPupil == null)
        {
            updating = false;
            yield break;
        }

        starPupil.GainStatus(allInt);

        foreach(var pupil in allPupils.Where(x => x != starPupil))
        {
            pupil.LoseStatus(starPupil.CurrentInt);
        }

        updating = false;
    }
}
