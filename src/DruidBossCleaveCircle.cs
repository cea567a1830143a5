/*
 * Animates a telegraph circle that fills over timeFill seconds. It then swaps to the end image and
 * detaches from its parent, so the circle stays at the world position it had when the fill
 * finished.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DruidBossCleaveCircle : MonoBehaviour
{
	[SerializeField] private Image circleBase;
	[SerializeField] private Image circleEnd;
	[SerializeField] private Image circleFill;

    public float timeFill = 2;

    private void Start()
    {
		this.transform.right = Vector3.zero;
		StartCoroutine(this.Filling());
	}

	private IEnumerator Filling()
    {
		var passedTime = 0f;
		while( passedTime < this.timeFill)
        {
			passedTime += Time.deltaTime;
			yield return null;
			circleFill.fillAmount = passedTime / this.timeFill;
		}

		circleEnd.gameObject.SetActive(true);
		circleBase.gameObject.SetActive(false);
		circleFill.gameObject.SetActive(false);
		this.transform.SetParent(null);
	}

}
