/*
 * Builds the sets of talent offers shown on level-up, from chests and from vendors, and applies
 * the debug and test flows that feed those offers back into the hero. GetRelicsToLevelUp runs a
 * fixed number of rounds, and each round goes through GetPossibilities, then the level-up or chest
 * post-processing, then Shuffle, then one of the Get* pickers. Each round's pick is appended to a
 * shared selected list, so later rounds exclude talents already offered. Candidates are weighted
 * by the rarity odds built in Start, and a random gold bag is the fallback whenever a category has
 * no candidate. Every ownership check reads the hero's current talents through Proxy, matching
 * talents by id.
 */
using com.ootii.Messages;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dravirel.Helpers;
using AlmeTro.RPG;
using UnityEngine;
using Random = UnityEngine.Random;

namespace GartaRel
{
    public class Shuffler : MonoBehaviour
    {
        /// <summary>
        /// Set in Start, so callers reaching Shuffler.Instance before this component's Start has
        /// run will find it unassigned.
        /// </summary>
        public static Shuffler Instance;
        /// <summary>
        /// Rarity-to-weight table that the weighted pickers use as a copy count per candidate. It
        /// is filled once in Start from the inspector fields common to legendary, so later changes
        /// to those fields do not reach it.
        /// </summary>
        private Dictionary<AlmeTro.Currency.Rarity, int> Odds;
        /// <summary>
        /// Main catalogue searched for weapons, fusions and the hidden vendor-only flasks, each
        /// told apart by talentType.
        /// </summary>
        public List<TalvoNo.Talent> allRelics;
        /// <summary>
        /// Weapons tied to one hero; an entry is only used when possibleHeroes.ToString() equals
        /// Hero.Instance.heroName.
        /// </summary>
        public List<TalvoNo.Talent> heroesRelics;
        /// <summary>
        /// Fallback pool for GetRandomGoldBag; it must hold at least one entry whenever a category
        /// comes up empty.
        /// </summary>
        public List<TalvoNo.Talent> goldRelics;
        private List<TalvoNo.Talent> _goldPool;
        /// <summary>
        /// Catalogue of graded family relics (Grade1 to Grade3) offered as new relics or relic
        /// upgrades.
        /// </summary>
        public List<TalvoNo.Talent> families;
        /// <summary>
        /// Catalogue of loyalty talents; they enter the new-relic pool and also back the separate
        /// Loyalties category.
        /// </summary>
        public List<TalvoNo.Talent> loyalties;
        /// <summary>
        /// Shared cap on owned weapons plus fusions; both types count against it.
        /// </summary>
        public int maxWeapons = 6;
        /// <summary>
        /// Cap on relics; the new-relic checks compare it to owned Grade1-3 talents, while the
        /// chest filter compares it to talents of type Relic.
        /// </summary>
        public int maxRelics = 10;
        /// <summary>
        /// Talent ids excluded from the new-weapon and new-relic pools only; upgrades, fusions,
        /// flasks and GetLoyalty do not read it.
        /// </summary>
        public List<string> banishList = new List<string>();

        /// <summary>
        /// XP sent by GetRelativeXP for a relic of the matching rarity.
        /// </summary>
        public int xpCommon;
        public int xpUncommon;
        public int xpRare;
        public int xpEpic;
        public int xpLegendary;

        /// <summary>
        /// Rarity weights copied into Odds at Start; a weight of 3 puts three copies of each
        /// candidate of that rarity into the draw.
        /// </summary>
        public int common;
        public int uncommon;
        public int rare;
        public int epic;
        public int legendary;

        /// <summary>
        /// The reroll and banish counters below are changed only by the Reroll/Banish methods at
        /// the end of this class and are never read here.
        /// </summary>
        public int defaultReshuffle = 3;
        public int currentReshuffle = 3;
        public int currentBanish  = 3;
        /// <summary>
        /// Last result of DebugLevelUpShuffle, which the debug apply methods consume.
        /// </summary>
        public List<ShuffleResult> debugList = new List<ShuffleResult>();

        /// <summary>
        /// Output of the CheckIf* test methods: for each of three rounds, the availability flag and
        /// the talent actually picked.
        /// </summary>
        public List<bool> resultOfASearch = new List<bool>();
        public List<TalvoNo.Talent> shuffleResult = new List<TalvoNo.Talent>();
        
        /// <summary>
        /// Publishes the singleton and snapshots the rarity weights; the weighted pickers need
        /// Odds, so they must not run before this.
        /// </summary>
        private void Start()
        {
            Instance = this;
            Odds = new Dictionary<AlmeTro.Currency.Rarity, int>()
            {
                { AlmeTro.Currency.Rarity.Common, common },
                { AlmeTro.Currency.Rarity.Uncommon, uncommon },
                { AlmeTro.Currency.Rarity.Rare, rare },
                { AlmeTro.Currency.Rarity.Epic, epic },
                { AlmeTro.Currency.Rarity.Legendary, legendary },
            };
        }

        /// <summary>
        /// Re-read on every access, so each check sees the hero's talent list as it is at that
        /// moment.
        /// </summary>
        private TalvoNo.TalentProxy Proxy => AlmeTro.RPG.Hero.Instance.TalentProxy;

        /// <summary>
        /// Appends without a duplicate check; the filters only test whether the id is present, so
        /// repeated ids change nothing.
        /// </summary>
        public void AddOnBanishList(string talentId)
        {
            banishList.Add(talentId);
        }
        
        /// <summary>
        /// Grants XP by rarity through LevelManager. A null relic sends nothing, and so does a
        /// rarity outside the five cases.
        /// </summary>
        public void GetRelativeXP(TalvoNo.Talent relic)
        {
            if (relic == null) return;
            switch (relic.rarity)
            {
                case AlmeTro.Currency.Rarity.Legendary:
                    LevelManager.Instance.SendXP(xpLegendary);
                    break;
                case AlmeTro.Currency.Rarity.Epic:
                    LevelManager.Instance.SendXP(xpEpic);
                    break;
                case AlmeTro.Currency.Rarity.Uncommon:
                    LevelManager.Instance.SendXP(xpUncommon);
                    break;
                case AlmeTro.Currency.Rarity.Rare:
                    LevelManager.Instance.SendXP(xpRare);
                    break;
                case AlmeTro.Currency.Rarity.Common:
                    LevelManager.Instance.SendXP(xpCommon);
                    break;
            }
        }

        /// <summary>
        /// Same draw as GetRelicsToLevelUp, with the category tags dropped so that only the talents
        /// are returned.
        /// </summary>
        public List<TalvoNo.Talent> Get(bool isChest = false, bool isVendor = false)
        {
            return Reduce(GetRelicsToLevelUp(isChest, isVendor));
        }
        public List<TalvoNo.Talent> Reduce(List<ShuffleResult> shuffle)
        {
            return shuffle.Select(s => s.talent).ToList();
        }
        /// <summary>
        /// The number of rounds is 3 for level-ups and vendors. For chests it is rolled: a roll
        /// under 10 gives 5, under 20 gives 3, and anything else gives 1, so a roll of 7 offers
        /// five talents and a roll of 50 only one.
        /// </summary>
        public List<ShuffleResult> GetRelicsToLevelUp(bool isChest, bool isVendor = false)
        {
            List<TalvoNo.Talent> selectedList = new List<TalvoNo.Talent>();
            List<ShuffleResult> result = new List<ShuffleResult>();

            int cap = 3;

            if (isChest)
            {
                int roll = PXDice.Range(1, 100);
                cap = roll < 10 ? 5 : roll < 20 ? 3 : 1;
            }
            // Possibilities are rebuilt every round, because each pick is added to selectedList
            // and narrows the next round's candidates and caps. Gold bags are added too.
            for (int i = 0; i < cap; i++)
            {
                var possibilitiesAvailable = GetPossibilities(selectedList, isChest, isVendor);
                ShuffleResult result1 = Shuffle(possibilitiesAvailable, selectedList, isChest, isVendor);
                result.Add(result1);
                selectedList.Add(result1.talent);
            }

            return result;
        }

        /// <summary>
        /// Tunes level-up weights by duplicating entries. The draw in Shuffle is uniform over list
        /// entries, so a duplicate doubles a category's chance.
        /// </summary>
        private List<ShufflePossibilities> LevelUpPostProcessing(List<ShufflePossibilities> possibilitiesList)
        {
            // Weapon Upgrade Check
            if (Proxy.talents.Count(t => t != null && t.talentType == TalvoNo.TalentType.Weapon) < 2)
            {
                // Upgrading weapons is only offered once the hero owns at least two weapons;
                // fusions do not count toward this.
                possibilitiesList.RemoveAll(p => p == ShufflePossibilities.WeaponUpgrade);
            }
            
            // New Weapon Check
            if (possibilitiesList.Contains(ShufflePossibilities.NewWeapon))
            {
                // If Weapon slots are not nearly full, Double the Possibilities
                if (Proxy.talents.Count(t => t != null && t.talentType == TalvoNo.TalentType.Weapon) < 5)
                {
                    // Example: with 3 weapons and the list [WeaponUpgrade, NewWeapon, Loyalties],
                    // this step and the next give [WeaponUpgrade, NewWeapon, Loyalties, NewWeapon,
                    // WeaponUpgrade], so NewWeapon has 2/5 odds instead of 1/3.
                    possibilitiesList.Add(ShufflePossibilities.NewWeapon);
                }
            }
            
            // If Weapon Upgrade is possible, Double the Possibilities
            if (possibilitiesList.Contains(ShufflePossibilities.WeaponUpgrade))
            {
                possibilitiesList.Add(ShufflePossibilities.WeaponUpgrade);
            }

            // If no possibility was found, there will be a gold bag generation
            if (possibilitiesList.Count == 0)
            {
                // Pushes an empty list to the gold-bag branch, so Shuffle never indexes into an
                // empty list.
                possibilitiesList.Add(ShufflePossibilities.None);
            }

            return possibilitiesList;
        }

        /// <summary>
        /// Enforces per-chest limits, counting talents picked in earlier rounds of this same chest
        /// that the hero does not already own.
        /// </summary>
        private List<ShufflePossibilities> ChestPostProcessing(List<ShufflePossibilities> possibilitiesList, List<TalvoNo.Talent> selectedList)
        {
            // Fusion Check, if a new fusion was already selected, remove it
            if (selectedList.Count(s => s != null && s.talentType == TalvoNo.TalentType.Fusion && !IsTalentOnAList(s, Proxy.talents)) > 0)
            {
                // At most one new fusion is offered per chest.
                possibilitiesList.RemoveAll(p => p == ShufflePossibilities.Fusion);
            }

            // New Weapon Check, if already found a weapon don't duplicate and also if the cap is reached, don't show it
            var weaponSelected = selectedList.Count(s => s != null && s.talentType == TalvoNo.TalentType.Weapon && !IsTalentOnAList(s, Proxy.talents));
            var weaponsInPlayer = Proxy.talents.Count(t => t != null && (t.talentType == TalvoNo.TalentType.Weapon || t.talentType == TalvoNo.TalentType.Fusion));
            // Example: maxWeapons 6, 4 owned weapons or fusions and 2 new weapons already picked
            // in this chest gives 6, so NewWeapon is removed.
            if (weaponSelected + weaponsInPlayer >= maxWeapons)
            {
                possibilitiesList.RemoveAll(p => p == ShufflePossibilities.NewWeapon);
            }

            // When a fusion is on offer it displaces new weapons entirely for this round.
            if (possibilitiesList.Contains(ShufflePossibilities.Fusion))
            {
                possibilitiesList.RemoveAll(p => p == ShufflePossibilities.NewWeapon);
            }
            
            // New Relic Check, if already found a relic don't duplicate and also if the cap is reached, don't show it
            var relicSelected = selectedList.Count(s => s != null && s.talentType == TalvoNo.TalentType.Relic && !IsTalentOnAList(s, Proxy.talents));
            var relicsInPlayer = Proxy.talents.Count(t => t != null && t.talentType == TalvoNo.TalentType.Relic);
            if (relicSelected + relicsInPlayer >= maxRelics)
            {
                possibilitiesList.RemoveAll(p => p == ShufflePossibilities.NewRelic);
            }

            // If no possibility was found, there will be a gold bag generation
            if (possibilitiesList.Count == 0)
            {
                possibilitiesList.Add(ShufflePossibilities.None);
            }

            return possibilitiesList;
        }

        /// <summary>
        /// Applies the mode's post-processing, shuffles a copy of the list and draws one category,
        /// then dispatches to the matching picker. Each picker falls back to a gold bag when it has
        /// no candidate.
        /// </summary>
        private ShuffleResult Shuffle(List<ShufflePossibilities> possibilitiesList, List<TalvoNo.Talent> selectedList, bool isChest = false, bool isVendor = false)
        {
            if (!isChest)
            {
                possibilitiesList = LevelUpPostProcessing(possibilitiesList);
            }
            else
            {
                possibilitiesList = ChestPostProcessing(possibilitiesList, selectedList);
            }

            try
            {
                // Shuffles a copy rather than the list passed in. If the shuffle throws, the error
                // is logged and the draw uses the unshuffled list.
                var newPossibilitiesList = new List<ShufflePossibilities>();
                newPossibilitiesList.AddRange(possibilitiesList);
                newPossibilitiesList.Shuffle();
                possibilitiesList = newPossibilitiesList;
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            var randomPossibility = possibilitiesList[PXDice.Range(0, possibilitiesList.Count)];
            // In chests this overrides the draw: Fusion survives ChestPostProcessing only when no
            // new fusion was picked yet, which is the same condition tested here, so any chest
            // round whose list holds Fusion returns a fusion.
            if (isChest && possibilitiesList.Contains(ShufflePossibilities.Fusion) && randomPossibility != ShufflePossibilities.Fusion)
            {
                if (selectedList.Count(s => s != null && s.talentType == TalvoNo.TalentType.Fusion && !IsTalentOnAList(s, Proxy.talents)) == 0)
                {
                    randomPossibility = ShufflePossibilities.Fusion;
                }
            }
            switch (randomPossibility)
            {
                case ShufflePossibilities.None:
                    return new ShuffleResult(GetRandomGoldBag(), randomPossibility);
                case ShufflePossibilities.WeaponUpgrade:
                    return new ShuffleResult(GetWeaponUpgrade(selectedList), randomPossibility);
                case ShufflePossibilities.NewWeapon:
                    return new ShuffleResult(GetNewWeapon(selectedList, isVendor), randomPossibility);
                case ShufflePossibilities.RelicUpgrade:
                    return new ShuffleResult(GetRelicUpgrade(selectedList), randomPossibility);
                case ShufflePossibilities.NewRelic:
                    return new ShuffleResult(GetNewRelic(selectedList, isVendor), randomPossibility);
                case ShufflePossibilities.Fusion:
                    return new ShuffleResult(GetNewFusion(selectedList), randomPossibility);
                case ShufflePossibilities.FusionUpgrade:
                    return new ShuffleResult(GetFusionUpgrade(selectedList), randomPossibility);
                case ShufflePossibilities.Flask:
                    return new ShuffleResult(GetFlask(selectedList), randomPossibility);
                case ShufflePossibilities.Loyalties:
                    return new ShuffleResult(GetLoyalty(selectedList), randomPossibility);
                // Any category without a case, including None, yields a gold bag.
                default:
                    return new ShuffleResult(GetRandomGoldBag(), randomPossibility);
            }
        }

        /// <summary>
        /// Uniform pick among loyalties not yet picked this round set, with a gold bag when none
        /// remain. The hero's own talents are not checked here.
        /// </summary>
        public TalvoNo.Talent GetLoyalty(List<TalvoNo.Talent> selectedList)
        {
            var source = GetPossibleLoyalties(selectedList);
            return source is { Count: > 0 } ? source[PXDice.Range(0, source.Count)] : GetRandomGoldBag();
        }

        public List<TalvoNo.Talent> GetPossibleLoyalties(List<TalvoNo.Talent> selectedList)
        {
            var result = new List<TalvoNo.Talent>();

            foreach (var loyalty in loyalties)
            {
                // The filter uses the catalogue entry's talentLevel, so a loyalty asset above
                // level 99 is never offered.
                if (loyalty != null && !IsTalentOnAList(loyalty, selectedList) && loyalty.talentLevel <= 99)
                {
                    result.Add(loyalty);
                }
            }

            return result;
        }

        /// <summary>
        /// Vendor-only category. Draws uniformly, without rarity weighting, among the flasks that
        /// GetPossibleFlasks returns.
        /// </summary>
        public TalvoNo.Talent GetFlask(List<TalvoNo.Talent> selectedList)
        {
            var source = GetPossibleFlasks(selectedList);
            return source is { Count: > 0 } ? source[PXDice.Range(0, source.Count)] : GetRandomGoldBag();
        }
        public List<TalvoNo.Talent> GetPossibleFlasks(List<TalvoNo.Talent> selectedList)
        {
            var result = new List<TalvoNo.Talent>();

            foreach (var talent in allRelics)
            {
                // Flasks are hidden, vendor-only entries of allRelics that the hero does not hold
                // and that are not already picked.
                if (talent != null && talent.talentType == TalvoNo.TalentType.Hidden && talent.vendorOnly &&
                    !IsTalentOnAList(talent, selectedList) && !Hero.Instance.TalentProxy.HasTalent(talent.id))
                {
                    result.Add(talent);
                }
            }

            return result;
        }
        /// <summary>
        /// Uniform pick from goldRelics. It is used both for the None category and as the fallback
        /// of every picker.
        /// </summary>
        public TalvoNo.Talent GetRandomGoldBag()
        {
            return goldRelics[PXDice.Range(0, goldRelics.Count)];
        }

        /// <summary>
        /// Weighted pick: each candidate is added Odds[rarity] times. Example: common weight 10 and
        /// legendary weight 1 with candidates A (common) and B (legendary) gives 11 entries, so A
        /// wins 10/11 of the time. Rarities missing from Odds, or candidates whose rarity weights
        /// total zero, leave nothing to draw.
        /// </summary>
        public TalvoNo.Talent GetNewWeapon(List<TalvoNo.Talent> selectedList, bool isVendor = false)
        {
            var source = GetPossibleNewWeapons(selectedList, isVendor);
            if (source is not { Count: > 0 })
            {
                return GetRandomGoldBag();
            }
            List<TalvoNo.Talent> forOdds = new List<TalvoNo.Talent>();

            foreach (var talent in source)
            {
                for (int i = 0; i < Odds[talent.rarity]; i++)
                {
                    forOdds.Add(talent);
                }
            }

            forOdds.Shuffle();
            return forOdds[PXDice.Range(0, forOdds.Count)];
        }

        /// <summary>
        /// Same weighted draw as GetNewWeapon, over the fusions that GetPossibleFusions currently
        /// allows.
        /// </summary>
        public TalvoNo.Talent GetNewFusion(List<TalvoNo.Talent> selectedList)
        {
            var source = GetPossibleFusions(selectedList);
            if (source is not { Count: > 0 })
            {
                return GetRandomGoldBag();
            }
            List<TalvoNo.Talent> forOdds = new List<TalvoNo.Talent>();

            foreach (var talent in source)
            {
                for (int i = 0; i < Odds[talent.rarity]; i++)
                {
                    forOdds.Add(talent);
                }
            }

            forOdds.Shuffle();
            return forOdds[PXDice.Range(0, forOdds.Count)];
        }

        /// <summary>
        /// Same weighted draw over new relics. isVendor selects the vendor-only or the regular
        /// pool, since that pool filters on an exact vendorOnly match.
        /// </summary>
        public TalvoNo.Talent GetNewRelic(List<TalvoNo.Talent> selectedList, bool isVendor = false)
        {
            var source = GetPossibleNewRelics(selectedList, isVendor);
            if (source is not { Count: > 0 })
            {
                return GetRandomGoldBag();
            }
            List<TalvoNo.Talent> forOdds = new List<TalvoNo.Talent>();

            foreach (var talent in source)
            {
                for (int i = 0; i < Odds[talent.rarity]; i++)
                {
                    forOdds.Add(talent);
                }
            }

            forOdds.Shuffle();
            return forOdds[PXDice.Range(0, forOdds.Count)];
        }

        /// <summary>
        /// Weighted draw of a weapon to level. It returns the catalogue asset whose id matches an
        /// owned weapon, not the hero's owned instance.
        /// </summary>
        public TalvoNo.Talent GetWeaponUpgrade(List<TalvoNo.Talent> selectedList)
        {
            var source = GetPossibleWeaponUpgrades(selectedList);
            if (source is not { Count: > 0 })
            {
                return GetRandomGoldBag();
            }
            List<TalvoNo.Talent> forOdds = new List<TalvoNo.Talent>();

            foreach (var talent in source)
            {
                for (int i = 0; i < Odds[talent.rarity]; i++)
                {
                    forOdds.Add(talent);
                }
            }

            forOdds.Shuffle();
            return forOdds[PXDice.Range(0, forOdds.Count)];
        }

        /// <summary>
        /// Weighted draw of a family or loyalty upgrade, matched to owned talents by id.
        /// </summary>
        public TalvoNo.Talent GetRelicUpgrade(List<TalvoNo.Talent> selectedList)
        {
            var source = GetPossibleRelicUpgrades(selectedList);
            if (source is not { Count: > 0 })
            {
                return GetRandomGoldBag();
            }
            List<TalvoNo.Talent> forOdds = new List<TalvoNo.Talent>();

            foreach (var talent in source)
            {
                for (int i = 0; i < Odds[talent.rarity]; i++)
                {
                    forOdds.Add(talent);
                }
            }

            forOdds.Shuffle();
            return forOdds[PXDice.Range(0, forOdds.Count)];
        }

        /// <summary>
        /// Weighted draw of a fusion to level, matched to owned fusions by id.
        /// </summary>
        public TalvoNo.Talent GetFusionUpgrade(List<TalvoNo.Talent> selectedList)
        {
            var source = GetPossibleFusionUpgrades(selectedList);
            if (source is not { Count: > 0 })
            {
                return GetRandomGoldBag();
            }
            List<TalvoNo.Talent> forOdds = new List<TalvoNo.Talent>();

            foreach (var talent in source)
            {
                for (int i = 0; i < Odds[talent.rarity]; i++)
                {
                    forOdds.Add(talent);
                }
            }

            forOdds.Shuffle();
            return forOdds[PXDice.Range(0, forOdds.Count)];
        }

        /// <summary>
        /// Intersects two sets: owned weapons below level 4 that are not yet picked, and the
        /// catalogue weapons (general plus this hero's own). The result holds the catalogue entries
        /// whose id appears among those owned weapons.
        /// </summary>
        public List<TalvoNo.Talent> GetPossibleWeaponUpgrades(List<TalvoNo.Talent> selectedList)
        {
            var filter = Proxy.talents.Where(t => t != null && t.talentType == TalvoNo.TalentType.Weapon)
                .Where(t => !IsTalentOnAList(t, selectedList))
                .Where(t => t.talentLevel < 4)
                .ToList();
            List<TalvoNo.Talent> allRelicsPool = new List<TalvoNo.Talent>();
            allRelicsPool.AddRange(allRelics.Where(t => t != null && t.talentType == TalvoNo.TalentType.Weapon));
            allRelicsPool.AddRange(heroesRelics.Where(t =>
                t != null && t.talentType == TalvoNo.TalentType.Weapon &&
                t.possibleHeroes.ToString().Equals(Hero.Instance.heroName)));
            return allRelicsPool.Where(t => t != null && IsTalentOnAList(t, filter)).ToList();
        }

        /// <summary>
        /// Fusions have no hero-specific list, so only allRelics supplies the catalogue side.
        /// </summary>
        public List<TalvoNo.Talent> GetPossibleFusionUpgrades(List<TalvoNo.Talent> selectedList)
        {
            var filter = Proxy.talents.Where(t => t != null && t.talentType == TalvoNo.TalentType.Fusion)
                .Where(t => !IsTalentOnAList(t, selectedList))
                .Where(t => t.talentLevel < 4)
                .ToList();
            List<TalvoNo.Talent> allRelicsPool = new List<TalvoNo.Talent>();
            allRelicsPool.AddRange(allRelics.Where(t => t != null && t.talentType == TalvoNo.TalentType.Fusion));
            return allRelicsPool.Where(t => t != null && IsTalentOnAList(t, filter)).ToList();
        }

        public List<TalvoNo.Talent> GetPossibleRelicUpgrades(List<TalvoNo.Talent> selectedList)
        {
            // && binds tighter than ||, so an owned talent qualifies when it is a loyalty below
            // level 99 or a Grade1-3 talent below level 4.
            var filter = Proxy.talents.Where(t =>
                    t != null && ((t.talentGrade is TalvoNo.Grade.Grade1 or TalvoNo.Grade.Grade2
                        or TalvoNo.Grade.Grade3) || t.talentSubType == TalvoNo.TalentSubtype.Loyalty))
                .Where(t => !IsTalentOnAList(t, selectedList))
                .Where(t =>
                    t.talentSubType == TalvoNo.TalentSubtype.Loyalty && t.talentLevel < 99 || (t.talentGrade is
                        TalvoNo.Grade.Grade1 or TalvoNo.Grade.Grade2 or TalvoNo.Grade.Grade3) && t.talentLevel < 4)
                .ToList();
            List<TalvoNo.Talent> allRelicsPool = new List<TalvoNo.Talent>();
            // Here the `is ... or ...` pattern applies to talentGrade as a whole, so this reads as
            // a non-null check plus a grade in Grade1 to Grade3.
            allRelicsPool.AddRange(
                families.Where(t => t != null && t.talentGrade is TalvoNo.Grade.Grade1 or TalvoNo.Grade.Grade2 or TalvoNo.Grade.Grade3));
            // Loyalties join the catalogue side only when the catalogue entry's own talentLevel is
            // below 4.
            allRelicsPool.AddRange(loyalties.Where(t => t != null && t.talentLevel < 4));
            return allRelicsPool.Where(t => t != null && IsTalentOnAList(t, filter)).ToList();
        }

        /// <summary>
        /// Lists the categories available right now. Vendors get only NewWeapon, NewRelic and
        /// Flask, and Fusion is offered only from chests. Loyalties is always added outside vendors
        /// and Flask always for vendors, so the list reaching post-processing is never empty.
        /// </summary>
        public List<ShufflePossibilities> GetPossibilities(List<TalvoNo.Talent> selectedList = null, bool isChest = false, bool isVendor = false)
        {
            var possibilitiesList = new List<ShufflePossibilities>();

            if (IsWeaponUpgradePossible(selectedList) && !isVendor)
            {
                possibilitiesList.Add(ShufflePossibilities.WeaponUpgrade);
            }

            if (IsNewWeaponPossible(selectedList, isVendor))
            {
                possibilitiesList.Add(ShufflePossibilities.NewWeapon);
            }

            if (IsRelicUpgradePossible(selectedList) && !isVendor)
            {
                possibilitiesList.Add(ShufflePossibilities.RelicUpgrade);
            }

            // The second argument is isChest, which changes how IsNewRelicPossible counts slots,
            // and not isVendor.
            if (IsNewRelicPossible(selectedList, isChest))
            {
                possibilitiesList.Add(ShufflePossibilities.NewRelic);
            }

            if (isChest && IsFusionPossible(selectedList) && !isVendor)
            {
                possibilitiesList.Add(ShufflePossibilities.Fusion);
            }

            if (IsFusionUpgradePossible(selectedList) && !isVendor)
            {
                possibilitiesList.Add(ShufflePossibilities.FusionUpgrade);
            }

            if (isVendor)
            {
                possibilitiesList.Add(ShufflePossibilities.Flask);
            }

            if (!isVendor)
            {
                possibilitiesList.Add(ShufflePossibilities.Loyalties);
            }
            
            if (possibilitiesList.Count == 0)
            {
                possibilitiesList.Add(ShufflePossibilities.None);
            }

            return possibilitiesList;
        }

        /// <summary>
        /// Checks owned weapons below level 4 that are not already picked. It does not consult the
        /// catalogue, so GetWeaponUpgrade can still fall back to gold when no catalogue entry
        /// matches.
        /// </summary>
        public bool IsWeaponUpgradePossible(List<TalvoNo.Talent> selectedList = null)
        {
            var filter = Proxy.talents.Where(t => t != null && t.talentType == TalvoNo.TalentType.Weapon)
                .Where(t => !IsTalentOnAList(t, selectedList))
                .Where(t => t.talentLevel < 4)
                .ToList();

            return filter.Count > 0;
        }

        /// <summary>
        /// Uses the same owned-talent filter as GetPossibleRelicUpgrades but skips the catalogue
        /// intersection, so a true result does not guarantee a relic upgrade rather than a gold
        /// bag.
        /// </summary>
        public bool IsRelicUpgradePossible(List<TalvoNo.Talent> selectedList = null)
        {
            var filter = Proxy.talents.Where(t =>
                    t != null && ((t.talentGrade is TalvoNo.Grade.Grade1 or TalvoNo.Grade.Grade2
                        or TalvoNo.Grade.Grade3) || t.talentSubType == TalvoNo.TalentSubtype.Loyalty))
                .Where(t => !IsTalentOnAList(t, selectedList))
                .Where(t =>
                    t.talentSubType == TalvoNo.TalentSubtype.Loyalty && t.talentLevel < 99 || (t.talentGrade is
                        TalvoNo.Grade.Grade1 or TalvoNo.Grade.Grade2 or TalvoNo.Grade.Grade3) && t.talentLevel < 4)
                .ToList();

            return filter.Count > 0;
        }

        /// <summary>
        /// Slot test first: with maxWeapons 6, 5 owned weapons or fusions still allows a new weapon
        /// if one is available, while 6 returns false without building the pool.
        /// </summary>
        public bool IsNewWeaponPossible(List<TalvoNo.Talent> selectedList = null, bool isVendor = false)
        {
            // Check first if player has plenty slots
            if (Proxy.talents.Count(t => t != null && (t.talentType == TalvoNo.TalentType.Weapon || t.talentType == TalvoNo.TalentType.Fusion)) < maxWeapons)
            {
                // Check if there are possibilities
                return GetPossibleNewWeapons(selectedList, isVendor).Count > 0;
            }
            return false;
        }

        /// <summary>
        /// Reports the same slot limit as IsNewWeaponPossible, without looking at candidates.
        /// </summary>
        public bool IsPlayerWeaponFull()
        {
            return Proxy.talents.Count(t =>
                t != null && (t.talentType == TalvoNo.TalentType.Weapon ||
                              t.talentType == TalvoNo.TalentType.Fusion)) >= maxWeapons;
        }
        
        public bool IsFusionPossible(List<TalvoNo.Talent> selectedList = null)
        {
            return GetPossibleFusions(selectedList).Count > 0;
        }

        /// <summary>
        /// Only chests subtract the families already picked this round set from the free slots.
        /// Example: maxRelics 10, 8 owned Grade1-3 talents and 2 picked families gives 0 free slots
        /// in a chest but 2 on level-up.
        /// </summary>
        public bool IsNewRelicPossible(List<TalvoNo.Talent> selectedList = null, bool isChest = false)
        {
            // Check first if player has plenty slots
            var playerFamilies = Proxy.talents.Count(t =>
                t != null && (t.talentGrade is TalvoNo.Grade.Grade1 or TalvoNo.Grade.Grade2
                    or TalvoNo.Grade.Grade3));
            int remainings;
            if (isChest)
            {
                if (selectedList is { Count: > 0 })
                {
                    var selectedFamilies = selectedList.Count(t =>
                        t != null && (t.talentGrade is TalvoNo.Grade.Grade1 or TalvoNo.Grade.Grade2
                            or TalvoNo.Grade.Grade3));
                    remainings = maxRelics - (playerFamilies + selectedFamilies);
                }
                else
                {
                    remainings = maxRelics - playerFamilies;
                }
            }
            else
            {
                remainings = maxRelics - playerFamilies;
            }
            
            if (remainings > 0)
            {
                // Check if there are possibilities
                return GetPossibleNewRelics(selectedList).Count > 0;
            }
            return false;
        }

        /// <summary>
        /// vendorOnly must equal isVendor exactly, so vendors offer only vendor-only weapons and
        /// other sources never do. Banished ids, locked talents, owned ids and already-picked ids
        /// are removed.
        /// </summary>
        public List<TalvoNo.Talent> GetPossibleNewWeapons(List<TalvoNo.Talent> selectedList = null, bool isVendor = false)
        {
            var allRelicsPool = new List<TalvoNo.Talent>();
            allRelicsPool.AddRange(allRelics.Where(t => t != null && t.talentType == TalvoNo.TalentType.Weapon));
            allRelicsPool.AddRange(heroesRelics.Where(t =>
                t != null && t.talentType == TalvoNo.TalentType.Weapon &&
                t.possibleHeroes.ToString().Equals(Hero.Instance.heroName)));
            return allRelicsPool
                .Where(t => !IsTalentOnAList(t, Proxy.talents))
                .Where(t => !IsTalentOnAList(t, selectedList))
                .Where(t => IsTalentUnlocked(t))
                .Where(t => t.vendorOnly == isVendor)
                .Where(t => !banishList.Contains(t.id))
                .ToList();
        }
        
        /// <summary>
        /// A fusion becomes possible only once both of its component talents are owned at level 4
        /// or higher, and while the fusion itself is neither owned nor picked.
        /// </summary>
        public List<TalvoNo.Talent> GetPossibleFusions(List<TalvoNo.Talent> selectedList = null)
        {
            var allRelicsPool = new List<TalvoNo.Talent>();
            allRelicsPool.AddRange(allRelics.Where(t => t != null && t.talentType == TalvoNo.TalentType.Fusion));
            return allRelicsPool
                .Where(t => !IsTalentOnAList(t, Proxy.talents))
                .Where(t => !IsTalentOnAList(t, selectedList))
                .Where(t => IsTalentUnlocked(t))
                .Where(t => t.fusionItem1 != null && t.fusionItem2 != null && IsTalentMaximizedById(t.fusionItem1.id) &&
                            IsTalentMaximizedById(t.fusionItem2.id))
                .ToList();
        }

        /// <summary>
        /// Checks owned fusions below level 4 that are not yet picked.
        /// </summary>
        public bool IsFusionUpgradePossible(List<TalvoNo.Talent> selectedList = null)
        {
            var filter = Proxy.talents.Where(t => t != null && t.talentType == TalvoNo.TalentType.Fusion)
                .Where(t => !IsTalentOnAList(t, selectedList))
                .Where(t => t.talentLevel < 4)
                .ToList();

            return filter.Count > 0;
        }

        /// <summary>
        /// Level 4 is the maximum used across this class: upgrades require talentLevel &lt; 4, and
        /// fusions require both components at &gt;= 4.
        /// </summary>
        public bool IsTalentMaximizedById(string id)
        {
            return Proxy.talents.Count(t => t != null && t.id == id && t.talentLevel >= 4) > 0;
        }

        /// <summary>
        /// Grade unlocking is staged. Grade1 families appear when the hero owns a weapon or fusion
        /// of the same subtype, Grade2 only once any Grade1 talent is owned, and Grade3 only once
        /// any Grade2 is owned. Loyalties are always added before filtering.
        /// </summary>
        public List<TalvoNo.Talent> GetPossibleNewRelics(List<TalvoNo.Talent> selectedList = null, bool isVendor = false)
        {
            var allRelicsPool = new List<TalvoNo.Talent>();
            allRelicsPool.AddRange(families.Where(t => t != null && t.talentGrade == TalvoNo.Grade.Grade1 && HasAtLeastOneTalentFromFamily(t)));
            // The gate checks for any owned Grade1 talent, not one from the same family; the
            // subtype check still applies to each Grade2 candidate.
            if (Hero.Instance.TalentProxy.talents.Count(t => t != null && t.talentGrade == TalvoNo.Grade.Grade1) > 0) allRelicsPool.AddRange(families.Where(t => t != null && t.talentGrade == TalvoNo.Grade.Grade2 && HasAtLeastOneTalentFromFamily(t)));
            if (Hero.Instance.TalentProxy.talents.Count(t => t != null && t.talentGrade == TalvoNo.Grade.Grade2) > 0) allRelicsPool.AddRange(families.Where(t => t != null && t.talentGrade == TalvoNo.Grade.Grade3 && HasAtLeastOneTalentFromFamily(t)));
            allRelicsPool.AddRange(loyalties.Where(t => t != null));
            
            allRelicsPool = allRelicsPool
                .Where(t => !IsTalentOnAList(t, Proxy.talents))
                .Where(t => !IsTalentOnAList(t, selectedList))
                .Where(t => IsTalentUnlocked(t))
                .Where(t => t.vendorOnly == isVendor)
                .Where(t => !banishList.Contains(t.id))
                .ToList();

            return allRelicsPool;
        }

        /// <summary>
        /// Matches on talentSubType against owned weapons or fusions, which is what ties a family
        /// relic to the hero's weapons.
        /// </summary>
        private bool HasAtLeastOneTalentFromFamily(TalvoNo.Talent targetTalent)
        {
            return Proxy.talents.Count(t =>
                    t != null && t.talentSubType == targetTalent.talentSubType &&
                    (t.talentType == TalvoNo.TalentType.Weapon || t.talentType == TalvoNo.TalentType.Fusion)) > 0;
        }

        /// <summary>
        /// A blank unlockableId means no unlock is required. Otherwise an unlockable with that
        /// trigger name must exist and be marked unlocked.
        /// </summary>
        public bool IsTalentUnlocked(TalvoNo.Talent talent)
        {
            if (talent == null) return false;
            if (string.IsNullOrWhiteSpace(talent.unlockableId)) return true;
            return UnlockableDatabase.Instance.unlockablesInstance.FirstOrDefault(u =>
                   u != null && u.triggerName == talent.unlockableId && u.unlocked) != null;
        }

        /// <summary>
        /// Membership by id, not by reference, so catalogue assets match the hero's instantiated
        /// copies. A null list counts as not containing the talent.
        /// </summary>
        public bool IsTalentOnAList(TalvoNo.Talent talent, List<TalvoNo.Talent> talents)
        {
            if (talents == null) return false;
            return talents.FirstOrDefault(t => t != null && t.id == talent.id) != null;
        }

        /// <summary>
        /// Clearing before reassigning empties the list object held until now, in case it is
        /// referenced elsewhere.
        /// </summary>
        public void DebugLevelUpShuffle(bool isChest)
        {
            debugList.Clear();
            debugList = GetRelicsToLevelUp(isChest);
        }

        public void RunIntegrityTest(int times, float chestChance)
        {
            StartCoroutine(IntegrityDelayed(times, chestChance));
        }

        /// <summary>
        /// Every 0.25 seconds runs one shuffle. Chest rounds apply every offered talent, and other
        /// rounds apply one random offer, as a player would.
        /// </summary>
        public IEnumerator IntegrityDelayed(int times, float chestChance)
        {
            for (int i = 0; i < times; i++)
            {
                yield return new WaitForSeconds(0.25f);
                var isChest = PXDice.GiveMe(chestChance, 2);
                DebugLevelUpShuffle(isChest);
                if (isChest)
                {
                    GetAllFromDebugList();
                }
                else
                {
                    GetARandomFromDebugList();
                }
            }
        }
        public void RunIntegrityTestLoop(int times, float chestChance, int cycles = 3)
        {
            StartCoroutine(IntegrityLoop(times, chestChance, cycles));
        }

        /// <summary>
        /// Runs cycles+1 test batches. Each batch except the last is followed, after 0.25 * times
        /// seconds (5 s for times = 20), by removing talents. RunIntegrityTest starts its own
        /// coroutine, so this wait is what lets that batch finish before the reset.
        /// </summary>
        public IEnumerator IntegrityLoop(int times, float chestChance, int cycles)
        {
            for (int i = 0; i < cycles; i++)
            {
                yield return new WaitForSeconds(3f);
                RunIntegrityTest(times, chestChance);
                yield return new WaitForSeconds(0.25f * times);
                RemoveAllTalents();
            }

            yield return new WaitForSeconds(3f);
            RunIntegrityTest(times, chestChance);
        }

        /// <summary>
        /// Iterates a copy of the talent list so the loop does not depend on what Dispose does to
        /// the proxy's list. Only talents not tied to a hero (None or Unspecified) are disposed.
        /// </summary>
        public void RemoveAllTalents()
        {
            var talents = new List<TalvoNo.Talent>();
            talents.AddRange(Proxy.talents);
            foreach (TalvoNo.Talent talent in talents)
            {
                if (talent.possibleHeroes == TalvoNo.PossibleHeroes.None ||
                    talent.possibleHeroes == TalvoNo.PossibleHeroes.Unspecified)
                {
                    talent.Dispose();
                }
            }

            try
            {
                // Sends the "LevelUpTalent" message so listeners can react. Exceptions from the
                // send are ignored.
                MessageDispatcher.SendMessage("LevelUpTalent", 1f);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Applies one random entry of debugList: an owned talent is levelled up, and anything else
        /// is added from its prefab. debugList must not be empty.
        /// </summary>
        public void GetARandomFromDebugList()
        {
            var random = debugList[PXDice.Range(0, debugList.Count)];
            var talentInHero = Hero.Instance.TalentProxy.talents.FirstOrDefault(t =>
                t != null && t.id.Equals((random.talent.id)));
            // Artifacts are never levelled here; an owned artifact is added again as a new
            // instance.
            if (talentInHero != null && talentInHero.talentType != TalvoNo.TalentType.Artifact)
            {
                talentInHero.LevelUp();
            }
            else
            {
                Hero.Instance.TalentProxy.AddTalent(random.talent.gameObject, Hero.Instance.gameObject);
            }
            try
            {
                MessageDispatcher.SendMessage("LevelUpTalent", 1f);
            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// Chest counterpart of GetARandomFromDebugList: applies every entry in order and sends the
        /// message after each, so later entries see the earlier ones already applied.
        /// </summary>
        public void GetAllFromDebugList()
        {
            debugList.ForEach(random =>
            {
                var talentInHero = Hero.Instance.TalentProxy.talents.FirstOrDefault(t =>
                    t != null && t.id.Equals((random.talent.id)));
                if (talentInHero != null && talentInHero.talentType != TalvoNo.TalentType.Artifact)
                {
                    talentInHero.LevelUp();
                }
                else
                {
                    Hero.Instance.TalentProxy.AddTalent(random.talent.gameObject, Hero.Instance.gameObject);
                }

                try
                {
                    MessageDispatcher.SendMessage("LevelUpTalent", 1f);
                }
                catch (Exception e)
                {
                }
            });
        }

        /// <summary>
        /// Three rounds of the new-weapon check and pick, each feeding the next through
        /// selectedTalents. resultOfASearch and shuffleResult show whether the flag and the actual
        /// pick, possibly a gold bag, agree.
        /// </summary>
        public void CheckIfNewWeaponIsPossible()
        {
            List<TalvoNo.Talent> selectedTalents = new List<TalvoNo.Talent>();
            resultOfASearch.Clear();
            shuffleResult.Clear();

            for (int i = 0; i < 3; i++)
            {
                var result = IsNewWeaponPossible(selectedTalents);
                resultOfASearch.Add(result);
                var newTalent = GetNewWeapon(selectedTalents);
                selectedTalents.Add(newTalent);
                shuffleResult.Add(newTalent);
            }
        }
        /// <summary>
        /// Same three-round probe for weapon upgrades; a gold-bag fallback is also added to the
        /// picked list.
        /// </summary>
        public void CheckIfWeaponUpgradeIsPossible()
        {
            List<TalvoNo.Talent> selectedTalents = new List<TalvoNo.Talent>();
            resultOfASearch.Clear();
            shuffleResult.Clear();

            for (int i = 0; i < 3; i++)
            {
                var result = IsWeaponUpgradePossible(selectedTalents);
                resultOfASearch.Add(result);
                var newTalent = GetWeaponUpgrade(selectedTalents);
                selectedTalents.Add(newTalent);
                shuffleResult.Add(newTalent);
            }
        }
        /// <summary>
        /// Same probe for relic upgrades, where the flag can be true while the pick falls back to
        /// gold.
        /// </summary>
        public void CheckIfRelicUpgradeIsPossible()
        {
            List<TalvoNo.Talent> selectedTalents = new List<TalvoNo.Talent>();
            resultOfASearch.Clear();
            shuffleResult.Clear();

            for (int i = 0; i < 3; i++)
            {
                var result = IsRelicUpgradePossible(selectedTalents);
                resultOfASearch.Add(result);
                var newTalent = GetRelicUpgrade(selectedTalents);
                selectedTalents.Add(newTalent);
                shuffleResult.Add(newTalent);
            }
        }
        /// <summary>
        /// Same three-round probe for fusion upgrades.
        /// </summary>
        public void CheckIfFusionUpgradeIsPossible()
        {
            List<TalvoNo.Talent> selectedTalents = new List<TalvoNo.Talent>();
            resultOfASearch.Clear();
            shuffleResult.Clear();

            for (int i = 0; i < 3; i++)
            {
                var result = IsFusionUpgradePossible(selectedTalents);
                resultOfASearch.Add(result);
                var newTalent = GetFusionUpgrade(selectedTalents);
                selectedTalents.Add(newTalent);
                shuffleResult.Add(newTalent);
            }
        }

        /// <summary>
        /// Same probe for new fusions. It has no chest post-processing, so several fusions can be
        /// picked in one run.
        /// </summary>
        public void CheckIfFusionIsPossible()
        {
            List<TalvoNo.Talent> selectedTalents = new List<TalvoNo.Talent>();
            resultOfASearch.Clear();
            shuffleResult.Clear();

            for (int i = 0; i < 3; i++)
            {
                var result = IsFusionPossible(selectedTalents);
                resultOfASearch.Add(result);
                var newTalent = GetNewFusion(selectedTalents);
                selectedTalents.Add(newTalent);
                shuffleResult.Add(newTalent);
            }
        }

        /// <summary>
        /// Same probe for new relics, using the level-up slot count because isChest stays false.
        /// </summary>
        public void CheckIfRelicIsPossible()
        {
            List<TalvoNo.Talent> selectedTalents = new List<TalvoNo.Talent>();
            resultOfASearch.Clear();
            shuffleResult.Clear();

            for (int i = 0; i < 3; i++)
            {
                var result = IsNewRelicPossible(selectedTalents);
                resultOfASearch.Add(result);
                var newTalent = GetNewRelic(selectedTalents);
                selectedTalents.Add(newTalent);
                shuffleResult.Add(newTalent);
            }
        }
        
        /// <summary>
        /// Returns the partner component of each fusion recipe that uses the talent. Example:
        /// fusion F built from A and B gives [B] for A. With no matching recipe the list is empty.
        /// </summary>
        public List<TalvoNo.Talent> GetAFusionPair(TalvoNo.Talent talent)
        {
            var consult =
                allRelics.Where(t => t != null && t.talentType == TalvoNo.TalentType.Fusion)
                    .Where(t => t.fusionItem1 != null && t.fusionItem2 != null)
                    .Where(t => t.fusionItem1.id == talent.id || t.fusionItem2.id == talent.id)
                    .ToList();
            return consult.Count <= 0
                ? new List<TalvoNo.Talent>()
                : consult.Select(f => f.fusionItem1.id == talent.id ? f.fusionItem2 : f.fusionItem1).ToList();
        }

        /// <summary>
        /// Only decrements the counter, with a floor of 0; adding the id to the exclusion list is
        /// AddOnBanishList's job.
        /// </summary>
        public void BanishSelection()
        {
            // The clamp also caps at 999: a counter raised to 1005 by AddBanish falls to 999 on
            // the next banish.
            currentBanish = Mathf.Clamp(currentBanish - 1, 0, 999);
        }

        public void RerollSelection()
        {
            // Decrements with a floor of 0; the same 999 ceiling applies on decrement.
            currentReshuffle = Mathf.Clamp(currentReshuffle - 1, 0, 999);
        }

        public void AddReroll()
        {
            // Unbounded here; the 999 ceiling is applied only when RerollSelection next runs.
            currentReshuffle++;
        }

        public void AddBanish()
        {
            currentBanish++;
        }
    }
}
