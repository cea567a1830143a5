/*
 * A two-team capture point run as a state machine. Every 0.1 s it weighs the units in its radius
 * per team (pets count 0.5, "nana" units 0.25, others 1) and hands both totals to the current
 * state. A separate per-frame loop feeds that state's signed progress factor into the base
 * AddFillValue. Each state replaces itself through ICapturePoint.SetState: Empty picks a
 * controlling team, Capturing fills, Contested holds and Reverse drains. When the fill falls from
 * above zero back to zero, Reset restores Empty; when it reaches full, the progress loop stops.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//Capture States
//Empty ->    Set team, Move to Capturing()
//Capturing -> if no team, MoveTo Reverse
//             if same amount from other team, MoveTo Contested
//             if more from same team, Change factor with enemy true/false
//Contested -> if no team, MoveTo Reverse
//             if no enemy, MoveTo Capturing
//             if more, MoveTo Capturing

public class DuelVariantStrategistCapture : StrategistCapture, ICapturePoint
{
    /// <summary>
    /// Starts empty and is replaced by the states themselves via SetState, and by Reset when the
    /// fill drains to zero.
    /// </summary>
    private ICaptureState currentState = new CaptureEmpty();
    [SerializeField] private BaseSkill contestedSkill;

    protected override void Start()
    {
        base.Start();
        
        // Runs beside the DetectCapture loop that base.Start begins; it stops only when
        // AddFillValue reports a full capture.
        StartCoroutine(UpdateProgress());
    }

    protected override IEnumerator DetectCapture()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.1f);
            // Only units whose OriginalTeam is 1 or 2 add to the totals below; any other unit
            // returned here is ignored.
            TargetSelectionHelper.GetAllUnitsInRadius(transform.position, captureRadius, out List<EntityController> unitsInRange, -1, false, false);

            float team1 = 0;
            float team2 = 0;
            unitsInRange.ForEach(x =>
            {
                // The pet check comes first, so a unit with both tags weighs 0.5. For example, two
                // pets and one nana unit total 0.5 + 0.5 + 0.25 = 1.25.
                float weight = x.IsOfTag("pet") ? 0.5f : x.IsOfTag("nana") ? 0.25f : 1f;
                if (x.OriginalTeam == 1) team1 += weight;
                else if (x.OriginalTeam == 2) team2 += weight;
            });

            // Team 1 is passed as the player side and team 2 as the enemy side.
            currentState.ControlUpdate(this, team1, team2);
        }
    }

    private IEnumerator UpdateProgress()
    {
        while (true)
        {
            // The state's value is a speed multiplier: 0 holds the fill, 1 or 2 fills, and a
            // negative value drains.
            if (AddFillValue(currentState.ProggressBar(this))) break;

            yield return null;
        }
    }

    protected override void Reset()
    {
        // Invoked from AddFillValue when the fill returns to zero, so the next tally can hand the
        // point to either team.
        currentState = new CaptureEmpty();
    }

    /// <summary>
    /// The controlling team sets the fill direction and colour, and it also sets entityController's
    /// team, which the base class uses in its capture queries.
    /// </summary>
    void ICapturePoint.SetControllerTeam(bool playerTeam)
    {
        if (playerTeam)
        {
            circleFill.fillClockwise = true;
            circleFill.color = Color.white;

            entityController.SetTeam(1);
        }
        else
        {
            circleFill.fillClockwise = false;
            circleFill.color = Color.red;

            entityController.SetTeam(2);
        }
    }

    void ICapturePoint.SetState(ICaptureState newState)
    {
        currentState = newState;
    }

    public void ShowContested()
    {
        // With no contested skill assigned, the tie produces no feedback.
        contestedSkill?.TrySkill(out _);
    }
}

/// <summary>
/// On a tie the point stays empty, showing contested only when both sides are present (1 vs 1 shows
/// it, 0 vs 0 does not). Otherwise the larger side becomes controller and capturing starts.
/// </summary>
internal class CaptureEmpty : ICaptureState
{
    public void ControlUpdate(ICapturePoint context, float teamPlayer, float teamEnemy)
    {
        //Tied
        if (teamPlayer == teamEnemy)
        {
            if (teamPlayer > 0) context.ShowContested();
            return;
        }

        context.SetControllerTeam(teamPlayer > teamEnemy);
        context.SetState(new CaptureCapturing(teamPlayer > teamEnemy));
    }

    public float ProggressBar(ICapturePoint context)
    {
        return 0;
    }
}

internal class CaptureCapturing : ICaptureState
{
    private bool isPlayerTeam;
    /// <summary>
    /// Stays at 1 until the first update recomputes it.
    /// </summary>
    private float factor = 1;

    public CaptureCapturing(bool isPlayerTeam)
    {
        this.isPlayerTeam = isPlayerTeam;
    }

    public void ControlUpdate(ICapturePoint context, float teamPlayer, float teamEnemy)
    {
        // Both totals are re-expressed from the controlling team's side, so the same comparisons
        // work for either team.
        float team = isPlayerTeam ? teamPlayer : teamEnemy;
        float enemyTeam = isPlayerTeam ? teamEnemy : teamPlayer;

        //No more team
        if (team == 0 || team < enemyTeam)
        {
            // The controllers are absent or outnumbered, so the fill starts draining for the same
            // controlling team.
            context.SetState(new CaptureReverse(isPlayerTeam));
            return;
        }

        //As many enemies as team
        if (team == enemyTeam)
        {
            context.SetState(new CaptureContested(isPlayerTeam));
            return;
        }

        // Outnumbering present enemies fills at normal speed; holding the point alone fills at
        // double speed. For example, 2 vs 1 gives 1 and 1.5 vs 0 gives 2.
        factor = enemyTeam > 0 ? 1 : 2;
    }

    public float ProggressBar(ICapturePoint context)
    {
        return factor;
    }
}

/// <summary>
/// Freezes the fill with a progress of 0 and fires the contested feedback on every tick while the
/// sides stay equal.
/// </summary>
internal class CaptureContested : ICaptureState
{
    private bool isPlayerTeam;

    public CaptureContested(bool isPlayerTeam)
    {
        this.isPlayerTeam = isPlayerTeam;
    }

    public void ControlUpdate(ICapturePoint context, float teamPlayer, float teamEnemy)
    {
        float team = isPlayerTeam ? teamPlayer : teamEnemy;
        float enemyTeam = isPlayerTeam ? teamEnemy : teamPlayer;
        //No more team
        if (team == 0 || team < enemyTeam)
        {
            context.SetState(new CaptureReverse(isPlayerTeam));
            return;
        }

        //Less enemies than team
        if (team > enemyTeam)
        {
            context.SetState(new CaptureCapturing(isPlayerTeam));
            return;
        }

        context.ShowContested();
    }

    public float ProggressBar(ICapturePoint context)
    {
        return 0;
    }
}

/// <summary>
/// Drains for the last controlling team. If that team outnumbers the enemy, capturing resumes; a
/// non-zero tie makes the point contested. The drain speed is 1 when the controllers are present
/// but outnumbered (1 vs 2) and 2 when they are absent (0 vs 3).
/// </summary>
internal class CaptureReverse : ICaptureState
{
    private bool isPlayerTeam;
    private float factor = 1;

    public CaptureReverse(bool isPlayerTeam)
    {
        this.isPlayerTeam = isPlayerTeam;
    }

    public void ControlUpdate(ICapturePoint context, float teamPlayer, float teamEnemy)
    {
        float team = isPlayerTeam ? teamPlayer : teamEnemy;
        float enemyTeam = isPlayerTeam ? teamEnemy : teamPlayer;

        //More team than enemy
        if (team > enemyTeam)
        {
            context.SetState(new CaptureCapturing(isPlayerTeam));
            return;
        }

        if (team == enemyTeam && team > 0)
        {
            context.SetState(new CaptureContested(isPlayerTeam));
            return;
        }

        factor = team > 0 ? 1 : 2;
    }

    public float ProggressBar(ICapturePoint context)
    {
        // Negated so that AddFillValue subtracts from the fill.
        return -factor;
    }
}
