/*
 * Shows the end-of-run results screen and its two exits. Awake keeps a single Instance and wires
 * the menu and restart buttons. Open fades the panel in and, in endless mode, saves a new time
 * record on the current map. UpdateInfo copies run counters, the map, the corruption level and the
 * play time into the text fields, decides victory or defeat, and lists the unlockables completed
 * this run. AddGamePlayStat adds one stats row under the damage, healing or protection container.
 */
using System.Linq;
using DG.Tweening;
using JALMEFEN.Audio;
using JALMEFEN.DayCycle.Time;
using JALMEFEN.Language;
using JALMEFEN.UI;
using JALMEFEN.Utility;
using GartaRel.Allies.Mission;
using GartaRel.Unlockables;
using AlmeTro;
using AlmeTro.RPG;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.InputSystem.UI;

namespace GartaRel.Results
{
	public class ResultsUIController : UIController
	{
		public void Awake()
		{
			// Keeps the first instance; any later one destroys its GameObject.
			if (ResultsUIController.Instance != null && ResultsUIController.Instance != this)
			{
				Object.Destroy(this.gameObject);
			}
			else
			{
				ResultsUIController.Instance = this;
			}
			this.menu.pointerClick.action.AddListener(new UnityEngine.Events.UnityAction(this.BackMenu));
			this.restart.pointerClick.action.AddListener(new UnityEngine.Events.UnityAction(this.Restart));
		}

		public override void Open()
		{
			base.Open();
			this.canvasGroup.alpha = 0f;
			// Runs on unscaled time, so the fade plays even while timeScale is zero.
			this.canvasGroup.DOFade(1f, this.fadeDuration).SetEase(this.fadeEase).SetUpdate(true);
			// Only endless runs set records, and only a strictly longer TotalTime replaces one,
			// after which the map state is saved.
			if (ScarletScale.Instance.Endless && TimeCounter.Instance.TotalTime > ScarletScale.Instance.currentMap.record)
			{
				ScarletScale.Instance.currentMap.record = TimeCounter.Instance.TotalTime;
				ScarletSave.Instance.SaveMapState(ScarletScale.Instance.currentMap);
			}
		}

		private void BackMenu()
		{
			GameManager.Instance.SaveStuff();
			MenuUIController.Restart = true;
			SceneManager.LoadScene("Main Menu");
		}

		/// <summary>
		/// Order matters: a single-mode load replaces every open scene, so Selective UIs is added
		/// after Heroes.
		/// </summary>
		private void Restart()
		{
			GameManager.Instance.SaveStuff();
			AudioManager.StopAll();
			UIManager.Instance.Open("loading");
			SceneManager.LoadScene("Heroes");
			SceneManager.LoadScene("Selective UIs", LoadSceneMode.Additive);
		}

		public void UpdateInfo()
		{
			int currentCorruptionLevel = ScarletScale.Instance.currentCorruptionLevel;
			this.mapNameTMP.text = ScarletScale.Instance.GetMapString();
			// Level 11 and above reads as Endless; lower levels show, for example, "Corruption 5",
			// with the fallback text used when no translation is found.
			this.corruptionTMP.text = ((currentCorruptionLevel >= 11) ? Intl.Get("endless", "Endless") : string.Format("{0} {1}", Intl.Get("corruption", "Corruption"), ScarletScale.Instance.currentCorruptionLevel));
			this.chestsCollectedText.text = GameManager.Instance.chestCount.FloatToRpgString();
			this.enemiesSlayedText.text = GameManager.Instance.commonKillCount.FloatToRpgString();
			this.elitesSlayedText.text = GameManager.Instance.eliteKillCount.FloatToRpgString();
			this.bossesSlayedText.text = GameManager.Instance.bossKillCount.FloatToRpgString();
			this.goldText.text = GameManager.Instance.gold.FloatToRpgString();
			this.darkGemText.text = GameManager.Instance.nightShards.FloatToRpgString();
			this.bloodGemText.text = GameManager.Instance.bloodGem.FloatToRpgString();
			// The reroll count is shown as a plain integer string, not through FloatToRpgString.
			this.rerollText.text = GameManager.Instance.diceCount.ToString();
			this.missionText.text = MissionManager.Instance.count.FloatToRpgString();
			// The clock string goes in as a suffix of the localized label and is applied by Set.
			this.timeText.suffix = " " + TimeCounter.Instance.TotalTime.SecondsToClockString(true);
			this.timeText.Set();
			// Victory needs a living hero and playLength Minutes under 24; defeat is the exact
			// complement, so only one is shown. A living hero at 23 minutes sees victory, and at
			// 24 minutes or when dead, defeat.
			this.victory.SetActive(TimeCounter.Instance.playLength.Minutes < 24 && !Hero.Instance.Health.isDead);
			this.defeat.SetActive(TimeCounter.Instance.playLength.Minutes >= 24 || Hero.Instance.Health.isDead);
			this.AddUnlockables();
		}

		public void AddGamePlayStat(string weaponName, float damage, float damagePercentage, float startTime, GameplayStatsType type)
		{
			GameObject container;
			// Any type other than Damage or Healing goes to the protection container.
			switch (type)
			{
				case GameplayStatsType.Damage:
					container = this.damageStatsContainer;
					break;
				case GameplayStatsType.Healing:
					container = this.healingStatsContainer;
					break;
				default:
					container = this.protectionStatsContainer;
					break;
			}
			GameObject parent = container;
			// The per-second rate is damage divided by the seconds since startTime: 600 damage
			// over 120 s gives 5. With a startTime equal to Time.time, float division yields
			// infinity or NaN and does not throw.
			float elapsed = Time.time - startTime;
			Object.Instantiate<GameplayStatsViewer>(this.statsPrefab, parent.transform).Init(weaponName, damage, damagePercentage, damage / elapsed, type);
		}

		private void AddUnlockables()
		{
			// Nothing is listed when the database or its unlockables list is absent.
			if (UnlockableDatabase.Instance == null || UnlockableDatabase.Instance.unlockablesInstance == null)
			{
				return;
			}
			// One viewer goes under unlockableParent for each unlockable completed this run that
			// is not Hidden.
			foreach (ScarletUnlockable scarletUnlockable in from u in UnlockableDatabase.Instance.unlockablesInstance.FindAll((ScarletUnlockable u) => u.completedInThisRun)
			where u.type != UnlockableType.Hidden
			select u)
			{
				Object.Instantiate<UnlockableGOViewer>(this.unlockableViewer, this.unlockableParent).Init(scarletUnlockable);
			}
		}

		/// <summary>
		/// Set by Awake to the first instance.
		/// </summary>
		public static ResultsUIController Instance;

		/// <summary>
		/// Row prefab created by AddGamePlayStat.
		/// </summary>
		public GameplayStatsViewer statsPrefab;

		[SerializeField]
		private GameObject damageStatsContainer;

		[SerializeField]
		private GameObject healingStatsContainer;

		[SerializeField]
		private GameObject protectionStatsContainer;

		[SerializeField]
		private TextMeshProUGUI mapNameTMP;

		[SerializeField]
		private TextMeshProUGUI corruptionTMP;

		[SerializeField]
		private TextMeshProUGUI chestsCollectedText;

		[SerializeField]
		private TextMeshProUGUI enemiesSlayedText;

		[SerializeField]
		private TextMeshProUGUI elitesSlayedText;

		[SerializeField]
		private TextMeshProUGUI bossesSlayedText;

		[SerializeField]
		private TextMeshProUGUI goldText;

		[SerializeField]
		private TextMeshProUGUI darkGemText;

		[SerializeField]
		private TextMeshProUGUI bloodGemText;

		[SerializeField]
		private TextMeshProUGUI rerollText;

		[SerializeField]
		private TextMeshProUGUI missionText;

		[SerializeField]
		private GameObject victory;

		[SerializeField]
		private GameObject defeat;

		[SerializeField]
		private PXIntlText timeText;

		[SerializeField]
		private PXButton menu;

		[SerializeField]
		private PXButton restart;

		[SerializeField]
		private UnlockableGOViewer unlockableViewer;

		[SerializeField]
		private RectTransform unlockableParent;

		public float fadeDuration = 0.15f;

		public DG.Tweening.Ease fadeEase = DG.Tweening.Ease.InQuad;
	}
}
