/*
 * Runs an entity's skills in a coroutine loop that tries them in priority order each frame. After
 * a skill fires, the loop waits for the cooldown that skill reports. Stop and Refresh halt or
 * restart the loop and the attack graphics, and Locked turns both into no-ops. Removing skills
 * stops the loop, edits the list and refreshes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SkillController : MonoBehaviour
{
    [SerializeField]
    private bool startOn = true;
	public bool Locked = false;

    private readonly List<BaseSkill> activeSkills = new List<BaseSkill>();
	public Action OnStop;
	public Action<bool> OnRefresh;

	Coroutine runningCoroutine;

	GraphicsContainer graphicContainer;

	float nextTime = 0;

	void Awake() {
		this.graphicContainer = this.gameObject.GetComponentPlugged<GraphicsContainer>();
	}

	private void Start()
    {
        if(this.startOn) {
            this.runningCoroutine = StartCoroutine(this.SkillLoop());
        }
    }

    public void Stop()
    {
		if(this.Locked) {
			return;
		}

		if (runningCoroutine != null)
		{
			StopCoroutine(runningCoroutine);
		}

		graphicContainer?.StopAttack();

		OnStop?.Invoke();
	}

    public void Refresh(bool hardRefresh = true)
    {
		// Skipped on an inactive object, because Unity cannot start a coroutine there.
		if(this.Locked || !this.gameObject.activeSelf) {
			return;
		}

		if (runningCoroutine != null)
        {
            StopCoroutine(runningCoroutine);
        }

        runningCoroutine = StartCoroutine(SkillLoop(hardRefresh));

		graphicContainer?.StartAttack();
		OnRefresh?.Invoke(hardRefresh);
	} 

	public void RegisterSkill(BaseSkill skill) {
		int i;
		for (i = 0; i < this.activeSkills.Count; i++) {
			// Inserts before the first skill of lower priority, keeping the list highest-first
			// with equal priorities after existing ones. For example, priorities 5,3 plus a new 3
			// gives 5,3,3.
			if(this.activeSkills[i].Priority < skill.Priority) {
				break;
			}
		}

		this.activeSkills.Insert(i, skill);
	}

	public void RemoveSkill(BaseSkill skill) {
		if (this.runningCoroutine != null && !this.Locked) {
			this.StopCoroutine(this.runningCoroutine);
		}

		this.Stop();
		this.activeSkills.Remove(skill);
		// Refresh restarts the loop as a hard refresh, so the remaining skills are tried without
		// waiting out the last cooldown.
		this.Refresh();
	}

	public void RemoveAllSkills() {
		if (this.runningCoroutine != null && !this.Locked) {
			this.StopCoroutine(this.runningCoroutine);
		}

		this.Stop();
		this.activeSkills.Clear();
		this.Refresh();
	}

    private IEnumerator SkillLoop(bool hardRefresh = true)
    {
        // Waits one frame before the first attempt.
        yield return null;

		// A soft refresh keeps the remaining cooldown; a hard refresh ignores it. For example, a
		// skill used with a 2 s wait and refreshed 0.5 s later waits another 1.5 s.
		if (!hardRefresh && this.nextTime > Time.time) {
			yield return new WaitForSeconds(this.nextTime - Time.time);
		}

        while (true)
        {
			// Tries skills from highest priority down. After the first one fires and its wait
			// ends, the scan restarts from the top.
			foreach (BaseSkill skill in this.activeSkills) {
				if (skill.TrySkill(out float nextUseTime)) {
					this.nextTime = Time.time + nextUseTime;
					yield return new WaitForSeconds(nextUseTime);
					break;
				}
			}

			// When no skill fires, the loop tries again on the next frame.
			yield return null;
		}
    }
}
