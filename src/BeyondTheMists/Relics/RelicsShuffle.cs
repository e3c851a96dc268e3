/*
 * Builds and weights the pool of relic, weapon, fusion and gold offerings for the hero, then draws
 * a one-, three- or five-item selection from it. SelectRelics drives the flow: Check marks maxed
 * talents and equip fullness, FusionCheck and PossibleCheck refill possibleRelics, Shuffle turns
 * that list into a weighted and shuffled poolRelics, and ClearOwned drops anything already picked.
 * The lists and flags are shared instance state, so each step reads what the previous one left
 * behind. DiscardRelic later removes a pick from selectedRelics and pays experience by its rarity.
 */
using System.Collections.Generic;
using System.Linq;
using Dravirel.Helpers;
using TalvoNo;
using GartaRel;
using AlmeTro.Currency;
using AlmeTro.RPG;
using UnityEngine;

namespace BeyondTheMists.Relics
{
    public class RelicsShuffle : MonoBehaviour
    {
        /// <summary>
        /// Singleton reference set in Awake and read through the static field by other code.
        /// </summary>
        public static RelicsShuffle Instance;
        public bool isEndless;
        /// <summary>
        /// lvlUpOdd multiplies the pool copies of talents the hero already owns; fusionOdd is the
        /// copy count for unowned fusions; both are compared against an int loop counter, so a
        /// value such as 2.5 yields 3 copies.
        /// </summary>
        public float lvlUpOdd, fusionOdd;
        /// <summary>
        /// Experience paid by DiscardRelic for each rarity.
        /// </summary>
        public int xpCommon,xpUncommon,xpRare,xpEpic,xpLegendary;

        /// <summary>
        /// _length is the number of picks for the current selection; _randRelic keeps the last
        /// drawn index so the catch block can log it.
        /// </summary>
        private int _length = 0,_randRelic = 0;
        public bool _full;
        /// <summary>
        /// _maxEquips is the combined weapon and relic slot capacity; _totalEquips counts equipped
        /// entries at level 4 or higher.
        /// </summary>
        private int _maxEquips, _totalEquips;

        public List<Talent> allRelics = new List<Talent>();
        public List<Talent> heroesRelics = new List<Talent>();
        public List<Talent> goldRelics = new List<Talent>();
        private List<Talent> _goldPool = new List<Talent>();
        public List<Talent> fusionRelics = new List<Talent>();
        public List<Talent> possibleRelics = new List<Talent>();
        public List<Talent> poolRelics = new List<Talent>();
        /// <summary>
        /// Ids of maxed talents; Check only ever adds to this list, so ids gathered in earlier
        /// calls stay excluded.
        /// </summary>
        public List<string> removeTalents = new List<string>();
        public List<string> alreadySelected = new List<string>();
        public List<Talent> selectedRelics = new List<Talent>();

        private void Awake()
        {
            // A second instance destroys its GameObject, while the first one registers itself.
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
            }
            else
            {
                Instance = this;
            }

            _full = false;
            // Seeds candidates with hero relics the hero does not already own and that either
            // allow every hero or whose PossibleHeroes name matches the hero GameObject's name.
            foreach (var relic in heroesRelics.Where(relic => relic != null && !Hero.Instance.TalentProxy.HasTalent(relic.id) &&
                                                              (relic.possibleHeroes ==PossibleHeroes.All ||
                        relic.possibleHeroes.ToString().Equals(Hero.Instance.gameObject.name)))) {
                possibleRelics.Add(relic);
            }
            _maxEquips = GameAssets.Instance.maxWeaponsCount + GameAssets.Instance.maxRelicsCount;
        }

        /// <summary>
        /// Marks owned relics, weapons and fusions that have reached level 4 as maxed, strips them
        /// from possibleRelics, and recomputes whether the equip slots are full.
        /// </summary>
        private void Check()
        {
            foreach (var talent in Hero.Instance.TalentProxy.talents.Where(talent => talent != null && talent.talentLevel >= 4 && 
                talent.talentType is TalentType.Relic or TalentType.Weapon or TalentType.Fusion)) {
                if (!removeTalents.Contains(talent.id)) {
                    removeTalents.Add(talent.id);
                }
            }

            foreach (var id in removeTalents) {
                possibleRelics.RemoveAll(r =>  r!= null && r.id == id);
            }
            
            // If the proxy or either limit list is null, _totalEquips keeps its previous value and
            // _full is derived from that.
            if (Hero.Instance.TalentProxy != null && Hero.Instance.TalentProxy.weaponlimit != null && Hero.Instance.TalentProxy.relicLimit != null) {
                _totalEquips =
                    Hero.Instance.TalentProxy.weaponlimit.Count(t => t != null && t.talentLevel >= 4) +
                    Hero.Instance.TalentProxy.relicLimit.Count(t => t != null && t.talentLevel >= 4);
            }
            
            // Example: with 3 weapon and 3 relic slots, _maxEquips is 6 and _full turns true once
            // six equipped entries are at level 4 or higher.
            _full = _totalEquips >= _maxEquips;
        }
        /// <summary>
        /// Unlocks fusions whose two ingredients are both in removeTalents, and keeps owned fusions
        /// below level 4 available for levelling.
        /// </summary>
        private void FusionCheck()
        {
            // fusionItem1 and fusionItem2 are dereferenced for every fusion entry in allRelics.
            fusionRelics = allRelics.Where(f => f != null).Where(f => f != null && f.talentType == TalentType.Fusion)
                .Where(f => removeTalents.Contains(f.fusionItem1.id) && removeTalents.Contains(f.fusionItem2.id)).ToList();
            foreach (var fusion in fusionRelics.Where(fusion => fusion != null &&
                            !Hero.Instance.TalentProxy.HasTalent(fusion.id) && !possibleRelics.Contains(fusion))) {
                possibleRelics.Add(fusion);
            }
            foreach (var fusion in Hero.Instance.TalentProxy.talents.Where(t => t != null &&
                t.talentType == TalentType.Fusion && t.talentLevel < 4).ToList()
                     .Where(fusion => !possibleRelics.Contains(fusion) && fusion != null)) {
                possibleRelics.Add(fusion);
            }
        }
        /// <summary>
        /// Adds gold relics to the pool only when slots are full or fewer than three maxed equips
        /// remain to fill them.
        /// </summary>
        private void GoldCheck()
        {
            // Example: with _maxEquips 6, gold relics join once _totalEquips reaches 3; at 2 the
            // method returns without adding anything.
            if (!_full && _totalEquips < _maxEquips - 3)
                return;
            foreach (Talent relic in goldRelics.Where(r=> r != null)){
                    poolRelics.Add(relic);
            }
        }
        /// <summary>
        /// Refills possibleRelics from allRelics with relics and weapons that need no unlock, plus
        /// those whose unlock has been earned.
        /// </summary>
        void PossibleCheck()
        {
            var artifact = allRelics.Where(b => b != null && b.talentType is (TalentType.Relic or TalentType.Weapon)).ToList();
            foreach (var possible in artifact.ToList().Where(b => string.IsNullOrWhiteSpace(b.unlockableId)).Where(possible => !possibleRelics.Contains(possible) && possible != null))
            {
                possibleRelics.Add(possible);
            }
            // Without an UnlockableDatabase instance, unlock-gated entries are not added at all.
            if (UnlockableDatabase.Instance != null)
            {
                foreach (var possible in artifact.ToList()
                             .Where(b => !string.IsNullOrWhiteSpace(b.unlockableId)).Where(b => HasUnlockedThisRelic(b))
                             .Where(possible => !possibleRelics.Contains(possible) && possible != null))
                {
                    possibleRelics.Add(possible);
                }
            }
        }
        
        /// <summary>
        /// True when an unlocked entry has a trigger name equal to the talent's unlockableId;
        /// UnlockableDatabase.Instance is read directly.
        /// </summary>
        public bool HasUnlockedThisRelic(Talent b)
        {
            return UnlockableDatabase.Instance.unlockablesInstance.FirstOrDefault(u => u != null && u.triggerName == b.unlockableId && u.unlocked) != null;
        }
        
        /// <summary>
        /// Rebuilds poolRelics from scratch, with each candidate repeated by weight so that a
        /// uniform draw favours heavier entries.
        /// </summary>
        private void Shuffle()
        {
            poolRelics.Clear();
            PossibleCheck();
            
            // Once the relic slots are taken, unowned relics drop out and only relics already held
            // can appear, as level-ups; the weapon check below follows the same rule.
            if(AlmeTro.RPG.Hero.Instance.TalentProxy.relicLimit.Count >= GameAssets.Instance.maxRelicsCount)
                possibleRelics.RemoveAll(r => r != null && r.talentType == TalentType.Relic && !AlmeTro.RPG.Hero.Instance.TalentProxy.HasTalent(r.id));

            if(AlmeTro.RPG.Hero.Instance.TalentProxy.weaponlimit.Count >= GameAssets.Instance.maxWeaponsCount)
                possibleRelics.RemoveAll(r => r != null && r.talentType == TalentType.Weapon && !AlmeTro.RPG.Hero.Instance.TalentProxy.HasTalent(r.id));
            
            // Endless mode keeps only Epic and Legendary candidates.
            if(isEndless)
                possibleRelics.RemoveAll(r => r.rarity != Rarity.Epic && r.rarity != Rarity.Legendary);

            foreach (var relic in possibleRelics.Where(relic => !removeTalents.Contains(relic.id) && relic != null)) {
                if (relic != null && (relic.talentType == TalentType.Fusion && !Hero.Instance.TalentProxy.HasTalent(relic.id))) {
                    for (int i = 0; i < fusionOdd; i++) poolRelics.Add(relic); 
                }
                else {
                    // Example: if RarityDictionary.Odds gives 3 for a rarity and lvlUpOdd is 2, an
                    // owned relic gets 6 copies and an unowned one gets 3.
                    for (int i = 0; i < RarityDictionary.Odds[relic.rarity]; i++) {
                        if (Hero.Instance.TalentProxy.HasTalent(relic.id)) {
                            for (int j = 0; j < lvlUpOdd; j++) {
                                poolRelics.Add(relic); 
                            }
                        }
                        else {
                            poolRelics.Add(relic);
                        }
                    }
                }
            }
            PXShuffle.Shuffle(poolRelics);
        }

        /// <summary>
        /// Rebuilds alreadySelected from the current picks and removes every pool copy of them, so
        /// a single selection cannot offer the same talent twice.
        /// </summary>
        private void ClearOwned()
        {            
            alreadySelected.Clear();
            foreach (var t in selectedRelics.Where(t => t != null && !alreadySelected.Contains(t.id))) {
                alreadySelected.Add(t.id);
            }
            poolRelics.RemoveAll(t => t != null && alreadySelected.Contains(t.id));
        }
        /// <summary>
        /// Sends the given experience straight to LevelManager.
        /// </summary>
        public void MimDe(int xpAmount)
        {
            LevelManager.Instance.SendXP(xpAmount);
        }

        /// <summary>
        /// A chest draws a random number of items and may include fusions; any other call draws
        /// three and drops unowned fusions.
        /// </summary>
        public void SelectRelics(bool isChest)
        {
            selectedRelics.Clear();
            alreadySelected.Clear();

            Check();
            
            if (isChest)
            {
                FusionCheck();
                _length = 0;
                // Each later test overrides the earlier one: a roll of 15 gives 3, 5 gives 5, 50
                // gives 1, and any roll above 70 leaves 0 and is then set to 1, so every roll
                // above 20 yields one pick.
                int odd = PXDice.Range(1, 100);
                if (odd <= 70)
                    _length = 1;
                if (odd <= 20)
                    _length = 3;
                if (odd <= 10)
                    _length = 5;
                if (_length == 0)
                    _length = 1;
            }
            else
            {
                _length = 3;
            }

            // Non-chest selections never offer a fusion that the hero does not already hold.
            if (!isChest)
            {
                possibleRelics.RemoveAll(r => r!= null && r.talentType == TalentType.Fusion && !AlmeTro.RPG.Hero.Instance.TalentProxy.HasTalent(r.id));
            }

            Shuffle();

            for (int i = 0; i < _length; i++)
            {
                Check();
                // For chests, the candidates and the pool are rebuilt before each pick, so earlier
                // picks and newly maxed talents are taken into account.
                if (isChest)
                {
                    Check();
                    FusionCheck();
                    if (AlmeTro.RPG.Hero.Instance.TalentProxy.relicLimit.Count >= GameAssets.Instance.maxRelicsCount)
                        if (possibleRelics != null)
                            possibleRelics.RemoveAll(r => r != null && r.talentType == TalentType.Relic && !AlmeTro.RPG.Hero.Instance.TalentProxy.HasTalent(r.id));

                    if (AlmeTro.RPG.Hero.Instance.TalentProxy.weaponlimit.Count >= GameAssets.Instance.maxWeaponsCount)
                        if (possibleRelics != null)
                            possibleRelics.RemoveAll(r => r != null && r.talentType == TalentType.Weapon && !AlmeTro.RPG.Hero.Instance.TalentProxy.HasTalent(r.id));

                    Shuffle();
                    ClearOwned();
                    Check();
                }
                try{
                    if (isChest)
                    {
                        // When slots are full and a fusion is still present, the draw comes from
                        // the non-Artifact entries; otherwise GoldCheck may add gold relics first
                        // and the draw is made among Artifact entries.
                        if (_full)
                        {
                            if (poolRelics.Exists(t => t != null && t.talentType == TalentType.Fusion))
                            {
                                _randRelic = PXDice.Range(0, poolRelics.Count(t => t != null && !(t.talentType is TalentType.Artifact)));
                                selectedRelics.Add(poolRelics.Where(t => t != null && t.talentType is TalentType.Fusion or TalentType.Weapon or TalentType.Relic).ToList()[_randRelic]);
                                ClearOwned();
                                Check();
                            }
                            else
                            {
                                GoldCheck();
                                _randRelic = PXDice.Range(0, poolRelics.Count(t => t != null && t.talentType is TalentType.Artifact));
                                selectedRelics.Add(poolRelics.Where(t => t != null && t.talentType is TalentType.Artifact).ToList()[_randRelic]);
                                ClearOwned();
                                Check();
                            }
                        }
                        else
                        {
                            if (!poolRelics.Exists(t => t != null && t.talentType == TalentType.Weapon || t.talentType == TalentType.Relic || t.talentType == TalentType.Fusion) || _full)
                            {
                                GoldCheck();
                                _randRelic = PXDice.Range(0, poolRelics.Count(t => t != null && t.talentType is TalentType.Artifact));
                                selectedRelics.Add(poolRelics.Where(t => t != null && t.talentType is TalentType.Artifact).ToList()[_randRelic]);
                                ClearOwned();
                                Check();
                            }
                            else
                            {
                                // Draws a uniform index over all weighted copies of weapons,
                                // relics and fusions, so an entry's chance equals its share of
                                // copies.
                                _randRelic = PXDice.Range(0,
                                    poolRelics.Count(t => t != null && !(t.talentType is TalentType.Artifact)));
                                selectedRelics.Add(poolRelics.Where(t => t != null && (t.talentType == TalentType.Fusion ||
                                    t.talentType == TalentType.Weapon || t.talentType == TalentType.Relic)).ToList()[_randRelic]);
                                ClearOwned();
                                Check();
                            }
                        }
                    }
                    else
                    {
                        if (!poolRelics.Exists(t => t != null && t.talentType == TalentType.Weapon || t.talentType == TalentType.Relic || t.talentType == TalentType.Fusion) || _full)
                        {
                            GoldCheck();
                            _randRelic = PXDice.Range(0, poolRelics.Count(t => t != null && t.talentType is TalentType.Artifact));
                            selectedRelics.Add(poolRelics.Where(t => t != null && t.talentType is TalentType.Artifact).ToList()[_randRelic]);
                            ClearOwned();
                            Check();
                        }
                        else
                        {
                            _randRelic = PXDice.Range(0,
                                poolRelics.Count(t => t != null && !(t.talentType is TalentType.Artifact)));
                            selectedRelics.Add(poolRelics.Where(t => t != null && (t.talentType == TalentType.Fusion ||
                                t.talentType == TalentType.Weapon || t.talentType == TalentType.Relic)).ToList()[_randRelic]);
                            ClearOwned();
                            Check();
                        }
                        // After each non-chest pick, any unowned fusion copies are cleared from
                        // the pool again.
                        poolRelics.RemoveAll(r => r!= null && r.talentType == TalentType.Fusion && !Hero.Instance.TalentProxy.HasTalent(r.id));
                    }
                } catch (System.Exception){
                    Debug.LogError("chicomelancia: " + poolRelics.Count);
                    Debug.LogError("sucodechocolate: " + _randRelic);
                    Debug.LogError("birina: " + poolRelics[_randRelic]);
                    throw;
                }
                // Reshuffles and removes the new pick, so the next iteration draws from a fresh
                // order without duplicates.
                if (poolRelics != null)
                    PXShuffle.Shuffle(poolRelics);      
                ClearOwned();
                Check();

            }
            Check();
        }

        /// <summary>
        /// Ignores relics that are not in the current selection; rarities without a case pay no
        /// experience.
        /// </summary>
        public void DiscardRelic(Talent relic)
        {
            if (selectedRelics == null || !selectedRelics.Contains(relic))
                return;
            selectedRelics.Remove(relic);
            switch (relic.rarity)
            {
                case Rarity.Epic:
                    LevelManager.Instance.SendXP(xpEpic);
                    break;
                case Rarity.Legendary:
                    LevelManager.Instance.SendXP(xpLegendary);
                    break;
                case Rarity.Uncommon:
                    LevelManager.Instance.SendXP(xpUncommon);
                    break;
                case Rarity.Rare:
                    LevelManager.Instance.SendXP(xpRare);
                    break;
                case Rarity.Common:
                    LevelManager.Instance.SendXP(xpCommon);
                    break;
            }
        }
    }
}
