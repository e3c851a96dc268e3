/*
 * Sets up a run scene and holds its shared state. On Awake it replaces any earlier manager as the
 * static Instance, resets time speed, parents Lean pool spawns under a container and spawns the
 * hero chosen in character selection at the spawn point. Start begins a looping coroutine that
 * hides or shows registered XP pickups by their distance to the player, then waits for the UI
 * manager before opening the loading screen. Other code calls it to freeze or slow time, throttle
 * repeated audio, spend hunter points, start the World Eater boss fight and persist currency and
 * unlockables at run end. The static admin console commands all act through Instance or the hero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.ootii.Messages;
using DebuggingEssentials;
using DG.Tweening;
using Lean.Pool;
using MoreMountains.Tools;
using AlmeTro.General;
using AlmeTro.RPG;
using UnityEngine;
using UnityEngine.InputSystem;
using GartaRel;
using GartaRel.UI.Controllers;
using Unity.Mathematics;

namespace AlmeTro
{
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake to the newest manager. Static console commands and other systems reach the
        /// scene through it, so it is null until the first Awake has run.
        /// </summary>
        public static GameManager Instance;

        private const float DefaultTimeScale = 1f;

        #region Heroes
        
        public GameObject ninn;
        public GameObject vylat;
        public GameObject lance;
        public GameObject allure;
        public GameObject veromus;
        public GameObject rhys;
        public GameObject lyah;
        public GameObject maeve;
        
        #endregion

        #region Inspector Settings
        
        public Transform spawnPoint;
        public Transform cameraRig;
        
        
        /// <summary>
        /// The four currencies are floats during the run, and SaveStuff rounds each one up with
        /// CeilToInt. For example, 12.2 gold is persisted as 13.
        /// </summary>
        public float nightShards;
        public float gold;
        public float bloodGem;
        public float shiningCoin;
        
        /// <summary>
        /// Filled through AddOnPickupList and walked by XpPickupLOD. Nothing here removes entries,
        /// so a destroyed pickup stays in the list and the loop's null check skips it.
        /// </summary>
        public List<XPPickUp> xpPickups = new List<XPPickUp>();

        public int commonKillCount;
        /// <summary>
        /// Total of all three kill tiers. It is computed on each read and is never stored.
        /// </summary>
        public int Kills => commonKillCount + eliteKillCount + bossKillCount;
        public int hunterPoints;

        public int eliteKillCount;
        public int bossKillCount;

        public int chestCount;
        public int diceCount;
        public int banishCount;

        public GameObject waterTotem;
        public GameObject groundTotem;
        public GameObject testChest;
        public UnlockableDatabase unlockableDatabase;

        public GameObject leanPoolParent;

        /// <summary>
        /// Names of clips played recently. While a name is in the list, CanPlayAudio returns false
        /// for it. SetHistory adds a name and schedules its removal.
        /// </summary>
        public List<string> audioPlayerHistory = new List<string>();

        public GameObject Dummy;

        public ScarletKit passiveDatabase;
        
        public DevourerManager devourer;
        
        public AudioSource worldEaterIntroMusic;
        public AudioSource worldEaterLoopMusic;

        /// <summary>
        /// Keeps StartWorldEaterBossFighter from starting a second fight. BossBattleStart sets it,
        /// and Awake and SaveStuff clear it.
        /// </summary>
        public bool bossFightIsHappening;

        #endregion

        #region Juice

        public GameObject ultimateFX;
        public AudioSource ultimateSound;

        #endregion

        public ColorSet colorSet;

        /// <summary>
        /// These two flags make SaveStuff persist currency and write the save at most once per
        /// manager, however often it is called.
        /// </summary>
        private bool _alreadySaved;
        private bool _alreadySaveGold;
        /// <summary>
        /// Handle of the running freeze coroutine, or null when none is running. StopFreeze depends
        /// on this to know whether time was changed.
        /// </summary>
        private Coroutine _freeze;

        private void Awake()
        {
            if (Instance != null)
            {
                // The whole GameObject of the earlier manager is destroyed, so only one manager
                // stays alive and Instance points at this one.
                Destroy(Instance.gameObject);
            }

            Instance = this;
            _alreadySaved = false;
            _alreadySaveGold = false;
            
            bossFightIsHappening = false;

            if (leanPoolParent != null)
            {
                // From here on, objects spawned through the Lean pool are parented under this
                // container.
                LeanPool.Container = leanPoolParent;
            }

            Time.timeScale = DefaultTimeScale;
            // 0.01666667 is 1/60, so physics steps 60 times per second of scaled time.
            Time.fixedDeltaTime = 0.01666667f;

            // Each case clones the chosen hero prefab at the spawn point, parents it there and
            // activates the clone. An unlisted value throws and aborts Awake before the camera rig
            // is assigned.
            switch (CharSelectionUIController.CurrentHero)
            {
                case Heroes.Vylat:
                    Instantiate(vylat, spawnPoint.position, quaternion.identity, spawnPoint).SetActive(true);
                    break;
                case Heroes.Ninn:
                    Instantiate(ninn, spawnPoint.position, quaternion.identity, spawnPoint).SetActive(true);
                    break;
                case Heroes.Lance:
                    Instantiate(lance, spawnPoint.position, quaternion.identity, spawnPoint).SetActive(true);
                    break;
                case Heroes.Rhys:
                    Instantiate(rhys, spawnPoint.position, quaternion.identity, spawnPoint).SetActive(true);
                    break;
                case Heroes.Allure:
                    Instantiate(allure, spawnPoint.position, quaternion.identity, spawnPoint).SetActive(true);
                    break;
                case Heroes.Veromus:
                    Instantiate(veromus, spawnPoint.position, quaternion.identity, spawnPoint).SetActive(true);
                    break;
                case Heroes.Lyah:
                    Instantiate(lyah, spawnPoint.position, quaternion.identity, spawnPoint).SetActive(true);
                    break;
                case Heroes.Maeve:
                    Instantiate(maeve, spawnPoint.position, quaternion.identity, spawnPoint).SetActive(true);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Precondition: Hero.Instance must already refer to the hero spawned above, or this
            // line fails.
            Hero.Instance.ScarletController.cameraRig = cameraRig;
        }

        /// <summary>
        /// Returning IEnumerator makes Unity run Start as a coroutine. The wait polls every frame
        /// until the UI manager exists, so opening "loading" does not depend on script start order.
        /// </summary>
        public IEnumerator Start()
        {
            unlockableDatabase.Track();
            StartCoroutine("XpPickupLOD");

            yield return new WaitUntil(() => JALMEFEN.UI.UIManager.Instance != null);
            
            JALMEFEN.UI.UIManager.Instance.Open("loading");
        }

        /// <summary>
        /// Any running freeze is cancelled first, so two routines never fight over timeScale. A
        /// speed of 0 pauses the game, and a negative time keeps the speed until StopFreeze.
        /// </summary>
        public void StartFreeze(float time, float speed = 0f)
        {
            StopFreeze();
            _freeze = StartCoroutine(FreezeRoutine(time, speed));
        }

        public void StopFreeze()
        {
            if (_freeze == null)
            {
                return;
            }
            
            StopCoroutine(_freeze);
            // Normal speed is restored here because the stopped routine never reaches its own
            // reset.
            Time.timeScale = 1f;
            _freeze = null;
        }
        
        private IEnumerator FreezeRoutine(float time, float speed )
        {
            Time.timeScale = speed;

            // The counter advances by unscaled time, so the wait still ends while timeScale is 0.
            // For example, time 0.1 at 60 fps ends after about six frames. A negative time keeps
            // the condition true forever, which SetGameSpeed uses for a lasting speed change.
            for (var counter = 0f; time < 0 || counter < time; counter += Time.unscaledDeltaTime)
            {
                yield return 0;
            }

            Time.timeScale = 1f;
            _freeze = null;
        }

        /// <summary>
        /// Runs a fixed loop, disabling the gameObject if the player is too far away.
        /// This saves us a LOT of processing.
        /// </summary>
        /// <returns></returns>
        private IEnumerator XpPickupLOD()
        {
            while (true)
            {
                // The count is read once per pass, so pickups added mid-pass are handled on the
                // next pass. The yield after every entry checks one pickup per frame, so a list of
                // 300 takes 300 frames per pass. Only settled pickups are toggled: activated, not
                // moving and not isXupXup. Beyond 50 units in the XY plane a pickup is hidden, and
                // within that range it is shown again.
                for (int amount = xpPickups.Count, index = 0; index < amount; index++)
                {
                    XPPickUp pickup = xpPickups[index];
                    
                    if (pickup != null && pickup.activated && !pickup.moving && !pickup.isXupXup)
                    {
                        if (Vector2.Distance(ScarletController.Instance.transform.position, pickup.transform.position) >= 50f)
                        {
                            if (pickup.gameObject.activeInHierarchy)
                            {
                                pickup.gameObject.SetActive(false);
                            }
                        }
                        else if (!pickup.gameObject.activeInHierarchy && pickup.activated)
                        {
                            pickup.gameObject.SetActive(true);
                        }
                    }
                    yield return 0;
                }
                // With an empty list the inner loop never yields. This yield keeps the endless
                // while loop from freezing the frame.
                yield return 0;
            }
        }

        private void SpawnOnPerformed(InputAction.CallbackContext obj)
        {
            ScarletSpawner.Instance.enabled = !ScarletSpawner.Instance.enabled;
            ArenaEvent.Instance.enabled = !ScarletSpawner.Instance.enabled;
        }

        public void AddOnPickupList(XPPickUp pickUp)
        {
            xpPickups.Add(pickUp);
        }

        /// <summary>
        /// The ultimate sound plays at most once per 0.125 seconds, because its clip name stays in
        /// the history for that long.
        /// </summary>
        public void PlayUltimateAudio()
        {
            if (ultimateSound == null)
            {
                return;
            }

            string soundName = ultimateSound.clip.name;
            
            if (!CanPlayAudio(soundName))
            {
                return;
            }
            
            SetHistory(soundName, 0.125f);
            ultimateSound.Play();
        }

        /// <summary>
        /// These broadcasts must go out before SaveStuff clears the dispatcher, or no listener
        /// would receive them.
        /// </summary>
        private void CallMultiplexersUnlockables()
        {
            MessageDispatcher.SendMessage("weapon-mastery");
            MessageDispatcher.SendMessage("alchemist");
        }
        
        /// <summary>
        /// Run-end persistence. Unlock messages are sent first, then all queued messages and
        /// listeners are dropped, so later messages reach nobody until listeners register again.
        /// Without a ScarletSave nothing is persisted. Currency and the save write happen once
        /// each, while unlockables are saved on every call.
        /// </summary>
        public void SaveStuff()
        {
            bossFightIsHappening = false;
            CallMultiplexersUnlockables();
            
            MessageDispatcher.ClearMessages();
            MessageDispatcher.ClearListeners();

            if (ScarletSave.Instance == null)
            {
                return;
            }

            if (GartaRel.Familiars.FamiliarAPI.Instance != null)
            {
                GartaRel.Familiars.FamiliarAPI.Instance.SaveXP();
            }

            if (!_alreadySaveGold)
            {
                _alreadySaveGold = true;
                ScarletSave.Instance.PersistCurrency(Mathf.CeilToInt(gold),Mathf.CeilToInt(nightShards),Mathf.CeilToInt(bloodGem),Mathf.CeilToInt(shiningCoin));
            }
            
            unlockableDatabase.Save();
            unlockableDatabase.SendUpdatesToSteam();

            if (!_alreadySaved)
            {
                _alreadySaved = true;
                ScarletSave.Instance.Write(false);
            }
        }

        public bool CanPlayAudio(string audioName)
        {
            return !audioPlayerHistory.Contains(audioName);
        }

        /// <summary>
        /// A duplicate name is ignored, so each name gets one removal coroutine. RemoveAll still
        /// clears every copy when that coroutine finishes.
        /// </summary>
        public void SetHistory(string audioName, float time)
        {
            if (audioPlayerHistory.Contains(audioName))
            {
                return;
            }
            
            audioPlayerHistory.Add(audioName);
            StartCoroutine(RemoveAudioFromHistory(audioName, time));
        }

        private IEnumerator RemoveAudioFromHistory(string audioName, float time)
        {
            yield return new WaitForSeconds(time);
            audioPlayerHistory.RemoveAll(a => a == audioName);
        }
        
        /// <summary>
        /// The radius is offset + variation·cos(random), which ranges from 4 to 20 units around the
        /// hero, and random2 picks the direction. For example, random = π gives radius 4 and random
        /// = 0 gives 20. The two-argument Vector3 leaves z at 0.
        /// </summary>
        public GameObject CreateDummy()
        {
            float variation = 8f;
            float offset = 12f;
            float random = UnityEngine.Random.Range(0, Mathf.PI * 2f);
            float random2 = UnityEngine.Random.Range(0, Mathf.PI * 2f);
            Vector3 position = Hero.Instance.transform.position;
            Vector3 result = new Vector3(
                position.x + (offset + variation * Mathf.Cos(random)) * Mathf.Cos(random2),
                position.y + (offset + variation * Mathf.Cos(random)) * Mathf.Sin(random2));

            return Instantiate(Dummy, result, Quaternion.identity);
        }

        /// <summary>
        /// Spawns an amount of objects around the player, each spaced 3 units in the X axis from each other.
        /// Basically for debug purposes... like spawning 5 chests for debugging, 5 totems, etc.
        /// </summary>
        /// <param name="prefab"></param>
        /// <param name="amount"></param>
        private void SpawnStuff(GameObject prefab, int amount)
        {
            // An amount of zero or less spawns nothing. The z coordinate is forced to 0 whatever
            // the hero's depth.
            for (int i = 0; i < amount; i++)
            {
                Instantiate(prefab,
                    new Vector3(Hero.Instance.transform.position.x + 3 * i, Hero.Instance.transform.position.y, 0), Quaternion.identity);
            }
        }

        /// <summary>
        /// Steps in order: fade to black over 0.2 s, mark the fight as running, swap the music and
        /// announce the start with the devourer's health. After 0.15 s the battle starts. After
        /// 1.25 s more, every active object tagged MapObstacle is disabled. Finally the screen
        /// fades back in over 2 s.
        /// </summary>
        private IEnumerator BossBattleStart()
        {
            MMFadeInEvent.Trigger( 0.20f, new MMTweenType(MMTween.MMTweenCurve.LinearTween), 99);
            bossFightIsHappening = true;
            ScarletMusicChanger.Instance.Stop();
            StartCoroutine(WorldEaterBossFightMusic());
            
            MessageDispatcher.SendMessage(gameObject,"OnBossFightStart", new BossBattleMessage(devourer.health) );
            
            yield return new WaitForSeconds(0.15f);
            
            devourer.StartBattle();
            
            yield return new WaitForSeconds(1.25f);
            
            var mapObstacles = GameObject.FindGameObjectsWithTag("MapObstacle");
            foreach (GameObject mapObstacle in mapObstacles)
            {
                mapObstacle.SetActive(false);
            }
            
            MMFadeOutEvent.Trigger( 2.0f, new MMTweenType(MMTween.MMTweenCurve.LinearTween), 99);
        }

        private IEnumerator WorldEaterBossFightMusic()
        {
            worldEaterIntroMusic.Play();
            // WaitForSeconds counts scaled time, so a freeze delays the loop. The loop track
            // starts silent and DOTween fades it to full volume over one second.
            yield return new WaitForSeconds(worldEaterIntroMusic.clip.length);
            worldEaterLoopMusic.volume = 0f;
            worldEaterLoopMusic.Play();

            worldEaterLoopMusic.DOFade(1f, 1f);
        }

        public bool CanBuyOnVendor(int value)
        {
            // A value equal to the points on hand is allowed, and any negative value passes.
            return value <= hunterPoints;
        }

        public void BuyWithHunterPoints(int value)
        {
            if (!CanBuyOnVendor(value))
            {
                return;
            }

            hunterPoints -= value;
            // The clamp only changes the result when the points were already above 999999 or the
            // value was negative.
            hunterPoints = Mathf.Clamp(hunterPoints, 0, 999999);
        }

        public void StartWorldEaterBossFighter()
        {
            if (!bossFightIsHappening)
            {
                StartCoroutine(BossBattleStart());
            }
        }


        #region Console Commands

        [ConsoleCommand("SetFPS", "", AccessLevel.ADMIN)]
        public static void SetFPS(int fps)
        {
            Application.targetFrameRate = fps;
        }

        [ConsoleCommand("SetGameSpeed", "", AccessLevel.ADMIN)]
        public static void SetGameSpeed(float speed)
        {
            // A time of -1 keeps the given speed until StopFreeze or another StartFreeze replaces
            // it.
            Instance.StartFreeze(-1, speed);
        }

        [ConsoleCommand("SpawnWaterTotem", "", AccessLevel.ADMIN)]
        public static void SpawnWaterTotem(int amount)
        {
            Instance.SpawnStuff(Instance.waterTotem, amount);
        }

        [ConsoleCommand("SpawnEarthTotem", "", AccessLevel.ADMIN)]
        public static void SpawnEarthTotem(int amount)
        {
            Instance.SpawnStuff(Instance.groundTotem, amount);
        }

        [ConsoleCommand("SpawnChest", "", AccessLevel.ADMIN)]
        public static void SpawnChest(int amount)
        {
            Instance.SpawnStuff(Instance.testChest, amount);
        }

        [ConsoleCommand("Immortal", "", AccessLevel.ADMIN)]
        public static void Immortal()
        {
            Hero.Instance.Health.Attribute.AddModifier(new JALMEFEN.Stats.AttributeModifier(30000f, "A", 0, JALMEFEN.Stats.AttributeType.Percentage));
            Hero.Instance.Health.Add(300000f);
        }

        [ConsoleCommand("Palduro", "", AccessLevel.ADMIN)]
        public static void HighPower()
        {
            Hero.Instance.Stats.GetFloatStat("PhysicalPower").AddModifier(new JALMEFEN.Stats.AttributeModifier(30000f, "A", 0, JALMEFEN.Stats.AttributeType.Simple));
        }

        [ConsoleCommand("Kill", "", AccessLevel.ADMIN)]
        public static void Kill()
        {
            // The game-win message is sent before the hero's health is removed.
            MessageDispatcher.SendMessage("game-win");
            
            Hero.Instance.Health.Remove(9999999f);
            Hero.Instance.Health.Kill();
        }

        [ConsoleCommand("MockSummon", "", AccessLevel.ADMIN)]
        public static void MockSummon()
        {
            Ally dummyTemplate = Instance.Dummy.GetComponent<Ally>();
            // Capacity is checked against the Ally component on the prefab before any dummy is
            // spawned.
            if (ScarletSummonManager.Instance.CanSummonAlly(dummyTemplate))
            {
                GameObject dummy = Instance.CreateDummy();
                ScarletSummonManager.Instance.AddSummon(dummy.GetComponent<Ally>());
            }
        }

        /// <summary>
        /// This method and the next share a name as overloads but are registered under different
        /// commands, "at" and "hunterpoints".
        /// </summary>
        [ConsoleCommand("at", "", AccessLevel.ADMIN)]
        public static void AchievementTest(string triggerName, int amount)
        {
            for (int i = 0; i < amount; i++)
            {
                MessageDispatcher.SendMessage(triggerName);
            }
        }

        [ConsoleCommand("hunterpoints", "", AccessLevel.ADMIN)]
        public static void AchievementTest(int amount)
        {
            // Unlike BuyWithHunterPoints, this adds points with no clamp.
            Instance.hunterPoints += amount;
        }

        [ConsoleCommand("StartWE", "", AccessLevel.ADMIN)]
        public static void StartWE()
        {
            Instance.StartWorldEaterBossFighter();
        }

        [ConsoleCommand("AddShell", "", AccessLevel.ADMIN)]
        public static void AddShell(int shellAmount, int timeInSeconds)
        {
            Hero.Instance.Health.AddShell(shellAmount, timeInSeconds, "manoel gomes");
        }
        #endregion
        
    }
}
