/*
 * Pulses the object's uniform scale up and down around 1 by about cap.
 */
using UnityEngine;

// ReSharper disable once CheckNamespace
public class GrowUpAndDown : MonoBehaviour
{
	[SerializeField] private float cap = 0.3f;
	[SerializeField] private float grow = 1;

	[SerializeField] private float speed = 0.01f;
	private bool isGrowing = true;

	private void Update()
	{
		if (isGrowing && grow > 1 + cap || !isGrowing && grow < 1 - cap)
		{
			isGrowing = !isGrowing;
		}

		// The target sits 0.1 past the cap because Lerp only approaches its target, so grow can
		// cross the limit and flip direction. With cap 0.3 the target is 1.4, and the flip comes
		// once grow passes 1.3.
		grow = Mathf.Lerp(grow, 1 + (isGrowing ? cap + 0.1f : -cap - 0.1f), speed);
		
		transform.localScale = new Vector3(grow, grow, grow);
	}
}
