/*
 * Counts a chick toward its owl while the chick is alive. On enable it calls AddChick and
 * subscribes to its own death, so dying calls RemoveChick. When the owl raises its second-phase or
 * disjoint event, the chick stops listening for its death, so later deaths no longer change the
 * count. Without an owl reference nothing is registered.
 */
using UnityEngine;


public class OwlChickDeathEffect : MonoBehaviour
{
  [SerializeField]
  private OwlMovement owlMovement;

  private Health health;
  private bool setUpFlag;


  private void Awake()
  {
    health = gameObject.GetComponentPlugged<Health>();
  }


  private void OnEnable()
  {
    if (!owlMovement)
    {
      return;
    }
    owlMovement.OnSecondPhasePreEnter += Unregister;
    owlMovement.OnDisjointChicks += Unregister;
    // Each enable calls AddChick again.
    Register();
  }


  private void OnDisable()
  {
    // setUpFlag is set only by Register, so this skips unsubscribing when there was no owl.
    if (!setUpFlag)
    {
      return;
    }
    owlMovement.OnSecondPhasePreEnter -= Unregister;
    owlMovement.OnDisjointChicks -= Unregister;
  }


  private void Register()
  {
    owlMovement.AddChick();
    health.OnDiedEvent += OnDeath;
    setUpFlag = true;
  }


  private void Unregister()
  {
    health.OnDiedEvent -= OnDeath;
  }


  private void OnDeath(Health _)
  {
    if (setUpFlag && owlMovement)
    {
      owlMovement.RemoveChick();
    }
  }
}
