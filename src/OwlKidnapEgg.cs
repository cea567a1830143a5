/*
 * A falling egg that holds a kidnapped hero. SetHero roots, disarms and hides the hero with buffs
 * that never expire. The egg starts 12 units above its spawn spot as an untargetable HiddenUnit.
 * After 0.5s it drops over 0.5s and becomes a normal Unit. When the egg dies, ReleaseHero moves
 * the hero to the egg and removes those buffs.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;


public class OwlKidnapEgg : MonoBehaviour
{
  [SerializeField]
  private SpriteRenderer spriteRenderer;

  [SerializeField]
  private FloatingTextEffect floatingTextEffect;

  /// <summary>
  /// Extra HP per difficulty index, added in Awake: 0, 5 or 15.
  /// </summary>
  [SerializeField]
  private List<float> difficultyHP = new List<float> { 0, 5, 15 };

  private EntityController eggEntity;
  private Health eggHealth;
  private AttributeController eggAttributes;

  private List<BuffBase> kidnapBuffs = new List<BuffBase>();
  private BuffController heroBuffController;


  private void Awake()
  {
    eggEntity = GetComponent<EntityController>();
    eggHealth = GetComponent<Health>();
    eggAttributes = GetComponent<AttributeController>();
    eggAttributes.AddAttributeValue("hp", difficultyHP.SafeIndex(DifficultyManager.Instance.GetDifficulty()));
  }


  public void SetHero(EntityController heroEntity)
  {
    // This debuffs happen before the spawn movements.
    heroBuffController = heroEntity.GetComponent<BuffController>();
    // A Duration of -1 is set on all three buffs; only ReleaseHero removes them, by Id.
    kidnapBuffs.Add(new RootBuff { Duration = -1 });
    kidnapBuffs.Add(new DisarmBuff { Duration = -1 });
    kidnapBuffs.Add(new HideBuff { Duration = -1 });
    kidnapBuffs.ForEach(x => heroBuffController.ReceiveBuff(x, heroEntity));

    // Move Logic
    var targetPos = transform.position;
    transform.position = transform.position + new Vector3(0f, 12f);
    // Hidden while falling so it cannot be targeted before it lands.
    eggEntity.Type = EntityType.HiddenUnit;
    StartCoroutine(MoveDown(targetPos));

    // Listener
    eggHealth.OnDiedEvent += ReleaseHero;

    var heroDataRef = heroEntity.GetComponent<HeroDataRef>();

    floatingTextEffect.SetColor(heroEntity.GetComponent<GraphicsContainer>().MainColor);

    // Chooses the egg's hero sprite from the hero's facing tag: 0 by default, 1 left, 2 back, 3
    // right.
    var index = 0;
    if (heroEntity.IsOfTag("left")) index = 1;
    else if (heroEntity.IsOfTag("back")) index = 2;
    else if (heroEntity.IsOfTag("right")) index = 3;

    spriteRenderer.sprite = heroDataRef.HeroData.GetSprite(index, heroDataRef.HeroData.Level);
  }


  public void ReleaseHero(Health eggHealth)
  {
    // heroBuffController's transform is the hero's, so this places the hero where the egg died.
    heroBuffController.transform.position = eggHealth.transform.position;

    // Ending the debuffs at the end of hero spawning.
    kidnapBuffs.ForEach(x => heroBuffController.RemoveBuff(x.Id));
  }


  private IEnumerator MoveDown(Vector3 targetPos)
  {
    yield return new WaitForSeconds(0.5f);
    yield return transform.DOMove(targetPos, 0.5f).WaitForCompletion();
    eggEntity.Type = EntityType.Unit;
  }
}
