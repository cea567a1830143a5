/*
 * Scene-persistent singleton that counts how many party heroes carry each synergy. UpdateSynergies
 * rebuilds SynergiesToAmount from the hero pool and the current party, then fires OnSynergyChanged
 * with (null, 0) as a general refresh signal. It runs whenever WickedSaveManager finishes a load
 * or changes slot. Other code reads counts through GetSynergyAmount and applies bonuses to party
 * members with ReceiveSynergies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Synergies
{
    public class SynergyManager : MonoBehaviour
    {
        [SerializeField] private SynergyData[] synergies;
        public static SynergyManager Instance;

        public static event Action<SynergyData, int> OnSynergyChanged;

        private void Awake()
        {
            // A second instance destroys its own GameObject, so only the first one survives scene
            // loads.
            if (Instance)
            {
                Destroy(gameObject);
                return;
            }
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }

        public SynergyData GetSynergyByName(string name)
        {
            return synergies.FirstOrDefault(x => x.Name == name);
        }

        public SynergyData GetSynergyByID(string id)
        {
            return synergies.FirstOrDefault(x => x.ID == id);
        }

        public int GetSynergyCount()
        {
            // If no configured synergy is named exactly "Mythic", the lookup returns null and
            // TryGetValue throws ArgumentNullException.
            return GetSynergyAmount(GetSynergyByName("Mythic"));
        }

        public void GetSynergyCountAll()
        {
            foreach (var (data, count) in SynergiesToAmount)
            {
                print($"{data.Name}: {count}");
            }
        }

        public int GetSynergyAmount(SynergyData synergy)
        {
            if (SynergiesToAmount.TryGetValue(synergy, out var amount))
            {
                return amount;
            }
            return 0;
        }

        /// <summary>
        /// The readonly modifier fixes only the reference; Clear and UpdateSynergies rebuild the
        /// contents.
        /// </summary>
        public readonly Dictionary<SynergyData, int> SynergiesToAmount = new();
        private readonly Dictionary<SynergyData, int> LastSynergyValues = new();

        private void OnEnable()
        {
            // Seeds every configured synergy at zero before the first load event arrives.
            Clear();
            WickedSaveManager.OnLoadEnd += RefreshSynergies;
            WickedSaveManager.OnSlotChanged += RefreshSynergies;
        }

        private void OnDisable()
        {
            WickedSaveManager.OnLoadEnd -= RefreshSynergies;
            WickedSaveManager.OnSlotChanged -= RefreshSynergies;
        }

        public void RefreshSynergies()
        {
            LastSynergyValues.Clear();
            UpdateSynergies();
        }

        public static SynergyManager GetInstance()
        {
            return Instance;
        }

        public void Clear()
        {
            SynergiesToAmount.Clear();
            LastSynergyValues.Clear();
            foreach (var synergy in synergies)
            {
                if (synergy == null)
                {
                    continue;
                }
                SynergiesToAmount.Add(synergy, 0);
                LastSynergyValues.Add(synergy, 0);
            }
        }

        public void ReceiveSynergies(EntityController entity)
        {
            if (entity.Team != Teams.Party)
            {
                return;
            }
            // Synergies with a count of zero are passed on too, so each bonus component decides
            // what zero means. Synergies without a SynergyBonusBase are skipped.
            foreach (var (data, amount) in SynergiesToAmount)
            {
                var synergyBonus = data.GetComponent<SynergyBonusBase>();
                if (!synergyBonus)
                {
                    continue;
                }
                synergyBonus.EnableSynergyBonus(entity, amount);
            }
        }

        public SynergyData GetSynergyDataByName(string _name)
        {
            SynergyData data = null;
            foreach (var syn in synergies)
            {    
                // Only the stored name has its spaces removed, and case is ignored: "ironwill"
                // matches "Iron Will" but "iron will" does not. The loop does not stop at a match,
                // so the last match wins.
                if(_name.ToLower() == syn.Name.Replace(" ", "").ToLower())
                {
                    data = syn;
                }
            }
            return data;
        }

        public void UpdateSynergies()
        {
            // Unlike Clear, the rebuilt keys are the synergies found on heroes in the pool.
            // Configured synergies that no hero carries drop out until the next Clear, and
            // GetSynergyAmount then returns 0 for them.
            SynergiesToAmount.Clear();
            foreach (var heroData in HeroDataManager.GetHeroPool())
            {   
                foreach (var synergy in heroData.HeroSynergies)
                {
                  if (!SynergiesToAmount.ContainsKey(synergy))
                    SynergiesToAmount.Add(synergy, 0);
                }
            }
            
            // Counts one per occurrence: heroes A {Fire, Beast} and B {Fire} give Fire 2 and Beast
            // 1. Empty or destroyed party slots are skipped.
            foreach (var hero in PartyData.Instance.HeroesRework)
            {   
                if (!hero)
                {
                    continue;
                }
                foreach (var synergy in hero.HeroSynergies)
                {
                    if (!SynergiesToAmount.ContainsKey(synergy))
                    {
                        SynergiesToAmount.Add(synergy, 0);
                    }
                    SynergiesToAmount[synergy]++;
                }
            }

            OnSynergyChanged?.Invoke(null, 0);
        }
    }
}
