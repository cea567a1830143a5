/*
 * A box that fills its casting bar over timerNeeded seconds while the unit query around it finds
 * at least one non-pet unit within 1.5. When full, it turns the bar green and gives armor to every
 * artificer-tagged unit from a 30-radius query. It then fades out and plays its FX. The complete
 * flag makes the reward happen only once.
 */
using System.Linq;
using UnityEngine;
    public class ScrapBoxController : MonoBehaviour
    {
        private float timerNeeded = 4f;
        [SerializeField] private FXEffect fXEffect;
        private FadeAndDie fadeAndDie;
        private EntityController entity;
        private CastingBar castingBar;
        private float timerAux = 0;
        private bool complete = false;

        private void Awake()
        {
            entity = gameObject.GetComponentPlugged<EntityController>();
            castingBar = gameObject.GetComponentPlugged<CastingBar>();
            fadeAndDie = gameObject.GetComponentPlugged<FadeAndDie>();
        }

        private void Update()
        {
            if (complete)
            {
                return;
            }

            // Returns early when the query finds no units; its extra arguments are passed as they
            // are.
            if (!TargetSelectionHelper.GetAllUnitsInRadius(transform.position, 1.5f, out var entities, entity.Team, true, false))
            {
                return;
            }

            entities = entities.Where(x => !x.IsOfTag("pet")).ToList();

            if (entities.IsEmpty())
            {
                return;
            }

            // Progress is never reset, so it pauses while no one is near and resumes later. At 2
            // seconds out of 4, the bar shows 0.5.
            timerAux += Time.deltaTime;
            castingBar.SetValue(timerAux / timerNeeded);

            if (timerAux < timerNeeded)
            {
                return;
            }

            castingBar.SetValue(1);
            castingBar.SetColor(Color.green);

            // Set before the rewards so no later frame can grant them again.
            complete = true;

            if (TargetSelectionHelper.GetAllUnitsInRadius(transform.position, 30f, out var targets, entity.Team, true, true))
            {
                targets = targets.Where(x => x.IsOfTag("artificer")).ToList();
                if (!targets.IsEmpty())
                {
                    foreach (EntityController target in targets)
                    {
                        // Each matching unit gets AttributeValue(2, 0) added to its armor.
                        target.GetComponent<AttributeController>().AddAttributeValue("armor", new AttributeValue(2, 0));
                    }
                }
            }

            fadeAndDie.Activate();
            fXEffect?.Activate(entity, entity, gameObject);
        }
    }
