/*
 * Drives an owl boss's bombing runs. A shadow object is tweened along start-to-end point pairs,
 * and frost zones are spawned along each path. Start plays a one-pass entrance, and
 * BombardmentCoroutine, which another component must start, runs the full sequence. That sequence
 * is three volleys (pointPairs, rapidFire1, rapidFire2), then lighting a bonfire, then a
 * screen-wide blizzard. FireSquad runs each pass and starts CalculateBombardmentPoints beside the
 * shadow tween, so zones appear while the shadow is still moving. The shadow is one shared object,
 * so a pass must finish before the next begins.
 */
using System.Collections;
using System.Collections.Generic;
using Audio;
using DG.Tweening;
using UnityEngine;


public class OwlBombardmentController : MonoBehaviour
{
  [SerializeField]
  private PointPair entracePoint = new PointPair();

  [SerializeField]
  private List<PointPair> pointPairs = new List<PointPair>();

  [SerializeField]
  private List<PointPair> rapidFire1 = new List<PointPair>();

  [SerializeField]
  private List<PointPair> rapidFire2 = new List<PointPair>();

  [SerializeField]
  private GameObject owlShadow;

  [SerializeField]
  private GameObject frostZone;

  [SerializeField]
  private GameObject globalFrostZone;

  [SerializeField]
  private AudioClip firstEntranceSFX;

  [SerializeField]
  private AudioClip secondEntranceSFX;

  [SerializeField]
  private AudioClip swooshSFX;

  /// <summary>
  /// Total time budget for one volley. FireSquad splits it across the passes, and the entrance pass
  /// uses all of it.
  /// </summary>
  private float bombingDelay = 1f;


  /// <summary>
  /// Draws every configured path in the editor so designers can place the point pairs; the entrance
  /// pair is not drawn.
  /// </summary>
  private void OnDrawGizmosSelected()
  {
    Gizmos.color = Color.green;

    pointPairs.ForEach((PointPair x) => DrawTragectory(x));
    rapidFire1.ForEach((PointPair x) => DrawTragectory(x));
    rapidFire2.ForEach((PointPair x) => DrawTragectory(x));
  }


  /// <summary>
  /// Green marks the start, red the end and yellow the path.
  /// </summary>
  private static void DrawTragectory(PointPair tragectory)
  {
    Gizmos.color = Color.green;

    Gizmos.DrawWireSphere(tragectory.startPoint, 0.25f);

    Gizmos.color = Color.red;
    Gizmos.DrawWireSphere(tragectory.endPoint, 0.25f);

    Gizmos.color = Color.yellow;
    Gizmos.DrawLine(tragectory.startPoint, tragectory.endPoint);
  }


  private IEnumerator Start()
  {
    // This being created within a parent that is moving would cause inconsystencies.
    transform.SetParent(null);
    transform.position = Vector3.zero;

    // Waits one frame before the entrance pass begins.
    yield return null;
    SoundManager.Play(swooshSFX, AudioVolumes.EffectVolume);
    owlShadow.SetActive(true);
    // Pointing the shadow's local x-axis along the path makes the sprite face its direction of
    // flight.
    owlShadow.transform.right = entracePoint.endPoint - entracePoint.startPoint;
    owlShadow.transform.DOMove(entracePoint.endPoint, bombingDelay).From(entracePoint.startPoint).OnComplete(delegate
    {
      owlShadow.SetActive(false);
      SoundManager.Play(firstEntranceSFX, AudioVolumes.EffectVolume);
    });
  }


  /// <summary>
  /// Sequence after the entrance SFX: 2s, first volley, 2s, second volley, 2s, third volley, 1s,
  /// light a bonfire, 2s, then the global blizzard. It runs about 9s plus the volleys.
  /// </summary>
  public IEnumerator BombardmentCoroutine()
  {
    SoundManager.Play(secondEntranceSFX, AudioVolumes.EffectVolume);
    yield return new WaitForSeconds(2f);
    yield return FireSquad(pointPairs);
    yield return new WaitForSeconds(2f);

    yield return FireSquad(rapidFire1);
    yield return new WaitForSeconds(2f);

    yield return FireSquad(rapidFire2);
    yield return new WaitForSeconds(1f);
    BonfireManager.Instance?.TurnAnyOn();

    yield return new WaitForSeconds(2f);
    GlobalBlizzard();
  }


  /// <summary>
  /// Each pass lasts bombingDelay / count. With 4 pairs, each pass tweens for 0.25s, so the whole
  /// volley takes about 2 × bombingDelay including the gaps.
  /// </summary>
  private IEnumerator FireSquad(List<PointPair> fireSequence)
  {
    float betweenDelay = bombingDelay / fireSequence.Count;
    foreach (PointPair tragectory in fireSequence)
    {
      // The tween's OnComplete clears this captured flag; the loop below polls it so the next pass
      // cannot reuse the shadow mid-flight.
      var passInProgress = true;
      owlShadow.SetActive(true);
      owlShadow.transform.right = tragectory.endPoint - tragectory.startPoint;
      owlShadow.transform.DOMove(tragectory.endPoint, betweenDelay).From(tragectory.startPoint).OnComplete
      (
        delegate
        {
          owlShadow.SetActive(false);
          passInProgress = false;
        });

      SoundManager.Play(swooshSFX, AudioVolumes.EffectVolume);
      StartCoroutine(CalculateBombardmentPoints(tragectory, betweenDelay));
      while (passInProgress)
      {
        yield return null;
      }

      // Pauses one pass-length between passes.
      yield return new WaitForSeconds(betweenDelay);
    }
  }


  /// <summary>
  /// Spaces frost zones evenly along the on-screen part of the path, with the zones spread over the
  /// same time as the pass. The endpoints are clamped before measuring.
  /// </summary>
  private IEnumerator CalculateBombardmentPoints(PointPair pointPair, float delayBetweenShots)
  {
    var pointA = CombatSpawner.Instance.ClampToScreen(pointPair.startPoint);
    var pointB = CombatSpawner.Instance.ClampToScreen(pointPair.endPoint);
    var totalDistance = Vector3.Distance(pointA, pointB);
    var direction = (pointB - pointA).normalized;
    const float blizzardDiameter = 2f;
    // With a path 12 units long: floor(12 / 4) = 3 zones, 4 units apart. They sit at 2, 6 and 10
    // units from A, one every delay/3 seconds.
    var blizzardCount = Mathf.FloorToInt(totalDistance / (2 * blizzardDiameter));
    var distancePerBlizzard = totalDistance / blizzardCount;
    var spawnPoint = pointA + (direction * distancePerBlizzard) / 2;
    delayBetweenShots /= blizzardCount;

    for (var i = 0; i < blizzardCount; i++)
    {
      yield return new WaitForSeconds(delayBetweenShots);
      Instantiate(frostZone, spawnPoint, Quaternion.identity).SetActive(true);
      spawnPoint += direction * distancePerBlizzard;
    }
  }


  /// <summary>
  /// Spawns one screen-wide frost zone at the origin. It is public so it can also be triggered
  /// outside the bombardment sequence.
  /// </summary>
  public void GlobalBlizzard()
  {
    Instantiate(globalFrostZone, Vector3.zero, Quaternion.identity).SetActive(true);
  }
}
